/*
 * Pushes the Rigidbody with force at forcePosition once per thrustTime2 seconds of fixed time. The
 * first interval that passes only arms go2, so with thrustTime2 set to 2 the first push comes
 * after about 4 s. A collision also arms go2.
 */
using UnityEngine;

public class Elevator : MonoBehaviour
{
    public Rigidbody rb;
    public bool go2 = false;
    public float thrustTime2;
    private float lastThrustTime2 = 0f;
    public Vector3 force;
    public Vector3 forcePosition;

    void Update(){
        if(Time.fixedTime - lastThrustTime2 > thrustTime2){
            
            if (go2 == true){
                go2 = false;
                // rb is fetched again before each push, which replaces any assigned value.
                rb = GetComponent<Rigidbody>();
                rb.AddForceAtPosition(force, forcePosition);   
            }
            
            lastThrustTime2 = Time.fixedTime;
            go2 = true;
        }
       

    }


    void OnCollisionEnter(Collision collision){
        go2 = true;
       Debug.Log(collision.collider.name);
    }

}
