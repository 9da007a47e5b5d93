using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Snaps to cameraPosition every frame with no smoothing.
/// </summary>
public class PlayerMoveCamera : MonoBehaviour
{
    public Transform cameraPosition;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.position = cameraPosition.position;
    }
}
