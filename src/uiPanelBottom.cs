using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers itself as main's bottom panel in Awake, so the panel must be awake before anything
/// reads main.bottom.
/// </summary>
public class uiPanelBottom : MonoBehaviour
{
    public uiMain main;
    public Transform content;

    void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }

        main.bottom = GetComponent<uiPanelBottom>();
    }

    // Reads main.style in Start, after uiStyle's Awake has loaded the saved prefs.
    void Start()
    {
        GetComponent<Image>().color = main.style.bg;
    }
}
