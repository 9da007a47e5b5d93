using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Fires the player's fireball (MoveProjectile) with the fire button of the default input (Fire1:
/// left Ctrl or the left mouse button). The server spawns it; a hit asks for its removal.
/// </summary>
public class ShootFireBall : NetworkBehaviour
{
    [SerializeField] private GameObject fireball;

    // Fired projectiles still flying, oldest first.
    private List<GameObject> spawnedFireBalls = new List<GameObject>();

    void Update()
    {
        if (!IsOwner) return;

        if (Input.GetButtonDown("Fire1")) ShootServerRpc();
    }

    [ServerRpc]
    private void ShootServerRpc()
    {
        GameObject go = Instantiate(fireball, transform.position + transform.forward, transform.rotation);
        go.GetComponent<MoveProjectile>().parent = this;
        spawnedFireBalls.Add(go);
        go.GetComponent<NetworkObject>().Spawn();
    }

    /// <summary>
    /// Called by the projectile that hit something; the oldest projectile still flying is removed.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void DestroyServerRpc()
    {
        if (spawnedFireBalls.Count == 0) return;
        GameObject go = spawnedFireBalls[0];
        spawnedFireBalls.RemoveAt(0);
        go.GetComponent<NetworkObject>().Despawn();
    }
}
