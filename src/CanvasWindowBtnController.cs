/*
 * Close button for a window: pointer enter, press and exit swap the Image sprite, and releasing
 * the pointer hides the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class CanvasWindowBtnController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public Sprite CloseHover, CloseOff, CloseDown;

    public void OnPointerDown(PointerEventData eventData)
    {
        GetComponent<Image>().sprite = CloseDown; 
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<Image>().sprite = CloseHover; 
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Hides the object two levels up on release, even after the pointer has left the button.
        transform.parent.parent.gameObject.SetActive(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GetComponent<Image>().sprite = CloseOff;
    }
}
