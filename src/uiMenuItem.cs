/*
 * A menu entry that tints its Image with main.style colors for the normal, hover and pressed
 * states. When the pointer is released, it reports itself to its menu and to every uiMenuSelected
 * handler above it, which read its action and value strings.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class uiMenuItem : MonoBehaviour, IPointerUpHandler, IEventSystemHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public uiMenu menu;

    public string action;
    public string value;
    public GameObject window;

    public RawImage checkbox;

    void Start()
    {
        GetComponent<Image>().color = menu.main.style.normal;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GetComponent<Image>().color = menu.main.style.active;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GetComponent<Image>().color = menu.main.style.normal;

        // The menu records the selection first. SendMessageUpwards then calls uiMenuSelected on
        // this object and its ancestors, which is how the menu scripts receive picks.
        menu.SelectMenuItem(gameObject);
        SendMessageUpwards("uiMenuSelected", gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<Image>().color = menu.main.style.hover;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GetComponent<Image>().color = menu.main.style.normal;
    }

}
