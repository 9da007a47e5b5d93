/*
 * Lets a UI item follow the pointer while a faded copy marks its old slot, and lets it accept
 * drops of other uiFolder2 or uiFile2 items, which it then removes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class uiFolder2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
    public Image image;
    [HideInInspector] public Transform parentAfterDrag;
    public GameObject clone;
    public void OnBeginDrag(PointerEventData eventData)
    {
        parentAfterDrag = transform.parent;
        int cloneIndex = transform.GetSiblingIndex();

        // The copy keeps the original sibling index and is faded to alpha 0.15 by SetClone.
        clone = Instantiate(gameObject, transform.parent);
        clone.transform.SetSiblingIndex(cloneIndex);
        clone.GetComponent<uiFolder2>().SetClone();
        transform.SetParent(transform.root);
        transform.SetAsLastSibling();

        // Turning off raycasts lets the drop reach the item under the pointer instead of this one.
        image.raycastTarget = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Input.mousePosition;
    }
    public void SetClone()
    {
        image.color = new Vector4(image.color.r, image.color.g, image.color.b, .15f);

    }
    public void OnEndDrag(PointerEventData eventData)
    {
        Destroy(clone);
        transform.SetParent(parentAfterDrag);
        image.raycastTarget = true;
    }

    /// <summary>
    /// Any dropped object without uiFolder2 is treated as a uiFile2. The dragged object and its
    /// copy are both destroyed after its return parent is set to this item.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        GameObject go = eventData.pointerDrag; //the object that was dropped on you.
        if (go.GetComponent<uiFolder2>())
        {
            UnityEngine.Debug.Log(gameObject.name + "/uiFolder2/OnDrop/folder:" + go.name);
            uiFolder2 folder = go.GetComponent<uiFolder2>();
            folder.parentAfterDrag = transform;
            Destroy(folder.clone);
            Destroy(folder.gameObject);
        }
        else
        {
            UnityEngine.Debug.Log(gameObject.name + "/uiFolder2/OnDrop/file:" + go.name);
            uiFile2 file = go.GetComponent<uiFile2>();
            file.parentAfterDrag = transform;
            Destroy(file.clone);
            Destroy(file.gameObject);
        }
    }
}
