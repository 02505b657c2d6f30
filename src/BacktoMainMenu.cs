using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BacktoMainMenu : MonoBehaviour
{
    public void LoadMainMenu()
    {
         // Loading through the network scene manager moves every connected client to the menu, not
         // just this one. A client can't, so it loads the menu alone.
         if(!NetworkManager.Singleton.IsServer)
         {
             SceneManager.LoadScene("MainMenu");
             return;
         }
         NetworkManager.Singleton.SceneManager.LoadScene("MainMenu",LoadSceneMode.Single);
    }
}
