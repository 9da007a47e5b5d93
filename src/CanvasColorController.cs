/*
 * Drives a colour picker panel that turns a click or drag on a picker texture, or a typed HTML
 * colour, into a swatch colour and a '#RRGGBB' text. Pointer down sets mouse_down and samples
 * once, and Update samples again every frame while it stays set. Pointer up clears it and hides
 * the panel two levels up. LoadTray records the address and shows an initial colour.
 */
using System;
using System.Text.RegularExpressions;   // for regex checking of name string format?
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine.EventSystems;

public class CanvasColorController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public string addr;
    [SerializeField] private TMP_InputField m_ContentText;

    private Color defaultColor;
    private Color defaultBackgroundColor;
    private TMP_InputField.LineType defaultLineType;
    public RawImage rgbPicker;
    public RawImage rgbShower;
    public TMP_InputField rgbActive;
    public GameObject colorPanel;
    public bool mouse_down;

    private void Start()
    {
        defaultColor = m_ContentText.textComponent.color;
        defaultBackgroundColor = GetComponent<Image>().color;
        defaultLineType = m_ContentText.lineType;
    }

    /// <summary>
    /// Unknown names fall back to opaque black. The comparison is case-sensitive, so "Red" also
    /// gives black.
    /// </summary>
    public Color32 NameToColor(string name)
    {
        Color t = new Color(0, 0, 0, 1);
        if (name == "black") {t = new Color(0, 0, 0, 1);}
        if (name == "blue") {t = new Color(0, 0, 1, 1);}
        if (name == "clear") {t = new Color(0, 0, 0, 0);}
        if (name == "cyan") {t = new Color(0, 1, 1, 1);}
        if (name == "gray" || name == "grey") {t = new Color(0.5f, 0.5f, 0.5f, 1);}
        if (name == "green") {t = new Color(0, 1, 0, 1);}
        if (name == "magenta") {t = new Color(1, 0, 1, 1);}
        if (name == "red") {t = new Color(1, 0, 0, 1);}
        if (name == "white") {t = new Color(1, 1, 1, 1);}
        if (name == "yellow") {t = new Color(1, 0.92f, 0.016f, 1);}
        return t;
    }

    /// <summary>
    /// Reads the first six hex digits after any leading '#' as red, green and blue, with alpha
    /// fixed at 255: "#FF8000" gives (255, 128, 0, 255). Fewer than six digits makes Substring
    /// throw; digits past six are ignored.
    /// </summary>
    public Color32 HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r,g,b, 255);
    }

    // if you type in the box, color is parsed, sets do nothing but update the box

    public void ColorEndEdit()
    {
        Color c = new Color();
        // Text that does not parse leaves the swatch unchanged and the text as typed.
        if (ColorUtility.TryParseHtmlString(rgbActive.text, out c))
        {
            UpdateColor(c);
            Debug.Log("NodeSave:" + addr + ":" + rgbActive.text);
        }
    }

    public void ColorValueChanged()
    {
        Debug.Log("ColorValueChanged!");
    }

	public void DoColorPick()
    {
        Texture2D rgbPickerTexture = (Texture2D)rgbPicker.texture;

        // Offsets the mouse by the grandparent's anchored position. y is flipped because screen
        // coordinates count up from the bottom.
        int x = (int)Input.mousePosition.x - (int)transform.parent.parent.GetComponent<RectTransform>().anchoredPosition.x;
        int y = Screen.height-(int)Input.mousePosition.y+(int)transform.parent.parent.GetComponent<RectTransform>().anchoredPosition.y;

        // x is an int but sizeDelta.x is a float, so the division is floating point: an x of 275
        // over a width of 550 gives 0.5.
        float xFraction = x / transform.parent.parent.GetComponent<RectTransform>().sizeDelta.x;
        float yFraction = y / transform.parent.parent.GetComponent<RectTransform>().sizeDelta.y;

        // The fractions scale onto a 275-by-260 pixel grid, and y is flipped back for GetPixel,
        // whose origin is bottom-left: a yFraction of 0.25 samples row 195.
        Color activeColor = rgbPickerTexture.GetPixel((int)(xFraction * 275), -(int)(yFraction * 260)+260);

        UpdateColor (activeColor);

        // Keeps the panel at least 80 px from the left and right screen edges and 180 px from the
        // top and bottom.
        colorPanel.transform.position = new Vector2(Mathf.Clamp(Input.mousePosition.x, 80, Screen.width-80), Mathf.Clamp(Input.mousePosition.y, 180, Screen.height-180));
    }

    public void OnPointerUp(PointerEventData ped)
    {
        mouse_down = false;

        // post changes only when button is released
        Debug.Log("NodeSave:" + addr + ":" + rgbActive.text);

 	    // Hiding on release ends the pick, so the panel closes after each press.
 	    transform.parent.parent.gameObject.SetActive(false);

    }

    public void OnPointerDown(PointerEventData ped)
    {
        mouse_down = true;

        DoColorPick();
    }

 	// pick is made on mouse DOWN, and then is followed by mouse UP at the slider selected

    void Update()
    {
        if (mouse_down)
        {
            DoColorPick();
        }
    }

    public void UpdateColor(Color activeColor)
    {
        rgbShower.color = activeColor;
        // Alpha is dropped, so only the RGB digits follow the '#'.
        rgbActive.text = "#" + ColorUtility.ToHtmlStringRGB(activeColor);
    }

    public void LoadTray(GameObject mthr, string xmladdr, string val, XmlAttributeCollection attr)
    {
        // Stored before parsing, so the address changes even when val does not parse and the
        // previous colour stays.
        addr=xmladdr;

        Color c = new Color();
        if (ColorUtility.TryParseHtmlString(val, out c))
        {
            Debug.Log("LoadTray val="+val+" mout="+c.ToString());
            UpdateColor(c);
        }

    }

}
