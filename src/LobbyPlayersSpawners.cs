/*
 * Keeps one player model per Steam lobby member on display. It rebuilds the whole set on entering
 * the lobby, on any member joining or leaving, and at Start if LobbySaver already holds a lobby.
 */
using Steamworks;
using Steamworks.Data;
using UnityEngine;

public class LobbyPlayersSpawners : MonoBehaviour
{
   [SerializeField]private GameObject playerPrefab;
   [SerializeField]private GameObject PlayersObjects;
   [SerializeField]private Transform[] PlayersPositions;
    private void OnEnable() 
    {
        SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberLeave += OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;
    }
    private void OnDisable() {
        SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberLeave -= OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyMemberJoined -= OnLobbyMemberJoined;
    }

    private void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        UpdateLobbyMembers(lobby);
    }
    private void OnLobbyMemberLeave(Lobby lobby, Friend friend)
    {
        UpdateLobbyMembers(lobby);
    }
    private void OnLobbyEntered(Lobby lobby)
    {
       UpdateLobbyMembers(lobby);
    }

    private void Start()
    {
        // Covers a lobby entered before this component was enabled, when OnLobbyEntered has
        // already fired.
        if(LobbySaver.instance.CurrentLobby == null)
        {
            return;
        }
        UpdateLobbyMembers(LobbySaver.instance.CurrentLobby.Value);
    }

    /// <summary>
    /// Rebuilds rather than patching the display. Destroy only takes effect at the end of the
    /// frame, so childCount and the child indexes stay fixed during the first loop. Member i goes
    /// to PlayersPositions[i], so the array needs at least MemberCount entries.
    /// </summary>
    private void UpdateLobbyMembers(Lobby lobby)
    {
        for(int i = 0; i < PlayersObjects.transform.childCount; i++)
        {
            Destroy(PlayersObjects.transform.GetChild(i).gameObject);
        }
        for(int i =0; i < lobby.MemberCount; i++)
        {
            // Every model takes this spawner's rotation, not the rotation of its position marker.
            Instantiate(playerPrefab,PlayersPositions[i].position,transform.rotation,PlayersObjects.transform);
        }
    }
}
