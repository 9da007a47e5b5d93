using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Icon for a path: a double click opens it, and with Shift it loads into the linked uiFile
/// instead.
/// </summary>
public class uiFileIcon : MonoBehaviour, IPointerClickHandler
{
    public uiMain main;
    public uiFile _file; // sources the image needed for icon, then each file specific type can do the cloning of this
    public string url;
    public RawImage image; // sources the image needed for icon, then each file specific type can do the cloning of this
    public TMP_Text caption;
    [HideInInspector] public Transform parentAfterDrag;
    public GameObject clone;
    private Color orig;
    
    private void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
        // Overrides any image set in the inspector with the RawImage on this object.
        image = GetComponent<RawImage>();
        orig = image.color;
    }
    
    public void SetUrl(string s1, Texture2D icon, uiFile f)
    {
        _file = f;
        image.texture = icon;

        url = s1;

        SetCaption(Common.UrlToFilename(url));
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
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            { // load to portal
                // Needs SetUrl to have been called first, otherwise _file may be unset.
                _file.SetUrl(url);
            }
            else
            { // go
                main.go.path.text = url;
                main.go.GoBtn();
            }
        }
    }
}
