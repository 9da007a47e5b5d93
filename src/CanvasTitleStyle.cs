/*
 * Edits the scale, position and color attributes of one XML element through sliders and matching
 * text fields. OnOpenClick finds the element at the given address under the supplied node, loads
 * whichever attributes exist, shows the panel two levels up and moves the sliders to those values.
 * OnSlide rebuilds the value for one group, shows it in the text field, writes it through
 * nav.editor and, for the "what/title" address, also updates that page's title. OnEndEdit works in
 * reverse, turning typed text into slider values before the values are written again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Xml;

public class CanvasTitleStyle : MonoBehaviour
{
    public XmlNode xml;  // the data
    public CanvasNavManager nav;
    /// <summary>
    /// One-based page number; PAGE 3 reads nav.waypoints[2].
    /// </summary>
    public int PAGE;
    string xmlAddress;
    public Color color;
    public Vector2 scale;
    public Vector2 position;
    public Slider sliderScaleX, sliderScaleY, sliderPositionX, sliderPositionY, sliderColorR, sliderColorG, sliderColorB, sliderColorA;
    public TMP_InputField valScale, valPosition, valColor;

    public void OnOpenClick(int id, string attributeNode, XmlNode inXml)
    {
        PAGE = id;
        xml = inXml;
        xmlAddress = attributeNode;
        Debug.Log("OpenOpenClick:" + xmlAddress + "=" + xml.OuterXml);
        // An attribute that is missing leaves the field holding the value from the previous open.
        if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color") != null)
        {
            color = Common.StringToColor(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color").Value);
        }
        if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale") != null)
        {
            scale = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale").Value);
        }
        if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position") != null)
        {
            position = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position").Value);
        }

        // The panel is shown before SetStyle, so the sliders are active when their values change.
        transform.parent.parent.gameObject.SetActive(true);
        SetStyle(scale, position, color);
    }

    public void OnSaveClick()
    {
        // Nothing is written here, because OnSlide writes each change as it is made; cancel
        // likewise only hides the panel.
        transform.parent.parent.gameObject.SetActive(false);
    }

    public void OnCancelClick()
    {
        Debug.Log("OnCancelClick");
        transform.parent.parent.gameObject.SetActive(false);
    }

    public void OnResetClick()
    {
        Debug.Log("OnResetClick");
        // Resets to scale (1,1), position (0,0) and opaque white. Then OnSlide runs once per group
        // so that all three attributes are written.
        SetStyle(Vector2.one, Vector2.zero, Color.white);
        OnSlide(sliderScaleX.gameObject);
        OnSlide(sliderPositionX.gameObject);
        OnSlide(sliderColorR.gameObject);

    }

    public void OnSlide(GameObject who)
    {
        if (who.GetComponent<Slider>() == sliderScaleX || who.GetComponent<Slider>() == sliderScaleY)
        {
            // Both axes are read from the sliders, even when only one of them moved.
            scale = new Vector2(sliderScaleX.value, sliderScaleY.value);
            valScale.text = scale.ToString();
            // Scale and position use the round-trip "R" float format, while color below uses
            // default formatting.
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "scale", scale.ToString("R"));
            if (xmlAddress == "what/title")
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetTitleScale(scale);
        }

        if (who.GetComponent<Slider>() == sliderPositionX || who.GetComponent<Slider>() == sliderPositionY)
        {
            position = new Vector2(sliderPositionX.value, sliderPositionY.value);
            valPosition.text = position.ToString();
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "position", position.ToString("R"));
            if (xmlAddress == "what/title")
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetTitlePosition(position);
        }

        if (who.GetComponent<Slider>() == sliderColorR || who.GetComponent<Slider>() == sliderColorG || who.GetComponent<Slider>() == sliderColorB || who.GetComponent<Slider>() == sliderColorA)
        {
            color = new Color(sliderColorR.value, sliderColorG.value, sliderColorB.value, sliderColorA.value);
            valColor.text = color.ToString();
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "color", color.ToString());
            if (xmlAddress == "what/title")
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetTitleColor(color);
        }
    }

    public void OnEndEdit(GameObject who)
    {

        if (who.GetComponent<TMP_InputField>() == valScale)
        {
            Vector2 typed = Common.StringToVector2(valScale.text); // read once: each slider rewrites the field
            sliderScaleX.value = typed.x;
            sliderScaleY.value = typed.y;
        }
        if (who.GetComponent<TMP_InputField>() == valPosition)
        {
            Vector2 typed = Common.StringToVector2(valPosition.text); // read once: each slider rewrites the field
            sliderPositionX.value = typed.x;
            sliderPositionY.value = typed.y;
        }
        if (who.GetComponent<TMP_InputField>() == valColor)
        {
            // Read into tc once, because each slider rewrite can change the field's text.
            Color tc = Common.StringToColor(valColor.text);
            sliderColorR.value = tc.r;
            sliderColorG.value = tc.g;
            sliderColorB.value = tc.b;
            sliderColorA.value = tc.a;
        }

        // Each group is sent by passing its X or R slider, so all three attributes are rewritten
        // whichever field was edited.
        OnSlide(sliderScaleX.gameObject);
        OnSlide(sliderPositionX.gameObject);
        OnSlide(sliderColorR.gameObject);

    }

    /// <summary>
    /// Only moves the sliders, and a value outside a slider's range is clamped to it. The text
    /// fields and XML change only when OnSlide runs.
    /// </summary>
    public void SetStyle(Vector2 iScale, Vector2 iPosition, Color iColor)
    {
        sliderScaleX.value = iScale.x;
        sliderScaleY.value = iScale.y;
        sliderPositionX.value = iPosition.x;
        sliderPositionY.value = iPosition.y;
        sliderColorR.value = iColor.r;
        sliderColorG.value = iColor.g;
        sliderColorB.value = iColor.b;
        sliderColorA.value = iColor.a;
    }
}
