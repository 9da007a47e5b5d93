using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers as main's left panel and takes the style background colour.
/// </summary>
public class uiPanelLeft : MonoBehaviour
{
    public uiMain main;
    public Transform content;

    void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }

        // Menus and resizers treat a null main.left as no left panel.
        main.left = GetComponent<uiPanelLeft>();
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
