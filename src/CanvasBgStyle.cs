/*
 * This is an editor panel for a background's scale and position, kept as "x,y" attributes on an
 * XML node. OnOpenClick reads the attributes from the node at the given path, shows the panel two
 * levels up the hierarchy and loads the values into the sliders. OnSlide writes the slider pairs
 * back through nav.editor. For the "what/bg" node, it also applies them live to the slide on the
 * current page. OnEndEdit sends typed text through the sliders, so both text fields and sliders
 * end in the same write path.
 */
using UnityEngine;
using System.Xml;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Unity.Netcode;
using G3;


public class CanvasBgStyle : MonoBehaviour {

    public XmlNode xml;
    public CanvasNavManager nav;
    public int PAGE = 0;
    string xmlAddress;

    public Color color;
    public Color color2;


    public Vector2 scale;
    public Vector2 position;



    public Slider sliderScaleX;
    public Slider sliderScaleY;


    public Slider sliderPositionX;
    public Slider sliderPositionY;


    public TMP_InputField valScale;
    public TMP_InputField valPosition;

    /// <summary>
    /// A missing scale or position attribute leaves the value from the previous open in place, not
    /// a default.
    /// </summary>
    public void OnOpenClick(int id, string attributeNode, XmlNode inXml)
    {
        PAGE = id;
        xml = inXml;
        xmlAddress = attributeNode;

        Debug.Log("OpenOpenClick:" + xmlAddress + "=" + xml.OuterXml);


        if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale") != null)
        {
            scale = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale").Value);
        }

        if (xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position") != null)
        {
            position = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position").Value);
        }


        transform.parent.parent.gameObject.SetActive(true);
        

        SetStyle(scale, position);
    }
    /// <summary>
    /// Only hides the panel: each slider change was already written through OnSlide.
    /// </summary>
    public void OnSaveClick()
    {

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
        // Scale (1,1) and position (0,0) are an untransformed background; the two OnSlide calls
        // then write both pairs to the XML and the slide.
        SetStyle(Vector2.one, Vector2.zero);
        OnSlide(sliderScaleX.gameObject);
        OnSlide(sliderPositionX.gameObject);

    }
    /// <summary>
    /// A single member of each pair is enough: passing either X or Y slider rebuilds the whole pair
    /// from both sliders' current values.
    /// </summary>
    public void OnSlide(GameObject who)
    {
        if (who.GetComponent<Slider>() == sliderScaleX || who.GetComponent<Slider>() == sliderScaleY)
        {
            scale = new Vector2(sliderScaleX.value, sliderScaleY.value);
           
            valScale.text = scale.ToString();
           
            // The XML gets the components in round-trip "R" format, while the text field shows
            // Vector2's default formatting.
            nav.editor.FormInputAttributeEndEdit(xmlAddress, "scale", scale.ToString("R"));

            if (xmlAddress == "what/bg")
            {
                // Waypoints are indexed by PAGE minus one, so PAGE must be at least 1 whenever the
                // node is "what/bg".
                nav.waypoints[PAGE-1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetBgScale(scale);
            }


        }

        if (who.GetComponent<Slider>() == sliderPositionX || who.GetComponent<Slider>() == sliderPositionY)
        {

            position = new Vector2(sliderPositionX.value, sliderPositionY.value);
            valPosition.text = position.ToString();

            nav.editor.FormInputAttributeEndEdit(xmlAddress, "position", position.ToString("R"));

            if (xmlAddress == "what/bg")
            {
                nav.waypoints[PAGE-1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetBgPosition(position);
            }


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



        // Both pairs are pushed whichever field was edited, so an unchanged pair is rewritten with
        // its current values.
        OnSlide(sliderScaleX.gameObject);        
        OnSlide(sliderPositionX.gameObject);
    }

    /// <summary>
    /// Only sets slider values; the XML and slide are updated only when OnSlide runs.
    /// </summary>
    public void SetStyle(Vector2 iScale, Vector2 iPosition)
    {
    
        sliderScaleX.value = iScale.x;
        sliderScaleY.value = iScale.y;

        sliderPositionX.value = iPosition.x;
        sliderPositionY.value = iPosition.y;

    }




}
