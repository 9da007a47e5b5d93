/*
 * Lets a UI element be dragged with the mouse and dropped into a new parent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class tutDraggableItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Image image;
    [HideInInspector] public Transform parentAfterDrag;
    public void OnBeginDrag(PointerEventData eventData)
    {
        parentAfterDrag = transform.parent;
        transform.SetParent(transform.root);
        transform.SetAsLastSibling();
        // With raycast hits off, the slot under the pointer receives the drop instead of the item
        // itself.
        image.raycastTarget = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // parentAfterDrag is either the original parent or the slot whose OnDrop ran, which
        // happens before this end-drag call.
        transform.SetParent(parentAfterDrag);
        image.raycastTarget = true;
    }
}
