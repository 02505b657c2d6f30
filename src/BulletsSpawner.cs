/*
 * Lets the owning player fire with the right mouse button. The click goes to the server as an RPC,
 * and the server creates the bullet at this object's pose, sets its velocity along forward times
 * speed, and spawns it on the network.
 */
using Unity.Netcode;
using UnityEngine;

public class BulletsSpawner : NetworkBehaviour
{
    [SerializeField]private GameObject BullerPrefab;

    [SerializeField]private float speed = 1f;
    private void Update() {
        if(!IsOwner)
        {
            return;
        }
        if(Input.GetMouseButtonDown(1))
        {
            SpawnBulletServerRpc();
        }
    }
    [ServerRpc]
    private void SpawnBulletServerRpc()
    {
        GameObject bulletobj = Instantiate(BullerPrefab,transform.position,transform.rotation);
        bulletobj.GetComponent<Rigidbody>().velocity = transform.forward * speed;
        bulletobj.GetComponent<NetworkObject>().Spawn();
    }
}
