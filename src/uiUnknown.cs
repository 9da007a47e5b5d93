/*
 * Finds the uiFile on its parent in Awake and keeps it; Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class uiUnknown : MonoBehaviour
{
    public uiFile file;

    void Awake()
    {
        file = transform.parent.GetComponent<uiFile>();
    }

    void Update()
    {

    }

}
