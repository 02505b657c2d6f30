/*
 * A plain component with one public KickPlayer method whose body is empty.
 */
using UnityEngine;

public class PlayerLobbyControl : MonoBehaviour
{
    public void KickPlayer()
    {
        
    }

}
