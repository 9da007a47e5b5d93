/*
 * Keeps four sliders and four text boxes in step with a translation vector and a time: sliders 1
 * to 3 feed translate's x, y and z, and slider 4 feeds translate_time. OnEndEdit sets a slider
 * from its box, and OnSlide rewrites the box and the field from the slider. SetStyle loads both at
 * once and sets ready; after that, every slide calls StyleEndEdit, which only logs. Setting send
 * makes Update call it once.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CanvasStyleController : MonoBehaviour
{

    [SerializeField] TMP_InputField m_ContentText;

    public Vector3 translate;
    public float translate_time;

    /// <summary>
    /// One-shot trigger polled each frame; Update clears it before calling StyleEndEdit.
    /// </summary>
    public bool send;
    /// <summary>
    /// Stays false until SetStyle runs, so slides before the first load never call StyleEndEdit.
    /// </summary>
    public bool ready;

    public Slider slider1;
    public Slider slider2;
    public Slider slider3;
    public Slider slider4;

    public TMP_InputField val1;
    public TMP_InputField val2;
    public TMP_InputField val3;
    public TMP_InputField val4;

    void Update()
    {
        if (send)
        {
            send = false;
            StyleEndEdit();
        }
    }

    void Start()
    {
    }

    public void StyleEndEdit()
    {
        Debug.Log("NodeSave Style" + translate.z.ToString());
    }

    /// <summary>
    /// Uses the current culture's default float format, so the decimal separator follows the system
    /// locale.
    /// </summary>
    public string FormatFloat(float f)
    {
        return f.ToString();
    } 

    public void OnDeselect(GameObject who)
    {
        Debug.Log("OnDeselect");
    }

    public void OnEndEdit(GameObject who)
    {
        Debug.Log("OnEndEdit:" + who.GetComponent<TMP_InputField>().text);
        if (who.GetComponent<TMP_InputField>() == val1)
        {
            slider1.value = Common.StringToFloat(val1.text);
        }
        if (who.GetComponent<TMP_InputField>() == val2)
        {
            slider2.value = Common.StringToFloat(val2.text);
        }
        if (who.GetComponent<TMP_InputField>() == val3)
        {
            slider3.value = Common.StringToFloat(val3.text);
        }
        if (who.GetComponent<TMP_InputField>() == val4)
        {
            slider4.value = Common.StringToFloat(val4.text);
        }
    }

    public void OnSlide(GameObject who)
    {
        Debug.Log("OnSlide who:" + who.name);
        if (who.GetComponent<Slider>() == slider1)
        {
            val1.text = FormatFloat(slider1.value);
            Debug.Log("SLIDER1 REPORTING:" + slider1.value.ToString());
            translate = new Vector3(slider1.value, translate.y, translate.z);
        }
        if (who.GetComponent<Slider>() == slider2)
        {
            val2.text = FormatFloat(slider2.value);
            Debug.Log("SLIDER2 REPORTING:" + slider2.value.ToString());
            translate = new Vector3(translate.x, slider2.value, translate.z);
        }
        if (who.GetComponent<Slider>() == slider3)
        {
            val3.text = FormatFloat(slider3.value);
            Debug.Log("SLIDER3 REPORTING:" + slider3.value.ToString());
            translate = new Vector3(translate.x, translate.y, slider3.value);
        }
        if (who.GetComponent<Slider>() == slider4)
        {
            val4.text = FormatFloat(slider4.value);
            Debug.Log("SLIDER4 REPORTING:" + slider4.value.ToString());
            translate_time = slider4.value;
        }
        if (ready) { StyleEndEdit(); }
    }

    /// <summary>
    /// translate and translate_time keep the exact arguments, while each slider clamps to its range
    /// and each box shows the slider value. With a slider maximum of 10, an x of 15 stays 15 in
    /// translate but shows as 10 in val1.
    /// </summary>
    public void SetStyle(Vector3 v3, float f)
    {
        translate = v3;
        translate_time = f;
        slider1.value = v3.x;
        slider2.value = v3.y;
        slider3.value = v3.z;
        slider4.value = f;
        val1.text = FormatFloat(slider1.value);
        val2.text = FormatFloat(slider2.value);
        val3.text = FormatFloat(slider3.value);
        val4.text = FormatFloat(slider4.value);
        ready = true;
        Debug.Log("SetStyle v3:" + v3.ToString() + " f:" + f.ToString());
    }


}
