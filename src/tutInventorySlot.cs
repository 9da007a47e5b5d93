/*
 * A dropped tutDraggableItem takes this slot as the parent it returns to when its drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;

public class tutInventorySlot : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        eventData.pointerDrag.GetComponent<tutDraggableItem>().parentAfterDrag = transform;
        Debug.Log("HIYA");
    }
}
