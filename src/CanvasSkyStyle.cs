/*
 * Runs a sky style panel whose sliders hold the scale, position, color, exposure and rotation
 * being edited. OnOpenClick reads the target node's attributes, keeps a copy for Cancel, and
 * pushes the values into the sliders through SetStyle. OnSlide copies slider values into the
 * fields, the text boxes and the document through nav.editor. For the how/sky address only,
 * OnSlide also updates the live CanvasSkyController. Typed text flows the other way through
 * OnEndEdit, which moves the sliders and then runs OnSlide for every group.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Xml;


public class CanvasSkyStyle : MonoBehaviour
{
    public XmlNode xml;
    public CanvasNavManager nav;
    public int PAGE;

    /// <summary>
    /// XPath of the styled node, relative to xml; it is also compared with how/sky to decide
    /// whether edits reach the live sky.
    /// </summary>
    string xmlAddress;
    public Color color;
    public Vector2 scale;
    public Vector2 position;
    public float exposure;
    public int rotation;
    // The values the panel opened with, which Cancel puts back.
    Vector2 openScale;
    Vector2 openPosition;
    Color openColor;
    float openExposure;
    int openRotation;

    public Slider sliderScaleX;
    public Slider sliderScaleY;
    public Slider sliderPositionX;
    public Slider sliderPositionY;
    public Slider sliderColorR;
    public Slider sliderColorG;
    public Slider sliderColorB;
    public Slider sliderColorA;
    public Slider sliderExposure;
    public Slider sliderRotation;

    public TMP_InputField valScale;
    public TMP_InputField valPosition;
    public TMP_InputField valColor;
    public TMP_InputField valExposure;
    public TMP_InputField valRotation;

    public void OnOpenClick(int id, string attributeNode,XmlNode inXml)
    {
        PAGE = id;
        xml = inXml;
        xmlAddress = attributeNode;
        Debug.Log("OpenOpenClick:" + xmlAddress +"="+xml.OuterXml);

        // If the node is missing, nothing is read, and the fields keep whatever the last open or
        // slide left in them; those values then become the Cancel copy.
        if (xml.SelectSingleNode(xmlAddress) != null) {
            if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale") != null)
            {
                scale = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale").Value);
            }

            if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position") != null)
            {
                position = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position").Value);
            }

            if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color") != null)
            {
                color = Common.StringToColor(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color").Value);
            }

            if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("exposure") != null)
            {
                exposure = Common.StringToFloat(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("exposure").Value);
            }

            if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("rotation") != null)
            {
                rotation = Common.StringToInt(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("rotation").Value);
            }
        }

        // The copy is taken after parsing, so Cancel returns to the values read from the node.
        openScale = scale;
        openPosition = position;
        openColor = color;
        openExposure = exposure;
        openRotation = rotation;

        // The panel root is two levels up from this object; Save and Cancel hide the same object.
        transform.parent.parent.gameObject.SetActive(true);
        SetStyle(scale, position, color, exposure, rotation);

    }

    public void OnSaveClick()
    {
        // Only hides the panel: every slide has already been written to the document, and to the
        // live sky for how/sky, so nothing is left to commit.
        transform.parent.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts the opened values back into the document and the live sky, as Reset does with the
    /// defaults, then hides the panel.
    /// </summary>
    public void OnCancelClick()
    {
        Debug.Log("OnCancelClick");
        // Setting a slider to the value it already holds raises no change event, so the explicit
        // OnSlide calls below write the restored values back. One slider per group is enough
        // because OnSlide reads every slider of that group.
        SetStyle(openScale, openPosition, openColor, openExposure, openRotation);
        OnSlide(sliderScaleX.gameObject);
        OnSlide(sliderPositionX.gameObject);
        OnSlide(sliderColorR.gameObject);
        OnSlide(sliderExposure.gameObject);
        OnSlide(sliderRotation.gameObject);
        transform.parent.parent.gameObject.SetActive(false);
    }

    public void OnResetClick()
    {
        Debug.Log("OnResetClick");
        // These tint and exposure values match CanvasSkyController's defaults; unlike Cancel,
        // Reset leaves the panel open.
        SetStyle(Vector2.one, Vector2.zero, new Color(0.5f, 0.5f, 0.5f, 0.5f), 1.0f, 0);
        OnSlide(sliderScaleX.gameObject);
        OnSlide(sliderPositionX.gameObject);
        OnSlide(sliderColorR.gameObject);
        OnSlide(sliderExposure.gameObject);
        OnSlide(sliderRotation.gameObject);
    }
				
    /// <summary>
    /// Chooses a group by which slider moved, and rebuilds that group's whole value from all its
    /// sliders, so moving ScaleY alone still rewrites both components. Each group updates its
    /// field, its text box and its document attribute. It reaches nav.sky only when xmlAddress is
    /// exactly how/sky; for any other address only the document changes.
    /// </summary>
    public void OnSlide(GameObject who)
    {
        if (who.GetComponent<Slider>() == sliderScaleX || who.GetComponent<Slider>() == sliderScaleY)
        {
            scale = new Vector2(sliderScaleX.value, sliderScaleY.value);
            valScale.text = scale.ToString();
            // Scale and position are serialized with the R format applied to each Vector2
            // component, while color and exposure use their default ToString.
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "scale", scale.ToString("R"));
            if (xmlAddress == "how/sky")
            {
                nav.sky.SetScale(scale);
            }
        }
        if (who.GetComponent<Slider>() == sliderPositionX || who.GetComponent<Slider>() == sliderPositionY)
        {
            position = new Vector2(sliderPositionX.value, sliderPositionY.value);
            valPosition.text = position.ToString();
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "position", position.ToString("R"));
            if (xmlAddress == "how/sky")
            {
                nav.sky.SetPosition(position);
            }
        }
        if (who.GetComponent<Slider>() == sliderColorR || who.GetComponent<Slider>() == sliderColorG || who.GetComponent<Slider>() == sliderColorB || who.GetComponent<Slider>() == sliderColorA)
        {
            color = new Color(sliderColorR.value, sliderColorG.value, sliderColorB.value, sliderColorA.value);
            valColor.text = color.ToString();
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "color", color.ToString());
            if (xmlAddress == "how/sky")
            {
                nav.sky.SetTint(color);
            }
        }
        if (who.GetComponent<Slider>() == sliderExposure)
        {
            exposure = sliderExposure.value;
            valExposure.text = exposure.ToString();
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "exposure", exposure.ToString());
            if (xmlAddress == "how/sky")
            {
                nav.sky.SetExposure(exposure);
            }
        }
        if (who.GetComponent<Slider>() == sliderRotation)
        {
            // The cast truncates toward zero, so a slider at 12.7 stores rotation 12 and one at
            // -12.7 stores -12.
            rotation = (int) sliderRotation.value;
            valRotation.text = rotation.ToString();
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "rotation", rotation.ToString());
            if (xmlAddress == "how/sky")
            {
                nav.sky.SetRotation(rotation);
            }
        }
    }

    /// <summary>
    /// Parses the edited box into its sliders, then runs OnSlide for every group, not just the
    /// edited one. That redraws every box from its sliders and rewrites every attribute.
    /// </summary>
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
            // The color is parsed into one value first for the same reason as scale: moving
            // sliderColorR may rewrite valColor before G, B and A are read.
            Color cc = Common.StringToColor(valColor.text);
            sliderColorR.value = cc.r;
            sliderColorG.value = cc.g;
            sliderColorB.value = cc.b;
            sliderColorA.value = cc.a;
        }
        if (who.GetComponent<TMP_InputField>() == valExposure)
        {
            sliderExposure.value = Common.StringToFloat(valExposure.text);
        }
        if (who.GetComponent<TMP_InputField>() == valRotation)
        {
            // The parsed integer goes onto a float slider, and OnSlide truncates it back to an int
            // when it reads it.
            sliderRotation.value = Common.StringToInt(valRotation.text);
        }


        OnSlide(sliderScaleX.gameObject);
        OnSlide(sliderPositionX.gameObject);
        OnSlide(sliderColorR.gameObject);
        OnSlide(sliderExposure.gameObject);
        OnSlide(sliderRotation.gameObject);
    }

    /// <summary>
    /// Moves the sliders only. Each slider clamps to its own min and max, so an out-of-range value
    /// is stored as the bound, and setting the value a slider already holds fires no change event.
    /// </summary>
    public void SetStyle( Vector2 iScale, Vector2 iPosition, Color iColor, float iExposure, int iRotation)
    {
        sliderScaleX.value = iScale.x;
        sliderScaleY.value = iScale.y;
        sliderPositionX.value = iPosition.x;
        sliderPositionY.value = iPosition.y;
        sliderColorR.value = iColor.r;
        sliderColorG.value = iColor.g;
        sliderColorB.value = iColor.b;
        sliderColorA.value = iColor.a;
        sliderExposure.value = iExposure;
        sliderRotation.value = iRotation;
        
    }

}
