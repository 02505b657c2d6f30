using Unity.Netcode;
using UnityEngine;

public class networrrrrrk : NetworkBehaviour
{
    public override void OnNetworkSpawn()
    {
        // Logs once this object has spawned on the network.
        Debug.Log("Me in network");
    }
}
