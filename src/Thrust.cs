/*
 * Applies two timed forces to this object's Rigidbody from Update: an impulse of (thrustX,
 * thrustY, thrustZ) every thrustTime seconds, and force at forcePosition every thrustTime2
 * seconds.
 */
using UnityEngine;

public class Thrust : MonoBehaviour
{
    public Rigidbody rb;
    public bool go;
    public bool go2;
    public float thrustX = 1;
    public float thrustY = 1;
    public float thrustZ = 1;
    public float thrustTime;
    float lastThrustTime = 0;
    public float thrustTime2;
    float lastThrustTime2 = 0;
    public Vector3 force;
    public Vector3 forcePosition;

    void Update()
    {
        // Each timer's first expiry only arms its go flag, so with go false at start and
        // thrustTime 2 the impulse first fires near 4 s, then about every 2 s.
        if (Time.fixedTime - lastThrustTime > thrustTime)
        {
            if (go == true)
            {
                go = false;
                rb = GetComponent<Rigidbody>();
                rb.AddForce(thrustX, thrustY, thrustZ, ForceMode.Impulse);
            }
            lastThrustTime = Time.fixedTime;
            go = true;
        }

        // add force ON POSITION
        if (Time.fixedTime - lastThrustTime2 > thrustTime2)
        {
            if (go2 == true)
            {
                go2 = false;
                rb = GetComponent<Rigidbody>();

                rb.AddForceAtPosition(force, forcePosition);
            }
            lastThrustTime2 = Time.fixedTime;
            go2 = true;
        }

    }
}
