/*
 * Shows Steam lobby activity and lobby chat as lines of text, and lets the local player type into
 * the current lobby's chat. Steam callbacks are attached while the component is enabled. Each
 * callback turns its event into a copy of the message prefab under the container. System events
 * use one color, and chat from members uses another with the sender's name as a prefix. Return
 * opens the input field and then sends and closes it, using the lobby held by LobbySaver.
 */
using TMPro;
using UnityEngine;
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChatManager : MonoBehaviour
{
   [SerializeField]private Scrollbar Scrollbar;
   [SerializeField]private GameObject _messagesContainer;
   [SerializeField]private TMP_InputField _messageInputField;
   [SerializeField]private Color32 _systemTextcolor;
   [SerializeField]private Color32 _playerTextcolor;
   [SerializeField]private GameObject _messagePrefab;

 

    /// <summary>
    /// Each handler added here is removed in OnDisable, so a disabled or destroyed chat gets no
    /// more Steam callbacks.
    /// </summary>
    private void OnEnable()
    {
        SteamMatchmaking.OnLobbyCreated += OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberLeave += OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyInvite += OnLobbyInvite;
        SteamMatchmaking.OnChatMessage += OnGameMessageReceived;
        SteamFriends.OnGameLobbyJoinRequested += OnGameLobbyJoinRequested;
    }
    private void OnDisable()
    {
        SteamMatchmaking.OnLobbyCreated -= OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberJoined -= OnLobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberLeave -= OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyInvite -= OnLobbyInvite;
        SteamMatchmaking.OnChatMessage -= OnGameMessageReceived;
        SteamFriends.OnGameLobbyJoinRequested -= OnGameLobbyJoinRequested;
    }
    private void Start() 
    {
        _messagePrefab.GetComponent<TextMeshProUGUI>().text = "";
        // The input field starts hidden, and ToggleChatMessages shows it on the first Return.
        _messageInputField.gameObject.SetActive(false);    
    }

    /// <summary>
    /// Shared by every lobby event handler: clones the prefab as the last child of the container
    /// and colors it as a system line.
    /// </summary>
    void SendSystemMessage(string msg)
    {
       GameObject newMessage = Instantiate(_messagePrefab,_messagesContainer.transform);
       newMessage.GetComponent<TextMeshProUGUI>().text = msg;
       newMessage.GetComponent<TextMeshProUGUI>().color = _systemTextcolor;
    }
    /// <summary>
    /// Chat lines are formatted as "Name: text", so a message "hi" from Sam shows as "Sam: hi".
    /// </summary>
    private void SendPlayerMessage(string msg, Friend friend)
    {
       GameObject newMessage  = Instantiate(_messagePrefab,_messagesContainer.transform);
       newMessage.GetComponent<TextMeshProUGUI>().text = friend.Name + ": " + msg;
       newMessage.GetComponent<TextMeshProUGUI>().color = _playerTextcolor;
    }
    void OnGameLobbyJoinRequested(Lobby lobby, SteamId id)
    {
            SendSystemMessage(" You are trying to connect to a lobby.");
    }
    void OnGameMessageReceived(Lobby lobby, Friend friend, string msg)
    {
       SendPlayerMessage(msg, friend);
    }

    void OnLobbyInvite(Friend friend, Lobby lobby)
    {
        SendSystemMessage(friend.Name + " invited you to their lobby  ");
    }
    void OnLobbyMemberLeave(Lobby lobby, Friend friend)
    {
        SendSystemMessage(friend.Name + " Left the lobby" );
    }
    void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        SendSystemMessage(friend.Name + " joined the lobby");
    }
    void OnLobbyEntered(Lobby lobby)
    {
        SendSystemMessage("You joined the lobby");
    }
     void OnLobbyCreated(Result result, Lobby lobby)
    {
        // A failed creation produces no line.
        if(result != Result.OK)
        return;
        
        SendSystemMessage("Lobby has been created");
    }

  
    private void Update() 
    {
        if(Input.GetKeyDown(KeyCode.Return))
        {
        ToggleChatMessages();
        }     
    }
   
    /// <summary>
    /// The field works as a two-state toggle. When it is hidden, Return shows it and gives it
    /// focus. When it is shown, any non-empty text is sent to the current lobby and cleared, and
    /// the field is hidden with focus removed. Empty text just closes it, and with no lobby the
    /// null-conditional call sends nothing.
    /// </summary>
    private void ToggleChatMessages()
    {
        Debug.Log("Enter pressed");
        if(_messageInputField.gameObject.activeSelf)
        {
            if(!string.IsNullOrEmpty(_messageInputField.text))
            {   
                LobbySaver.instance.CurrentLobby?.SendChatString(_messageInputField.text);
                _messageInputField.text = "";
            }
            _messageInputField.gameObject.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
        }
        else
        {    
            _messageInputField.gameObject.SetActive(true);
            EventSystem.current.SetSelectedGameObject(_messageInputField.gameObject);
        }
    }
}
