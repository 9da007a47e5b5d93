/*
 * Edits the caption style of one page, read from and written back to the attributes of the
 * what/body element in that page's XML. OnOpenClick loads those attributes into the fields, shows
 * the panel two levels above this object and moves the thirteen sliders with SetStyle. Every
 * change ends in OnSlide. It rebuilds a value from its slider group, shows it in the matching text
 * box and sends the attribute to nav.editor. It then pushes all five values to the caption of the
 * page's waypoint and recolours both previews. Typed text and the reset button both move sliders
 * and then call OnSlide once per group.
 */
using System.Text.RegularExpressions;   // for regex checking of name string format?
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System.Xml.Serialization;
using System.Xml;


public class CanvasCaptionStyle : MonoBehaviour
{
	// XML KIT
	public XmlNode xml;
	/// <summary>
	/// Supplies the editor that receives attribute changes and the waypoints list that OnSlide
	/// indexes with PAGE-1.
	/// </summary>
	public CanvasNavManager nav;
	/// <summary>
	/// One-based page number from OnOpenClick: page 1 uses waypoints[0].
	/// </summary>
	public int PAGE;
	/// <summary>
	/// These five fields keep their previous values for any attribute missing from the XML on open.
	/// </summary>
	public Vector2 scale;
	public Vector2 position;
	public float fontMax;
	public Color fontColor;
	public Color backgroundColor;

	// sliders
	public Slider sliderScaleX;
	public Slider sliderScaleY;
	public Slider sliderPositionX;
	public Slider sliderPositionY;
	public Slider sliderFontMax;
	public Slider sliderFontColorR;
	public Slider sliderFontColorG;
	public Slider sliderFontColorB;
	public Slider sliderFontColorA;
	public Slider sliderBackgroundColorR;
	public Slider sliderBackgroundColorG;
	public Slider sliderBackgroundColorB;
	public Slider sliderBackgroundColorA;

	// texts
	public TMP_InputField valScale;
	public TMP_InputField valPosition;
	public TMP_InputField valFontMax;
	public TMP_InputField valFontColor;
	public TMP_InputField valBackgroundColor;

	// preview
	public Image fontColorPreview;
	public Image backgroundColorPreview;

	/// <summary>
	/// Expects inXml to contain a what/body element. Each attribute is looked up twice, once to
	/// test that it exists and once to read it.
	/// </summary>
	public void OnOpenClick(int id, string attributeNode, XmlNode inXml)
	{
		// parse all of the styles from inXml
		// then set the sliders and text values within the style canvas based on inXml
		PAGE = id;
		xml = inXml;
		Debug.Log("OpenOpenClick:" + xml.OuterXml);

		if (xml.SelectSingleNode("what/body").Attributes.GetNamedItem("scale") != null) {scale = Common.StringToVector2(xml.SelectSingleNode("what/body").Attributes.GetNamedItem("scale").Value);}
		if (xml.SelectSingleNode("what/body").Attributes.GetNamedItem("position") != null) {position = Common.StringToVector2(xml.SelectSingleNode("what/body").Attributes.GetNamedItem("position").Value);}
		if (xml.SelectSingleNode("what/body").Attributes.GetNamedItem("font-max") != null) {fontMax = Common.StringToFloat(xml.SelectSingleNode("what/body").Attributes.GetNamedItem("font-max").Value);}
		if (xml.SelectSingleNode("what/body").Attributes.GetNamedItem("font-color") != null) {fontColor = Common.StringToColor(xml.SelectSingleNode("what/body").Attributes.GetNamedItem("font-color").Value);}
		if (xml.SelectSingleNode("what/body").Attributes.GetNamedItem("background-color") != null) {backgroundColor = Common.StringToColor(xml.SelectSingleNode("what/body").Attributes.GetNamedItem("background-color").Value);}

		// Shows the grandparent object, which OnSaveClick and OnCancelClick hide again.
		transform.parent.parent.gameObject.SetActive(true);
		// Slider assignments clamp to each slider's range, so a slider may hold less than the
		// attribute did, while the fields keep the parsed value until OnSlide rebuilds them.
		SetStyle(scale, position, fontMax, fontColor, backgroundColor);
	}

	// save button
	public void OnSaveClick()
    {
		// Only hides the panel: every change was already sent to nav.editor while OnSlide ran.
		transform.parent.parent.gameObject.SetActive(false);
	}

	// cancel button
	public void OnCancelClick()
	{
		Debug.Log("OnCancelClick");
		// Hides without restoring the values loaded on open, so edits already sent by OnSlide
		// remain in place.
		transform.parent.parent.gameObject.SetActive(false);
	}

	// reset button	
	public void OnResetClick()
	{
		Debug.Log("OnResetClick");
		// Defaults: scale (1,1), position (0,0), font max 144, white text on a black background.
		SetStyle(Vector2.one, Vector2.zero, 144.0f, Color.white, Color.black);

		// One call per group suffices because OnSlide matches any slider of a group. Calling
		// directly also covers sliders whose value did not change, since Slider raises its change
		// event only on a new value.
		OnSlide(sliderScaleX.gameObject);
		OnSlide(sliderPositionX.gameObject);
		OnSlide(sliderFontMax.gameObject);
		OnSlide(sliderFontColorR.gameObject);
		OnSlide(sliderBackgroundColorR.gameObject);
	}

	public void OnSlide(GameObject who)
	{
		// sets the scale of the mesh based on the two sliders
		if (who.GetComponent<Slider>() == sliderScaleX || who.GetComponent<Slider>() == sliderScaleY)
		{
			scale = new Vector2(sliderScaleX.value, sliderScaleY.value);
			valScale.text = scale.ToString();
			// The attribute gets round-trip "R" formatting per component, while the text box gets
			// the default shorter form, so the stored value keeps full precision.
			nav.editor.FormInputAttributeEndEdit("what/body", "scale", scale.ToString("R"));
		}

		// sets the position of the mesh baased on the two sliders
		if (who.GetComponent<Slider>() == sliderPositionX || who.GetComponent<Slider>() == sliderPositionY)
		{
			position = new Vector2(sliderPositionX.value, sliderPositionY.value);
			valPosition.text = position.ToString();
			nav.editor.FormInputAttributeEndEdit("what/body", "position", position.ToString("R"));
		}

		// sets the font max of the mesh based on a single slider
		if (who.GetComponent<Slider>() == sliderFontMax)
		{
			fontMax = sliderFontMax.value;
			valFontMax.text = fontMax.ToString();
			// fontMax.ToString() without arguments follows the current culture's decimal mark.
			nav.editor.FormInputAttributeEndEdit("what/body", "font-max", fontMax.ToString());
		}

		// sets the font color of the mesh based on four sliders
		if (who.GetComponent<Slider>() == sliderFontColorR || who.GetComponent<Slider>() == sliderFontColorG || who.GetComponent<Slider>() == sliderFontColorB || who.GetComponent<Slider>() == sliderFontColorA)
		{
			fontColor = new Color(sliderFontColorR.value, sliderFontColorG.value, sliderFontColorB.value, sliderFontColorA.value);
			valFontColor.text = fontColor.ToString();
			nav.editor.FormInputAttributeEndEdit("what/body", "font-color", fontColor.ToString());
		}

		// sets the background color of the mesh based on four sliders
		if (who.GetComponent<Slider>() == sliderBackgroundColorR || who.GetComponent<Slider>() == sliderBackgroundColorG || who.GetComponent<Slider>() == sliderBackgroundColorB || who.GetComponent<Slider>() == sliderBackgroundColorA)
		{
			backgroundColor = new Color(sliderBackgroundColorR.value, sliderBackgroundColorG.value, sliderBackgroundColorB.value, sliderBackgroundColorA.value);
			// The box shows hex RGBA, for example opaque black as 000000FF, while the attribute
			// gets Unity's Color string form.
			valBackgroundColor.text = ColorUtility.ToHtmlStringRGBA(backgroundColor);
			nav.editor.FormInputAttributeEndEdit("what/body", "background-color", backgroundColor.ToString());
		}

		// Runs whichever slider moved, so all five caption values are re-sent on every call. PAGE
		// must be at least 1 and within nav.waypoints.
		nav.waypoints[PAGE-1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetCaptionScale(scale);
		nav.waypoints[PAGE-1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetCaptionPosition(position);
		nav.waypoints[PAGE-1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetCaptionFontMax(fontMax);
		nav.waypoints[PAGE-1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetCaptionFontColor(fontColor);
		nav.waypoints[PAGE-1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetCaptionBackgroundColor(backgroundColor);

		// colors this color preview palate to the latest value
		fontColorPreview.color = fontColor;
		backgroundColorPreview.color = backgroundColor;
	}

	// this will set it when we're typing text

	public void OnEndEdit(GameObject who)
	{
		// Only the field that finished editing moves its sliders; the refresh below runs in every
		// case.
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
		if (who.GetComponent<TMP_InputField>() == valFontMax)
		{
			sliderFontMax.value = Common.StringToFloat(valFontMax.text);
		}
		if (who.GetComponent<TMP_InputField>() == valFontColor)
		{
			// Parsed once into temp, so all four channels come from the same typed colour.
			Color temp = Common.StringToColor(valFontColor.text);
			sliderFontColorR.value = temp.r;
			sliderFontColorG.value = temp.g;
			sliderFontColorB.value = temp.b;
			sliderFontColorA.value = temp.a;
		}
		if (who.GetComponent<TMP_InputField>() == valBackgroundColor)
		{
			Color temp = Common.StringToColor(valBackgroundColor.text);
			sliderBackgroundColorR.value = temp.r;
			sliderBackgroundColorG.value = temp.g;
			sliderBackgroundColorB.value = temp.b;
			sliderBackgroundColorA.value = temp.a;
		}

		// Refreshing all five groups rewrites every text box from the sliders, so a typed value
		// outside a slider's range then shows as the clamped value.
		OnSlide(sliderScaleX.gameObject);
		OnSlide(sliderPositionX.gameObject);
		OnSlide(sliderFontMax.gameObject);
		OnSlide(sliderFontColorR.gameObject);
		OnSlide(sliderBackgroundColorR.gameObject);
	}

	// sets all of the sliders
	public void SetStyle(Vector2 iScale, Vector2 iPosition, float iFontMax, Color iFontColor, Color iBackgroundColor)
	{
		sliderScaleX.value = iScale.x;
		sliderScaleY.value = iScale.y;
		sliderPositionX.value = iPosition.x;
		sliderPositionY.value = iPosition.y;
		sliderFontMax.value = iFontMax;
		sliderFontColorR.value = iFontColor.r;
		sliderFontColorG.value = iFontColor.g;
		sliderFontColorB.value = iFontColor.b;
		sliderFontColorA.value = iFontColor.a;
		sliderBackgroundColorR.value = iBackgroundColor.r;
		sliderBackgroundColorG.value = iBackgroundColor.g;
		sliderBackgroundColorB.value = iBackgroundColor.b;
		sliderBackgroundColorA.value = iBackgroundColor.a;
	}
	
}
