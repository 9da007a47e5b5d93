/*
 * Applies one shared set of colors, font size and row height to registered UI objects.
 * CanvasStylerAwake sorts an object into a category by the components it carries, writes that
 * category name into its CanvasStyleItem, adds it to the matching list and styles it at once.
 * Setting refresh to true makes the next Update restyle every listed object. Every style method
 * expects an Image on the object, and buttons, labels and menus also expect a text component on
 * child 0.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine; using UnityEngine.UI; using TMPro;

public class CanvasStyleManager : MonoBehaviour
{
    public Color btnTextNormal, btnBgNormal;
    public Color inpTextNormal, inpBgNormal, inpTextActive, inpBgActive;
    public Color labTextNormal, labBgNormal;
    public Color menTextNormal, menBgNormal, menTextHover, menBgHover, menTextActive, menBgActive;

    /// <summary>
    /// Row height in pixels, used by the tray methods as a vertical size and inset.
    /// </summary>
    public int height = 34;
    public int font_size = 16;

    /// <summary>
    /// Filled by CanvasStylerAwake, one list per category; calling it twice for the same object
    /// adds a second entry, so that object is restyled twice on refresh.
    /// </summary>
    public List<GameObject> formButtons, formInputs, formLabels, formBgs, formMenus, formTraysH, formTraysV;
    public bool refresh = false;

    void Update()
    {
        if (refresh)
        {
            // Cleared before restyling, so the pass runs once per request, and a style method that
            // throws does not retry every frame.
            refresh = false;
            foreach (GameObject g in formButtons) StyleButton(g);
            foreach (GameObject g in formInputs) StyleInput(g);
            foreach (GameObject g in formLabels) StyleLabel(g);
            foreach (GameObject g in formBgs) StyleBg(g);
            foreach (GameObject g in formMenus) StyleMenu(g);
            foreach (GameObject g in formTraysH) StyleTrayH(g);
            foreach (GameObject g in formTraysV) StyleTrayV(g);
        }
    }

    public void StyleButton(GameObject g)
    {
        g.GetComponent<Image>().color = btnBgNormal;
        // Buttons use the legacy Text component on child 0, while labels and menus use TMP_Text.
        g.transform.GetChild(0).GetComponent<Text>().fontSize = font_size;
        g.transform.GetChild(0).GetComponent<Text>().color = btnTextNormal;
    }

    public void StyleTrayV(GameObject g)
    {
        g.GetComponent<Image>().color = menBgActive;
        // With height 34, the tray's bottom offset becomes -34, so it hangs 34 below its parent;
        // its parent's bottom is inset by 34; the great-grandparent's top is pulled down 34 and
        // its bottom raised 34.
        g.GetComponent<RectTransform>().offsetMin = new Vector2(g.GetComponent<RectTransform>().offsetMin.x, height * -1);
        g.transform.parent.GetComponent<RectTransform>().offsetMin = new Vector2(g.transform.parent.GetComponent<RectTransform>().offsetMin.x, height);
        g.transform.parent.parent.parent.GetComponent<RectTransform>().offsetMax = new Vector2(g.transform.parent.parent.parent.GetComponent<RectTransform>().offsetMax.x, -height);
        g.transform.parent.parent.parent.GetComponent<RectTransform>().offsetMin = new Vector2(g.transform.parent.parent.parent.GetComponent<RectTransform>().offsetMin.x, height);
    }


    public void StyleTrayH(GameObject g)
    {
        g.GetComponent<Image>().color = menBgActive;
        // Trays whose parent has a CanvasEditorManager keep their size. Other trays take their
        // width from this manager's own RectTransform, not from the tray, and their height from
        // height.
        if (g.transform.parent.GetComponent<CanvasEditorManager>() == null)
        {
            g.GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, height);
        }
    }

    public void StyleInput(GameObject g)
    {
        g.GetComponent<Image>().color = inpBgNormal;
        g.GetComponent<TMP_InputField>().textComponent.color = inpTextNormal;
        g.GetComponent<TMP_InputField>().placeholder.color = inpTextNormal;
        // The font size goes through the field's pointSize, not straight to the text component.
        g.GetComponent<TMP_InputField>().pointSize = font_size;
    }

    public void StyleLabel(GameObject g)
    {
        g.GetComponent<Image>().color = labBgNormal;
        g.transform.GetChild(0).GetComponent<TMP_Text>().fontSize = font_size;
        g.transform.GetChild(0).GetComponent<TMP_Text>().color = labTextNormal;
    }

    public void StyleBg(GameObject g)
    {
        // Backgrounds reuse the label background color, and their text is left untouched.
        g.GetComponent<Image>().color = labBgNormal;
    }

    public void StyleMenu(GameObject g)
    {
        g.GetComponent<Image>().color = menBgNormal;
        g.transform.GetChild(0).GetComponent<TMP_Text>().fontSize = font_size;
        g.transform.GetChild(0).GetComponent<TMP_Text>().color = menTextNormal;
    }


    public void CanvasStylerAwake(GameObject g)
    {
        // Links the item back to the CanvasStyleManager on this manager's own object.
        g.GetComponent<CanvasStyleItem>().style = GetComponent<CanvasStyleManager>();
        // The first branch that matches wins, so order matters. An object with both a Button and a
        // TMP_InputField becomes an input. A vertical layout with neither becomes a tray before
        // the menu check runs. An object with no children that matches nothing is not listed and
        // keeps its type.
        if (g.GetComponent<HorizontalLayoutGroup>() != null && g.transform.childCount > 0 && g.transform.GetChild(0).GetComponent<Button>() != null)
        {
            // style it
            g.GetComponent<CanvasStyleItem>().type = "trayH";
            formTraysH.Add(g);
            StyleTrayH(g);
        }
        else if (g.GetComponent<VerticalLayoutGroup>() != null && g.GetComponent<Button>() == null && g.GetComponent<TMP_InputField>() == null)
        {
            // style it
            g.GetComponent<CanvasStyleItem>().type = "trayV";
            formTraysV.Add(g);
            StyleTrayV(g);
        }
        else if (g.GetComponent<EditorMenuBtnController>() != null)
        {
            // style it
            g.GetComponent<CanvasStyleItem>().type = "menu";
            formMenus.Add(g);
            StyleMenu(g);
        }
        else if (g.GetComponent<TMP_InputField>() != null)
        {
            // style it
            g.GetComponent<CanvasStyleItem>().type = "input";
            formInputs.Add(g);
            StyleInput(g);
        }
        else if (g.GetComponent<Button>() != null)
        {
            // style it
            g.GetComponent<CanvasStyleItem>().type = "button";
            formButtons.Add(g);
            StyleButton(g);
        }
        else if (g.GetComponent<TMP_InputField>() == null && g.GetComponent<Button>() == null && g.transform.childCount > 0 && g.transform.GetChild(0).GetComponent<TMP_Text>() != null)
        {
            // By this point the earlier branches have ruled out input fields and buttons, so label
            // versus bg depends only on whether child 0 carries a TMP_Text.
            g.GetComponent<CanvasStyleItem>().type = "label";
            formLabels.Add(g);
            StyleLabel(g);
        }
        else if (g.GetComponent<TMP_InputField>() == null && g.GetComponent<Button>() == null && g.transform.childCount > 0 && g.transform.GetChild(0).GetComponent<TMP_Text>() == null)
        {
            g.GetComponent<CanvasStyleItem>().type = "bg";
            formBgs.Add(g);
            StyleBg(g);
        }
    }
}
