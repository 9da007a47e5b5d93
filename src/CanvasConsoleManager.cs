using System.Text.RegularExpressions;   // for regex checking of name string format?
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System.Xml.Serialization;


/// <summary>
/// Empty component with no behaviour yet.
/// </summary>
public class CanvasConsoleManager : MonoBehaviour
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
