/*
 * Prints every webcam name and plays the first camera's live feed on the first Renderer found on
 * this object or its children. With no cameras, nothing is shown.
 */
using UnityEngine;

public class DisplayWebCam : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        WebCamDevice[] devices = WebCamTexture.devices;
        for (int i = 0; i < devices.Length; i++)
            print("Webcam available: " + devices[i].name);

        if (devices.Length == 0) return;

        Renderer rend = GetComponentInChildren<Renderer>();
        var tex = new WebCamTexture(devices[0].name);
        rend.material.mainTexture = tex;
        tex.Play();
    }
}
