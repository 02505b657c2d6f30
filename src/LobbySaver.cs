/*
 * Keeps one lasting holder of the current Steam lobby across scene loads, and leaves that lobby
 * when the application quits.
 */
using UnityEngine;
using Steamworks.Data;

public class LobbySaver : MonoBehaviour
{
    public static LobbySaver instance;
    /// <summary>
    /// Null while no lobby is held, and other scripts check it before use.
    /// </summary>
    public Lobby? CurrentLobby;

   
    private void Awake() 
    {
        if(instance == null)
        {
            instance = this;
        }else
        {
        Destroy(gameObject);
        }
         DontDestroyOnLoad(gameObject);
    }

    private void OnApplicationQuit() 
    {
        Disconnect();
    }

   
    private void Disconnect()
    {
        CurrentLobby?.Leave();
    }

}
