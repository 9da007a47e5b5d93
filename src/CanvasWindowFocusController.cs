/*
 * Passes a pointer press to the window manager, which then focuses this object's parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasWindowFocusController : MonoBehaviour, IPointerDownHandler
{
    public GameObject manager;
    //Mouse downed
    public void OnPointerDown(PointerEventData eventData)  //windows manager, respond
    {
        // Manager must carry a CanvasWindowController with its windowManager set, or this line
        // throws.
        manager.GetComponent<CanvasWindowController>().windowManager.SetFocus(this.gameObject.transform.parent.gameObject);
    }
}
