using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Fires the player's fireball (MoveProjectile). Its behaviour is written by the network issue.
/// </summary>
public class ShootFireBall : NetworkBehaviour
{
    [ServerRpc]
    public void DestroyServerRpc()
    {
    }
}
