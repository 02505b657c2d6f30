/*
 * Despawns and destroys this networked bullet five seconds after it starts, counting down only
 * where IsOwner holds.
 */
using Unity.Netcode;
using UnityEngine;

public class BulletScript : NetworkBehaviour
{
    private float timer= 5f;
    private void Update() {
        if(!IsOwner)
        {
            return;
        }

        timer-=Time.deltaTime;
        if(timer<0)
        {
            gameObject.GetComponent<NetworkObject>().Despawn(true);
        }
    }

}
