/*
 * Tells nav to open the editor when this UI element is pressed; release does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FormButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public CanvasNavManager nav;

    public void OnPointerDown(PointerEventData eventData)
    {
        nav.OnEditorSelect();

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
    }


}
