/*
 * Keeps a block of body-style values (scale, position, font size, font and background colours, a
 * translation and its duration) in step across seventeen sliders, nine text fields and the public
 * fields of the same names. A slider move enters OnSlide, which rewrites the matching text field
 * and public field. A finished text edit enters OnEndEdit, which parses the text and moves the
 * sliders instead. SetStyle loads a full set of values into sliders and text and raises ready,
 * after which each OnSlide call also calls StyleEndEdit. Setting send from elsewhere asks Update
 * to call StyleEndEdit once on the next frame.
 */
using System.Text.RegularExpressions;   // for regex checking of name string format?
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System.Xml.Serialization;


public class CanvasBodyStyleController : MonoBehaviour
{
    [SerializeField] private TMP_InputField m_ContentText;
  	/// <summary>
  	/// Written only by OnSlide, from sliders 1 and 2 as x and y.
  	/// </summary>
  	public Vector2 scale;
  	/// <summary>
  	/// Written only by OnSlide, from sliders 3 and 4 as x and y.
  	/// </summary>
  	public Vector2 position;
  	/// <summary>
  	/// Written only by OnSlide, from slider 5.
  	/// </summary>
  	public float font_size;
  	/// <summary>
  	/// Written only by OnSlide, from sliders 6 to 9 taken as red, green, blue and alpha.
  	/// </summary>
  	public Color font_color;
  	/// <summary>
  	/// Written only by OnSlide, from sliders 10 to 13 taken as red, green, blue and alpha.
  	/// </summary>
  	public Color background_color;
  	/// <summary>
  	/// Written only by OnSlide, from sliders 14 to 16 taken as x, y and z.
  	/// </summary>
  	public Vector3 translate;
  	/// <summary>
  	/// Written only by OnSlide, from slider 17.
  	/// </summary>
  	public float translate_time;
  	/// <summary>
  	/// One-shot request flag: Update clears it and calls StyleEndEdit, so setting it true several
  	/// times within one frame produces a single call.
  	/// </summary>
  	public bool send;
  	/// <summary>
  	/// False until SetStyle first finishes; while false, OnSlide still updates values but skips
  	/// StyleEndEdit. Nothing shown sets it back to false.
  	/// </summary>
  	public bool ready;

  	// SLIDERS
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
  	public Slider slider11;
  	public Slider slider12;
  	public Slider slider13;
  	public Slider slider14;
  	public Slider slider15;
  	public Slider slider16;
  	public Slider slider17;


  	// TEXT
  	public TMP_InputField val1;
  	public TMP_InputField val2;
  	public TMP_InputField val3;
  	public TMP_InputField val4;
  	public TMP_InputField val5;
  	public TMP_InputField val6;
  	public TMP_InputField val7;
  	public TMP_InputField val8;
  	public TMP_InputField val9;

  	// Update is called once per frame
  	void Update()
  	{
  		if (send == true)
  		{
  			// Cleared before the call, so each request is handled once.
  			send = false;
  			StyleEndEdit();
  		}
  	}

  	// Start is called before the first frame update
  	void Start()
  	{
  	}

  	public void OnResetClick()
  	{
  		Debug.Log("OnResetClick:");
  		// Vector3.one and Vector3.zero convert implicitly to the Vector2 parameters by dropping z,
  		// so scale resets to (1,1) and position to (0,0), with font size 144, white text on black,
  		// no translation and zero duration.
  		SetStyle(Vector3.one, Vector3.zero, 144.0f, Color.white, Color.black ,Vector3.zero ,0 );

  		// Called directly because SetStyle by itself never calls StyleEndEdit.
  		StyleEndEdit();
  	}
  	// Style Params...

  	public void StyleEndEdit()
  	{
  	}

  	public string FormatFloat(float f)
  	{
  		// Invariant culture keeps '.' as the decimal mark, which matters because val1 and val3 put
  		// ',' between their two numbers: scale (1.5, 2) gives "1.5,2", whereas a comma-decimal
  		// culture would give the ambiguous "1,5,2".
  		return f.ToString(System.Globalization.CultureInfo.InvariantCulture);
  	}

  	public void OnDeselect(GameObject who)
  	{
  		Debug.Log("OnDeselect");
  	}


  	/// <summary>
  	/// Dispatches on which input field finished editing. who must carry a TMP_InputField, and a
  	/// field matching none of val1 to val9 changes nothing.
  	/// </summary>
  	public void OnEndEdit(GameObject who)
  	{
  		Debug.Log("OnEndEdit:" + who.GetComponent<TMP_InputField>().text);
  		// Each field maps to its own slider group; val1 and val3 hold the scale and position pairs
  		// that OnSlide writes, so each fills two sliders.
  		if (who.GetComponent<TMP_InputField>() == val1)
  		{
  			Vector2 typed = Common.StringToVector2(val1.text); // read once: each slider rewrites the field
  			// Assigning Slider.value clamps to the slider's min and max and raises its
  			// value-changed event only when the value differs.
  			slider1.value = typed.x;
  			slider2.value = typed.y;
  		}
  		if (who.GetComponent<TMP_InputField>() == val2)
  		{
  			slider2.value = Common.StringToFloat(val2.text);
  		}
  		if (who.GetComponent<TMP_InputField>() == val3)
  		{
  			Vector2 typed = Common.StringToVector2(val3.text); // read once: each slider rewrites the field
  			slider3.value = typed.x;
  			slider4.value = typed.y;
  		}
  		if (who.GetComponent<TMP_InputField>() == val4)
  		{
  			slider4.value = Common.StringToFloat(val4.text);
  		}
  		if (who.GetComponent<TMP_InputField>() == val5)
  		{
  			slider5.value = Common.StringToFloat(val5.text);
  		}
  		if (who.GetComponent<TMP_InputField>() == val6)
  		{
  			// The colour string is parsed once, so all four sliders get the same parsed colour.
  			Color typed = Common.StringToColor(val6.text); // read once: each slider rewrites the field
  			slider6.value = typed.r;
  			slider7.value = typed.g;
  			slider8.value = typed.b;
  			slider9.value = typed.a;
  		}
  		if (who.GetComponent<TMP_InputField>() == val7)
  		{
  			Color typed = Common.StringToColor(val7.text); // read once: each slider rewrites the field
  			slider10.value = typed.r;
  			slider11.value = typed.g;
  			slider12.value = typed.b;
  			slider13.value = typed.a;
  		}
  		if (who.GetComponent<TMP_InputField>() == val8)
  		{
  			// The three parsed components go to sliders 14, 15 and 16 in x, y, z order.
  			Vector3 typed = Common.StringToVector3(val8.text); // read once: each slider rewrites the field
  			slider14.value = typed.x;
  			slider15.value = typed.y;
  			slider16.value = typed.z;
  		}
  		if (who.GetComponent<TMP_InputField>() == val9)
  		{
  			slider17.value = Common.StringToFloat(val9.text);
  		}
  	}
  	public void OnSlide(GameObject who)
  	{
  		Debug.Log("OnSlide who:" + who.name);
  		// Every group is tested, and either slider of a pair rebuilds the whole pair. With slider1
  		// at 1.5, moving slider2 to 3 gives val1 "1.5,3" and scale (1.5, 3).
  		if (who.GetComponent<Slider>() == slider1)
  		{
  			val1.text = FormatFloat(slider1.value) + "," + FormatFloat(slider2.value);
  			Debug.Log("SLIDER1 REPORTING:" + slider1.value.ToString());
  			scale = new Vector2(slider1.value ,slider2.value);
  		}
  		if (who.GetComponent<Slider>() == slider2)
  		{
  			val1.text = FormatFloat(slider1.value) + "," + FormatFloat(slider2.value);
  			Debug.Log("SLIDER2 REPORTING:" + slider2.value.ToString());
  			scale = new Vector2(slider1.value ,slider2.value);
  		}
  		if (who.GetComponent<Slider>() == slider3)
  		{
  			val3.text = FormatFloat(slider3.value) + "," + FormatFloat(slider4.value);
  			Debug.Log("SLIDER3 REPORTING:" + slider3.value.ToString());
  			position = new Vector2(slider3.value  , slider4.value);
  		}
  		if (who.GetComponent<Slider>() == slider4)
  		{
  			val3.text = FormatFloat(slider3.value) + "," + FormatFloat(slider4.value);
  			Debug.Log("SLIDER4 REPORTING:" + slider4.value.ToString());
  			position = new Vector2(slider3.value , slider4.value);
  		}
  		if (who.GetComponent<Slider>() == slider5)
  		{
  			val5.text = FormatFloat(slider5.value);
  			Debug.Log("SLIDER5 REPORTING:" + slider5.value.ToString());
  			font_size = slider5.value;
  		}
  		// Any of the four colour sliders rebuilds the full RGBA colour. The text uses Unity's
  		// Color string form rather than FormatFloat.
  		if ((who.GetComponent<Slider>() == slider6) || (who.GetComponent<Slider>() == slider7) || (who.GetComponent<Slider>() == slider8) || (who.GetComponent<Slider>() == slider9))
  		{
  			val6.text = new Color(slider6.value, slider7.value, slider8.value, slider9.value).ToString();
  			Debug.Log("SLIDER6 REPORTING:" + slider6.value.ToString());
  			font_color = new Color(slider6.value , slider7.value , slider8.value , slider9.value );
  		}
  		if ((who.GetComponent<Slider>() == slider10) || (who.GetComponent<Slider>() == slider11) || (who.GetComponent<Slider>() == slider12) || (who.GetComponent<Slider>() == slider13))
  		{
  			val7.text = new Color(slider10.value, slider11.value, slider12.value, slider13.value).ToString();
  			Debug.Log("SLIDER10 REPORTING:" + slider10.value.ToString());

  			background_color = new Color(slider10.value , slider11.value , slider12.value , slider13.value );
  		}
  		if ((who.GetComponent<Slider>() == slider14) || (who.GetComponent<Slider>() == slider15) || (who.GetComponent<Slider>() == slider16))
  		{
  			// Translation text uses Vector3's default string form, not the comma list FormatFloat
  			// builds for val1 and val3.
  			val8.text = new Vector3(slider14.value, slider15.value, slider16.value).ToString();
  			Debug.Log("SLIDER14 REPORTING:" + slider10.value.ToString());
  			translate = new Vector3(slider14.value , slider15.value , slider16.value );
  		}
  		if (who.GetComponent<Slider>() == slider17)
  		{
  			val9.text = FormatFloat(slider17.value);
  			Debug.Log("SLIDER17 REPORTING:" + slider17.value.ToString());
  			translate_time = slider17.value ;
  		}

  		// Gated on ready so that slider changes before the first SetStyle do not reach
  		// StyleEndEdit.
  		if (ready == true)  StyleEndEdit();

  	}

  	/// <summary>
  	/// Assigns every slider before any text field, so val1, val3 and val5 are built from the
  	/// clamped slider values. val6 to val9 are built from the arguments as passed, so they can
  	/// differ from a slider whose range cut the value.
  	/// </summary>
  	public void SetStyle(Vector2 iScale, Vector2 iPosition, float iFontSize, Color iFontColor, Color iBackgroundColor, Vector3 iTranslate, float iTranslateTime)
  	{
  		Debug.Log("Set f1 to " + iScale.x.ToString());
  		slider1.value = iScale.x;
  		slider2.value = iScale.y;
  		slider3.value = iPosition.x;
  		slider4.value = iPosition.y;
  		slider5.value = iFontSize;
  		slider6.value = iFontColor.r;
  		slider7.value = iFontColor.g;
  		slider8.value = iFontColor.b;
  		slider9.value = iFontColor.a;
  		slider10.value = iBackgroundColor.r;
  		slider11.value = iBackgroundColor.g;
  		slider12.value = iBackgroundColor.b;
  		slider13.value = iBackgroundColor.a;
  		slider14.value = iTranslate.x ;
  		slider15.value = iTranslate.y;
  		slider16.value = iTranslate.z ;
  		slider17.value = iTranslateTime ;


  		val1.text = FormatFloat(slider1.value) + "," + FormatFloat(slider2.value);
  		val3.text = FormatFloat(slider3.value) + "," + FormatFloat(slider4.value);
  		val5.text = FormatFloat(slider5.value);
  		val6.text = iFontColor.ToString();
  		val7.text = iBackgroundColor.ToString();
  		val8.text = iTranslate.ToString();
  		val9.text = FormatFloat(iTranslateTime);

  		// Set last, so any OnSlide runs triggered by the assignments above during the first
  		// SetStyle still see ready as false.
  		ready = true;
  	}
}
