/*
 * Edits the scale, position and two colors of one XML node, given by a path, through paired
 * sliders and text fields on a panel. OnOpenClick reads the node's attributes, shows the panel and
 * loads the sliders through SetStyle. OnSlide then turns the sliders of one group into a value,
 * shows it in that group's text field, and writes it back as an attribute through nav.editor. For
 * the "what/fg" and "what/fg2" paths it also applies the value to the slide of the waypoint at
 * PAGE. OnEndEdit runs the other way, from typed text to sliders, and every later call reads the
 * PAGE, xml and xmlAddress that OnOpenClick set.
 */
using BattlehubsProgressBar;
using TMPro;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class CanvasFgStyle : MonoBehaviour
{
	public XmlNode xml;
	public CanvasNavManager nav;
	/// <summary>
	/// One-based page number: OnSlide reads nav.waypoints[PAGE - 1], so PAGE 1 selects the first
	/// waypoint.
	/// </summary>
	public int PAGE;
	/// <summary>
	/// XPath of the edited node, relative to xml, and the address passed to nav.editor; only
	/// "what/fg" and "what/fg2" also reach a slide.
	/// </summary>
	private string xmlAddress;

	public Color color;
	public Color color2;
	public Vector2 scale;
	public Vector2 position;
	public Slider sliderScaleX;
	public Slider sliderScaleY;
	public Slider sliderPositionX;
	public Slider sliderPositionY;
	public Slider sliderColorR;
	public Slider sliderColorG;
	public Slider sliderColorB;
	public Slider sliderColorA;
	public Slider sliderColor2R;
	public Slider sliderColor2G;
	public Slider sliderColor2B;
	public Slider sliderColor2A;
	public TMP_InputField valScale;
	public TMP_InputField valPosition;
	public TMP_InputField valColor;
	public TMP_InputField valColor2;

	/// <summary>
	/// Attributes missing from the node open with Reset's defaults, not the last opened layer's
	/// values.
	/// </summary>
	public void OnOpenClick(int id, string attributeNode, XmlNode inXml)
	{
		PAGE = id;
		xml = inXml;
		xmlAddress = attributeNode;

		Debug.Log("OpenOpenClick:" + xmlAddress + "=" + xml.OuterXml);

		// xmlAddress must select an existing node of inXml, since each attribute lookup goes
		// through the node SelectSingleNode returns.
		if(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale") != null)
			scale = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("scale").Value);
		else
			scale = Vector2.one;

		if(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position") != null)
			position = Common.StringToVector2(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("position").Value);
		else
			position = Vector2.zero;

		if(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color") != null)
			color = Common.StringToColor(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color").Value);
		else
			color = Color.black;

		if(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color2") != null)
			color2 = Common.StringToColor(xml.SelectSingleNode(xmlAddress).Attributes.GetNamedItem("color2").Value);
		else
			color2 = Color.white;

		// Shows the panel two levels up, the same object that Save and Cancel hide.
		this.transform.parent.parent.gameObject.SetActive(true);
		// SetStyle only moves sliders; the text fields, the XML and the slide follow only when
		// OnSlide runs.
		SetStyle(scale, position, color, color2);
	}

	public void OnSaveClick()
	{
		// Only hides the panel: each slider move was already written to the XML by OnSlide.
		this.transform.parent.parent.gameObject.SetActive(false);
	}

	public void OnCancelClick()
	{
		Debug.Log("OnCancelClick");
		// Hides the panel without restoring the opened values; changes that OnSlide already wrote
		// stay in the XML and on the slide.
		this.transform.parent.parent.gameObject.SetActive(false);
	}

	public void OnResetClick()
	{
			Debug.Log("OnResetClick");
			SetStyle(Vector2.one, Vector2.zero, Color.black, Color.white);
            // One slider per group is enough, since OnSlide rebuilds a whole group from all its
            // sliders; these four calls write the defaults to the text fields, the XML and the
            // slide.
            OnSlide(sliderScaleX.gameObject);
            OnSlide(sliderPositionX.gameObject);
            OnSlide(sliderColorR.gameObject);
            OnSlide(sliderColor2R.gameObject);
	}

	public void OnSlide(GameObject who)
	{
		// Branches are picked by comparing the Slider on who with each group's sliders, so any
		// slider of a group runs that group's code.
		if(who.GetComponent<Slider>() == sliderScaleX || who.GetComponent<Slider>() == sliderScaleY)
		{
			// Rebuilds the whole vector from both sliders, so moving only Y still writes X;
			// sliders at 0.5 and 2 give (0.5, 2).
			scale = new Vector2(sliderScaleX.value, sliderScaleY.value);
			valScale.text = scale.ToString();

			// The "R" format writes each component in round-trip form, so the XML keeps full
			// precision while the text field above shows the default formatting.
			nav.editor.FormInputAttributeEndEdit(xmlAddress, "scale", scale.ToString("R"));

			if (xmlAddress == "what/fg")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgScale(scale);
            }
            if (xmlAddress == "what/fg2")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Scale(scale);
            }
		}

		if(who.GetComponent<Slider>() == sliderPositionX || who.GetComponent<Slider>() == sliderPositionY)
		{
			position = new Vector2(sliderPositionX.value, sliderPositionY.value);
			valPosition.text = position.ToString();

			nav.editor.FormInputAttributeEndEdit(xmlAddress, "position", position.ToString("R"));

			if (xmlAddress == "what/fg")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgPosition(position);
            }
            if (xmlAddress == "what/fg2")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Position(position);
            }
		}

		if(who.GetComponent<Slider>() == sliderColorR || who.GetComponent<Slider>() == sliderColorG || who.GetComponent<Slider>() == sliderColorB || who.GetComponent<Slider>() == sliderColorA)
		{
			color = new Color(sliderColorR.value, sliderColorG.value, sliderColorB.value, sliderColorA.value);
			valColor.text = color.ToString();

			// Color is written with its default ToString, unlike scale and position, which use
			// "R".
			nav.editor.FormInputAttributeEndEdit(xmlAddress, "color", color.ToString());

			if (xmlAddress == "what/fg")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgColor(color);
            }
            if (xmlAddress == "what/fg2")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Color(color);
            }
		}

		if(who.GetComponent<Slider>() == sliderColor2R || who.GetComponent<Slider>() == sliderColor2G || who.GetComponent<Slider>() == sliderColor2B || who.GetComponent<Slider>() == sliderColor2A)
		{
			color2 = new Color(sliderColor2R.value, sliderColor2G.value, sliderColor2B.value, sliderColor2A.value);
			valColor2.text = color2.ToString();

			nav.editor.FormInputAttributeEndEdit(xmlAddress, "color2", color2.ToString());

			if (xmlAddress == "what/fg")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgColor2(color2);
            }
            if (xmlAddress == "what/fg2")
			{
                nav.waypoints[PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Color2(color2);
            }
		}
	}

	public void OnEndEdit(GameObject who)
	{
		if(who.GetComponent<TMP_InputField>() == valScale)
		{
			Vector2 typed = Common.StringToVector2(valScale.text); // read once: each slider rewrites the field
			// Assigning a slider clamps to its range, so an out-of-range typed value becomes the
			// slider's limit, and OnSlide below rewrites the field to match.
			sliderScaleX.value = typed.x;
			sliderScaleY.value = typed.y;
		}
		
		if(who.GetComponent<TMP_InputField>() == valPosition)
		{
			Vector2 typed = Common.StringToVector2(valPosition.text); // read once: each slider rewrites the field
			sliderPositionX.value = typed.x;
			sliderPositionY.value = typed.y;
		}
		
		if(who.GetComponent<TMP_InputField>() == valColor)
		{
            Color result = Common.StringToColor(valColor.text);
			sliderColorR.value = result.r;
			sliderColorG.value = result.g;
			sliderColorB.value = result.b;
			sliderColorA.value = result.a;
		}
		
		if(who.GetComponent<TMP_InputField>() == valColor2)
		{
            Color result = Common.StringToColor(valColor2.text);
			sliderColor2R.value = result.r;
			sliderColor2G.value = result.g;
			sliderColor2B.value = result.b;
			sliderColor2A.value = result.a;
		}

        // Runs every group, not only the edited one, so all four attributes are written again; the
        // explicit calls refresh the fields whether or not assigning the sliders raised any
        // callback.
        OnSlide(sliderScaleX.gameObject);
        OnSlide(sliderPositionX.gameObject);
        OnSlide(sliderColorR.gameObject);
        OnSlide(sliderColor2R.gameObject);
    }

	/// <summary>
	/// Only assigns the sliders, in the order scale, position, color, color2; it writes no text
	/// field, attribute or slide itself.
	/// </summary>
	public void SetStyle(Vector2 iScale, Vector2 iPosition, Color iColor, Color iColor2)
	{
		sliderScaleX.value = iScale.x;
		sliderScaleY.value = iScale.y;
		
		sliderPositionX.value = iPosition.x;
		sliderPositionY.value = iPosition.y;

		sliderColorR.value = iColor.r;
		sliderColorG.value = iColor.g;
		sliderColorB.value = iColor.b;
		sliderColorA.value = iColor.a;
		
		sliderColor2R.value = iColor2.r;
		sliderColor2G.value = iColor2.g;
		sliderColor2B.value = iColor2.b;
		sliderColor2A.value = iColor2.a;
	}

}
