using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Registers itself with uiMain on Awake and paints its background in the style colour.
/// </summary>
public class uiMenus : MonoBehaviour
{
    public uiMain main;

    void Awake()
    {
        if (main == null) { main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>(); }
        // Set in Awake so other scripts can reach main.menus by their Start.
        main.menus = gameObject.GetComponent<uiMenus>();
    }

    // The saved background is loaded by uiStyle's Awake, so it is read here in Start.
    void Start()
    {
        GetComponent<Image>().color = main.style.bg;
    }
}
