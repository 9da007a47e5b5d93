/*
 * Shows a folder's caption and, on double click, opens its node url. If a parent folder interior
 * is set, it opens there; otherwise it goes through main.go's path field and GoBtn.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class uiFolderExterior : MonoBehaviour, IPointerClickHandler
{
    public uiMain main;
    public Image image;
    public TMP_Text caption;
    [HideInInspector] public Transform parentAfterDrag;
    public GameObject clone;
    Color orig;
    public uiNode data;
    public uiFolderInterior parentFolderInterior;
    private void Awake()
    {
        if (main == null) main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        // Keeps the image's starting colour.
        orig = image.color;
    }
    public void SetCaption(string s1)
    {
        // Captions are cut to 99 characters by Common.Truncate.
        caption.text = Common.Truncate(s1, 99);
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount > 1)
        {
            if (parentFolderInterior != null)
            {
                parentFolderInterior.SetUrl(GetComponent<uiNode>().url);
            } else
            {
                main.go.path.text = GetComponent<uiNode>().url;
                main.go.GoBtn();
            }
            
        }
    }
}
