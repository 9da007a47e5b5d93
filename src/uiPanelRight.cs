using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers as main's right panel and takes the style background colour.
/// </summary>
public class uiPanelRight : MonoBehaviour
{
    public uiMain main;
    public Transform content;

    void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }

        // Menus and resizers treat a null main.right as no right panel.
        main.right = GetComponent<uiPanelRight>();
    }

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Image>().color = main.style.bg;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
