/*
 * Writes a debug log line each time this object spawns on the network.
 */
using Unity.Netcode;
using UnityEngine;

public class NetworkSpawnLogger : NetworkBehaviour
{
    public override void OnNetworkSpawn()
    {
        Debug.Log("Me in network");
    }
}
