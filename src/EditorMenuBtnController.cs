/*
 * Colors a menu button from CanvasStyleManager according to pointer state and selection. While
 * isSelected is true, the active colors override hover and normal. A press shows the active colors
 * until release. On release, the button reports itself to menuController and sends
 * EditorMenuSelected up the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class EditorMenuBtnController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public EditorMenuController menuController;
    public CanvasStyleManager style;
    public Image myImage;
    public TMP_Text myText;
    public bool isSelected;

    void OnEnable()
    {
        // These are cached in OnEnable so they exist before Start applies the normal colors. The
        // label must be the first child.
        myImage = GetComponent<Image>();
        myText = transform.GetChild(0).GetComponent<TMP_Text>();

    }
    // Start is called before the first frame update
    void Start()
    {
        myImage.color = style.menBgNormal;
        myText.color = style.menTextNormal;

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        myImage.color = style.menBgActive;
        myText.color = style.menTextActive;

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        myImage.color = style.menBgNormal;
        myText.color = style.menTextNormal;

        // SelectMenuItem only records the object; isSelected changes only through SetSelected.
        menuController.SelectMenuItem(this.gameObject);
        SendMessageUpwards("EditorMenuSelected", gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        myImage.color = style.menBgHover;
        myText.color = style.menTextHover;
        if(isSelected)
        {
            myImage.color = style.menBgActive;
            myText.color = style.menTextActive;
        }

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        myImage.color = style.menBgNormal;
        myText.color = style.menTextNormal;
        if (isSelected)
        {
            myImage.color = style.menBgActive;
            myText.color = style.menTextActive;
        }

    }

    public void SetSelected(bool sel)
    {
        isSelected = sel;
        myImage.color = style.menBgNormal;
        myText.color = style.menTextNormal;
        if (isSelected)
        {
            myImage.color = style.menBgActive;
            myText.color = style.menTextActive;
        }
    }


}
