/*
 * Sets the projectile's velocity along its facing every frame; on any trigger contact, only the
 * owning instance calls the parent's DestroyServerRpc.
 */
using Unity.Netcode;
using UnityEngine;

public class MoveProjectile : NetworkBehaviour
{
    public ShootFireBall parent;

    [SerializeField] private GameObject hitParticles;
    [SerializeField] private float shootForce;

    Rigidbody rb;

    private void Start() {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        rb.velocity = transform.forward * shootForce;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(!IsOwner) return;

        parent.DestroyServerRpc();
    }
}
