/*
 * Shows a loading panel with one slider per lobby member during networked scene loads and spawns
 * player objects on the server. Its handlers are attached to the network scene manager once it
 * spawns. A load start shows the panel, and each finished client fills the next slider. When every
 * client is done, GamePlay players are spawned and the panel hides after a short delay. Late
 * joiners get their player after synchronization, and at Start the object waits for both
 * singletons before moving on to the next scene in build order.
 */
using System.Collections.Generic;
using System.Collections;
using Unity.Netcode;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class SceneLoaderManager : NetworkBehaviour
{
    [SerializeField] private Slider[] playersSliders;
    [SerializeField] private GameObject LoadingPanel;
    public static SceneLoaderManager instance; 
    [SerializeField]private GameObject playerReference;
    /// <summary>
    /// Index of the next slider to fill; it counts completions, not client ids, and resets once all
    /// clients finish.
    /// </summary>
    private int loadedClients;
    
    private void Awake() 
    {
        // The last instance to wake replaces any earlier one, and DontDestroyOnLoad keeps it
        // through scene changes.
        instance = this;
        DontDestroyOnLoad(this);
    }

    public override void OnNetworkSpawn()
    {
        // The network scene manager is only used once the network session is running, so
        // subscription waits for spawn. OnDisable removes the same handlers.
        NetworkManager.Singleton.SceneManager.OnLoad += SceneStartedLoading;
        NetworkManager.Singleton.SceneManager.OnLoadComplete += SceneLoadComplete;
        NetworkManager.Singleton.SceneManager.OnLoadEventCompleted += AllClientsDoneLoading;
        NetworkManager.Singleton.SceneManager.OnSynchronize += SyncStarted;
        NetworkManager.Singleton.SceneManager.OnSynchronizeComplete += SyncCompleted;
    }

    private void SyncStarted(ulong clientId)
    {
    }

    private void SyncCompleted(ulong clientId)
    {
        // Only the server spawns, and only for a late joiner: before that, the GamePlay load does.
        if(IsServer && SceneManager.GetActiveScene().name == "GamePlay")
        {
            GameObject netplayerInstance = Instantiate(playerReference);
            netplayerInstance.GetComponent<NetworkObject>().SpawnWithOwnership(clientId);
        }
        StartCoroutine(HideLoadingPanel());
    }

    public void OnDisable() 
    {
       
        // When NetworkManager is already gone there are no subscriptions left to remove.
        if(NetworkManager.Singleton == null)
        {
            return;
        }
        NetworkManager.Singleton.SceneManager.OnLoad -= SceneStartedLoading;
        NetworkManager.Singleton.SceneManager.OnLoadComplete -= SceneLoadComplete;
        NetworkManager.Singleton.SceneManager.OnLoadEventCompleted -= AllClientsDoneLoading;
        NetworkManager.Singleton.SceneManager.OnSynchronize -= SyncStarted;
        NetworkManager.Singleton.SceneManager.OnSynchronizeComplete -= SyncCompleted;
    }

    private void SceneLoadComplete(ulong clientId, string sceneName, LoadSceneMode loadSceneMode)
    {
        // Each client that finishes fills the next slider, as ids can pass the slider count.
        playersSliders[loadedClients++].value = 1;
    }

    private void SceneStartedLoading(ulong clientId, string sceneName, LoadSceneMode loadSceneMode, AsyncOperation asyncOperation)
    {
        foreach(Slider slider in playersSliders)
        {
            slider.gameObject.SetActive(false);
        }

        // The lifted comparison with a null MemberCount is false, so with no lobby every slider
        // stays hidden.
        for(int i = 0; i < LobbySaver.instance.CurrentLobby?.MemberCount; i++)
        {
            playersSliders[i].gameObject.SetActive(true);
        }
        LoadingPanel.SetActive(true);
       
        
    }

    private void AllClientsDoneLoading(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut)
    {
        // Only clients that finished get a player object owned by them. Timed-out clients get none
        // here.
        if(sceneName == "GamePlay" && IsServer)
        {
            foreach(ulong playerId in clientsCompleted)
            {
                var netplayerInstance = Instantiate(playerReference);
                netplayerInstance.GetComponent<NetworkObject>().SpawnWithOwnership(playerId);
                netplayerInstance.transform.position = new Vector3(100,100,100);
            }
        }
        // The next load starts filling from the first slider again.
        loadedClients = 0;
        StartCoroutine(HideLoadingPanel());
    }
    IEnumerator HideLoadingPanel()
    {
      // The panel stays up briefly after loading ends before it hides.
      yield return new WaitForSeconds(.4f);
      LoadingPanel.SetActive(false); 
    }
    
    private void Start() 
    {
        StartCoroutine(LoadMainMenu());
    }

    IEnumerator LoadMainMenu()
    {
       // Both singletons must exist before leaving the bootstrap scene, because later scenes use
       // them.
       yield return new WaitUntil(() => NetworkManager.Singleton != null && LobbySaver.instance != null);
         SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        
    }

}
