using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Mouse look only while the right button is held; angles add up across drags.
/// </summary>
public class PlayerCam : MonoBehaviour
{
    public uiMain main;
    public float sensX;
    public float sensY;
    public Transform orientation;
    float xRotation;
    float yRotation;
    public bool alive;
    float m_mouseX;
    float m_mouseY;

    private Vector3 m_startRotation;

    // Start is called before the first frame update
    void Start()
    {
        m_startRotation = transform.eulerAngles;
    }

    void LateUpdate()
    {
        if(Input.GetMouseButton(1))
        {
            
            
            m_mouseX += Input.GetAxis("Mouse X") * 2.5f;
            m_mouseY -= Input.GetAxis("Mouse Y") * 2.5f;
            
            // The angles are offsets on the starting rotation, so releasing does not snap.
            // The roll stays the starting roll.
            transform.localRotation = Quaternion.Euler(new Vector3(m_mouseY, m_mouseX, 0) + m_startRotation);
            
            // Orientation gets yaw only, so pitch never tilts it.
            orientation.rotation = Quaternion.Euler(0, m_mouseX + m_startRotation.y, 0);
        }
    }
    void Update()
    {
    }
}
