using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// A drop-down menu: child 0 is its header, the other children its items. Pressing the header opens
/// it; while a menu was pressed, moving onto another header opens that one, and leaving a menu
/// closes it. main.DesktopMenu is the window list: one "Select" item per window, made from
/// itemPrefab (child 0 its checkbox, child 1 its label).
/// </summary>
public class uiMenu : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public uiMain main;
    public GameObject itemPrefab;

    // Shared by every drop-down, as CanvasMenuManager.menu_focus is for the Timeline's menus.
    public static bool menu_focus;
    bool isOver;
    bool open;

    void Awake()
    {
        if (main == null) { main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>(); }
    }

    void Start()
    {
        menu_focus = false;
        HideMenu();
    }

    public void ShowMenu()
    {
        open = true;
        transform.GetChild(0).GetComponent<Image>().color = main.style.hover;
        for (int i = 1; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    public void HideMenu()
    {
        open = false;
        transform.GetChild(0).GetComponent<Image>().color = main.style.normal;
        for (int i = 1; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.GetComponent<Image>().color = main.style.normal;
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void SelectMenuItem(GameObject item)
    {
        HideMenu();
        uiMenuItem mi = item.GetComponent<uiMenuItem>();
        if (mi.action == "Select" && mi.window != null && main.desktop != null)
        {
            main.desktop.SetFocus(mi.window);
        }
    }

    // The window list has no handler of its own: its items are acted on in SelectMenuItem.
    void uiMenuSelected(GameObject item)
    {
    }

    public void AddMenuItem(string name, string action, string value, GameObject window)
    {
        GameObject item = Instantiate(itemPrefab, transform);
        item.name = name;
        item.transform.GetChild(1).GetComponent<TMP_Text>().text = name;
        uiMenuItem mi = item.GetComponent<uiMenuItem>();
        mi.menu = this;
        mi.action = action;
        mi.value = value;
        mi.window = window;
        item.SetActive(open);
    }

    // A window already gone (or never listed) is passed over.
    public void RemoveMenuItem(GameObject window)
    {
        if (window == null) return;
        for (int i = 1; i < transform.childCount; i++)
        {
            uiMenuItem mi = transform.GetChild(i).GetComponent<uiMenuItem>();
            if (mi != null && mi.window == window) Destroy(mi.gameObject);
        }
    }

    // Ticks the item of window and clears the others; null clears them all.
    public void SetFocus(GameObject window)
    {
        for (int i = 1; i < transform.childCount; i++)
        {
            uiMenuItem mi = transform.GetChild(i).GetComponent<uiMenuItem>();
            if (mi != null && mi.checkbox != null) mi.checkbox.color = (window != null && mi.window == window) ? Color.white : Color.clear;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        menu_focus = true;
        ShowMenu();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing over the menu keeps it open so an item can be picked.
        if (!isOver) HideMenu();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isOver = true;
        if (menu_focus) ShowMenu();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOver = false;
        HideMenu();
        StartCoroutine(DropFocus());
    }

    // A press outside every menu ends the focus.
    IEnumerator DropFocus()
    {
        while (menu_focus)
        {
            yield return null;
            if (!isOver && Input.GetMouseButton(0)) menu_focus = false;
        }
    }
}
