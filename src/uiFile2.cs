using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drag handle that leaves a faint copy at the original slot while the real object follows the
/// pointer.
/// </summary>
public class uiFile2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Image image;
    [HideInInspector] public Transform parentAfterDrag;
    public GameObject clone;

    public void OnBeginDrag(PointerEventData eventData)
    {
        parentAfterDrag = transform.parent;

        int siblingIndexAt = transform.GetSiblingIndex();

        // The clone takes the original's sibling index so the layout keeps the gap filled during
        // the drag.
        clone = Instantiate(this.gameObject, transform.parent);

        clone.transform.SetSiblingIndex(siblingIndexAt);
        clone.GetComponent<uiFile2>().SetClone();

        //here you can choose what to put your dragged item into also you can set the position of the dragged item
        transform.SetParent(transform.root);//so you can just for example put everything into one canvas make sure canvas/root has GraphicRaycaster component
        //this will result in always rendering you dragged item above everything else but not in the way you dropped it
        transform.SetAsLastSibling();//this will allow you to see it

        image.raycastTarget = false;//so we dont hit our selfs when raycast while dragging
    }

    public void OnDrag(PointerEventData eventData)
    {
        //this just sets the dragged item to the same position we are dragging
        transform.position = Input.mousePosition;
    }

    public void SetClone()
    {
        // Alpha 0.15 marks the placeholder copy as a ghost.
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0.15f);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The object returns to its saved parent but not to its old sibling index, so it lands at
        // the end of that parent.
        Destroy(clone);

        transform.SetParent(parentAfterDrag);
        image.raycastTarget = true;
    }
}
