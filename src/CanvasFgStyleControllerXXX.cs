/*
 * Edits scale, position, translate and translate time through ten sliders and four text fields and
 * passes them to a FgStylePicked picker. SetStyle loads the sliders and fields and sets ready.
 * After that, each OnSlide call rebuilds one group into its cached field and sends all four cached
 * values through StyleEndEdit while a picker is set. Setting send from outside makes Update send
 * once on the next frame, and OnCloseClick drops the picker and hides the panel.
 */
using BattlehubsProgressBar;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CanvasFgStyleControllerXXX : MonoBehaviour
{

	[SerializeField]
	private TMP_InputField m_ContentText;

	public Vector3 scale;
	public Vector3 position;
	public float font_size;
	public Color font_color;
	public Color background_color;
	public Vector3 translate;
	public float translate_time;

	public FgStylePicked picker;
	
	/// <summary>
	/// Cleared by Update right before sending, so setting it once sends once.
	/// </summary>
	public bool send;
	/// <summary>
	/// Set only by SetStyle and not cleared here, so slider moves are forwarded only once the panel
	/// has been loaded.
	/// </summary>
	public bool ready;

	public Slider slider1;
	public Slider slider2;
	public Slider slider3;
	public Slider slider4;
	public Slider slider5;
	public Slider slider6;
	public Slider slider7;
	public Slider slider8;
	public Slider slider9;
	public Slider slider10;
	public TMP_InputField val1;
	public TMP_InputField val2;
	public TMP_InputField val3;
	public TMP_InputField val4;

	void Update()
	{
		if(send)
		{
			send = false;
			StyleEndEdit();
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	public void StyleEndEdit()
	{
		if(!picker)
			return;

		// Sends the cached fields, not the sliders, so a group's value reaches the picker only
		// after OnSlide has rebuilt it.
		picker.SetStyle(scale, position, translate, translate_time);
	}

	/// <summary>
	/// Uses the invariant culture, so a decimal point never clashes with the comma separators in
	/// val1 to val3, which Common parses back the same way.
	/// </summary>
	public string FormatFloat(float f)
	{
		return f.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public void OnDeselect(GameObject who)
	{
		Debug.Log("OnDeselect");
	}

	public void OnResetClick()
	{
			Debug.Log("OnResetClick:" );

			// Translate defaults to (0, 0, -0.999) and translate time to 0.999.
			SetStyle(Vector3.one, Vector3.zero, new Vector3(0,0,-0.999f), 0.999f);
			OnSlide(slider1.gameObject);
			OnSlide(slider4.gameObject);
			OnSlide(slider7.gameObject);
			OnSlide(slider10.gameObject);

			// With ready already true after SetStyle, each OnSlide call above has sent too; this
			// sends the same values once more.
			StyleEndEdit();
	}

	public void OnCloseClick()
	{
		Debug.Log("OnCloseClick:");
		// Later slider moves reach no picker until one is assigned again.
		picker = null;
		this.transform.parent.parent.gameObject.SetActive(false);
	}

	public void OnEndEdit(GameObject who)
	{
		Debug.Log("OnEndEdit:" + who.GetComponent<TMP_InputField>().text);
		
		// Only sets sliders; the cached fields and the picker change when OnSlide runs for them.
		if(who.GetComponent<TMP_InputField>() == val1)
		{
			Vector3 typed = Common.StringToVector3(val1.text); // read once: each slider rewrites the field
			slider1.value = typed.x;
			slider2.value = typed.y;
			slider3.value = typed.z;
		}
		
		if(who.GetComponent<TMP_InputField>() == val2)
		{
			Vector3 typed = Common.StringToVector3(val2.text); // read once: each slider rewrites the field
			slider4.value = typed.x;
			slider5.value = typed.y;
			slider6.value = typed.z;
		}
		
		if(who.GetComponent<TMP_InputField>() == val3)
		{
			Vector3 typed = Common.StringToVector3(val3.text); // read once: each slider rewrites the field
			slider7.value = typed.x;
			slider8.value = typed.y;
			slider9.value = typed.z;
		}
		
		if(who.GetComponent<TMP_InputField>() == val4)
			slider10.value = Common.StringToFloat(val4.text);
	}

	public void OnSlide(GameObject who)
	{
		Debug.Log("OnSlide who:" + who.name);
		if(who.GetComponent<Slider>() == slider1 || who.GetComponent<Slider>() == slider2 || who.GetComponent<Slider>() == slider3)
		{
			// Joins the three sliders with commas in invariant format, so 1, 0.5 and 2 give
			// "1,0.5,2", the form OnEndEdit parses back.
			val1.text = FormatFloat(slider1.value) + "," + FormatFloat(slider2.value) + "," + FormatFloat(slider3.value);
			Debug.Log("SLIDER1 REPORTING:" + slider1.value.ToString());
			scale = new Vector3(slider1.value, slider2.value, slider3.value);
		}

		if(who.GetComponent<Slider>() == slider4 || who.GetComponent<Slider>() == slider5 || who.GetComponent<Slider>() == slider6)
		{
			val2.text = FormatFloat(slider4.value) + "," + FormatFloat(slider5.value) + "," + FormatFloat(slider6.value);
			Debug.Log("SLIDER4 REPORTING:" + slider4.value.ToString());
			position = new Vector3(slider4.value, slider5.value, slider6.value);
		}
		
		if(who.GetComponent<Slider>() == slider7 || who.GetComponent<Slider>() == slider8 || who.GetComponent<Slider>() == slider9)
		{
			val3.text = FormatFloat(slider7.value) + "," + FormatFloat(slider8.value) + "," + FormatFloat(slider9.value);
			Debug.Log("SLIDER7 REPORTING:" + slider7.value.ToString());
			translate = new Vector3(slider7.value, slider8.value, slider9.value);
		}
		
		if(who.GetComponent<Slider>() == slider10)
		{
			val4.text = FormatFloat(slider10.value);
			Debug.Log("SLIDER10 REPORTING:" + slider10.value.ToString());
			translate_time = slider10.value;
		}

		if(ready)
			StyleEndEdit();
	}

	public void SetStyle(Vector3 iScale, Vector3 iPosition, Vector3 iTranslate, float iTranslateTime)
	{
		slider1.value = iScale.x;
		slider2.value = iScale.y;
		slider3.value = iScale.z;

		slider4.value = iPosition.x;
		slider5.value = iPosition.y;
		slider6.value = iPosition.z;

		slider7.value = iTranslate.x;
		slider8.value = iTranslate.y;
		slider9.value = iTranslate.z;

		slider10.value = iTranslateTime;

		// Writes the fields directly but leaves scale, position, translate and translate_time as
		// they were; only OnSlide updates those.
		val1.text = FormatFloat(slider1.value) + "," + FormatFloat(slider2.value) + "," + FormatFloat(slider3.value);
		val2.text = FormatFloat(slider4.value) + "," + FormatFloat(slider5.value) + "," + FormatFloat(slider6.value);
		val3.text = FormatFloat(slider7.value) + "," + FormatFloat(slider8.value) + "," + FormatFloat(slider9.value);

		val4.text = FormatFloat(slider10.value);

		ready = true;
	}
}
