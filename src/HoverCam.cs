using UnityEngine;

/// <summary>
/// Empty behaviour; it does nothing each frame.
/// </summary>
public class HoverCam : MonoBehaviour
{

    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

}
