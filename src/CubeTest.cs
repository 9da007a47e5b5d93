/*
 * Logs this object's name together with the name of each collider that starts a collision with it.
 */
using UnityEngine;


public class CubeTest : MonoBehaviour{

    public Rigidbody rb;

    void Update(){
    }

    void OnCollisionEnter(Collision collision){
       Debug.Log( this.gameObject.name +" said OnCollisionEnter:"+collision.collider.name );
    }   
}
