using UnityEngine;
using TMPro;
public class ObeliskTouch : MonoBehaviour
{

    Color original;

    // Start is called before the first frame update
    void Start()
    {
        // Reading .material gives this renderer its own material instance.
        original = gameObject.GetComponent<Renderer>().material.color;
    }
}
