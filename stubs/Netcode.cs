// Stand-in for Netcode for GameObjects (Unity.Netcode): this process is the host, server and client 0.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode;

public class ServerRpcAttribute : Attribute
{
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton;
    public readonly NetworkSceneManager SceneManager = new();
    internal readonly List<ulong> ConnectedClientsIds = new();
    public ulong LocalClientId => 0;
    public bool IsServer { get; private set; }

    void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    public bool StartHost()
    {
        IsServer = true;
        ConnectedClientsIds.Add(LocalClientId);
        FindObjectsOfType<NetworkObject>().Where(o => !o.IsSpawned).ToList().ForEach(o => o.Spawn());
        return true;
    }

    // Stand-in only: another client connects and synchronises.
    public void ConnectClient()
    {
        ulong clientId = (ulong)ConnectedClientsIds.Count;
        ConnectedClientsIds.Add(clientId);
        SceneManager.Synchronize(clientId);
    }
}

public class NetworkSceneManager
{
    public event Action<ulong, string, LoadSceneMode, AsyncOperation> OnLoad;
    public event Action<ulong, string, LoadSceneMode> OnLoadComplete;
    public event Action<string, LoadSceneMode, List<ulong>, List<ulong>> OnLoadEventCompleted;
    public event Action<ulong> OnSynchronize, OnSynchronizeComplete;

    // The server's alone: every connected client loads the scene.
    public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
    {
        if (!NetworkManager.Singleton.IsServer)
        {
            return;
        }
        List<ulong> clients = NetworkManager.Singleton.ConnectedClientsIds.ToList();
        clients.ForEach(id => OnLoad?.Invoke(id, sceneName, loadSceneMode, new AsyncOperation()));
        // Netcode loads a scene asynchronously over later frames. This stub swaps the scene
        // immediately, inside the call, and fires every event before it returns.
        SceneManager.Load(SceneManager.IndexOf(sceneName));
        clients.ForEach(id => OnLoadComplete?.Invoke(id, sceneName, loadSceneMode));
        OnLoadEventCompleted?.Invoke(sceneName, loadSceneMode, clients, new List<ulong>());
    }

    internal void Synchronize(ulong clientId)
    {
        OnSynchronize?.Invoke(clientId);
        OnSynchronizeComplete?.Invoke(clientId);
    }
}

public class NetworkObject : Component
{
    public bool IsSpawned { get; private set; }
    public ulong OwnerClientId { get; private set; }

    public void Spawn() => SpawnWithOwnership(NetworkManager.Singleton.LocalClientId);

    public void SpawnWithOwnership(ulong clientId)
    {
        IsSpawned = true;
        OwnerClientId = clientId;
        // Here only behaviours on this same GameObject get OnNetworkSpawn, whereas Netcode also
        // reaches NetworkBehaviours on child objects.
        gameObject.components.OfType<NetworkBehaviour>().ToList().ForEach(b => b.OnNetworkSpawn());
    }

    public void Despawn(bool destroy)
    {
        IsSpawned = false;
        if (destroy)
        {
            Destroy(gameObject);
        }
    }
}

// On the host a ServerRpc runs where it is called.
public class NetworkBehaviour : MonoBehaviour
{
    public bool IsOwner => GetComponent<NetworkObject>() is { IsSpawned: true } networkObject && networkObject.OwnerClientId == NetworkManager.Singleton.LocalClientId;
    public bool IsServer => NetworkManager.Singleton.IsServer;

    public virtual void OnNetworkSpawn()
    {
    }
}
