/*
 * Icon-and-caption view for a node. It keeps its image's starting colour at Awake and can fade the
 * image to a translucent clone look. On a double click it puts the node's url into the main go
 * field and presses its go button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class uiFileExterior : MonoBehaviour, IPointerClickHandler
{
    public uiMain main;
    public Image image; // sources the image needed for icon, then each file specific type can do the cloning of this
    public TMP_Text caption;
    [HideInInspector] public Transform parentAfterDrag;
    public GameObject clone;
    private Color orig;
    public uiNode data; // public because determined eventually
    public uiFolderInterior parentFolderInterior;

    private void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
        orig = image.color;
    }

    public void SetCaption(string s1)
    {
        caption.text = Common.Truncate(s1, 99);
    }
    public void SetClone()
    {
        image.color = new Color(
            image.color.r,
            image.color.g,
            image.color.b,
            0.15f
        );
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount > 1)
        { 
            // The url comes from the uiNode on this same GameObject, not from the data field.
            main.go.path.text = GetComponent<uiNode>().url;
            main.go.GoBtn();
        }
    }
}
