using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// Keeps a slider and a text field on this object in step and reports the value to the editor.
/// </summary>
public class FormSliderManager : MonoBehaviour
{

    public CanvasEditorManager editor;
    public Slider slider;
    public string xmlAddress;
    public bool asXml;



    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void OnEndSlide()
    {


        Debug.Log("OnEndSlide:" + this.gameObject.name + " SET XML:" + xmlAddress + " TO " + this.GetComponent<TMP_InputField>().text);
        // The slider value replaces the text before it is sent, so the editor gets the slider's
        // number.
        this.GetComponent<TMP_InputField>().text = slider.value.ToString();
        editor.FormInputFieldEndEdit(xmlAddress, this.GetComponent<TMP_InputField>().text, asXml);

    }


    public void OnEndEdit()
    {


        Debug.Log("OnEndEdit:" + this.gameObject.name + " SET XML:" + xmlAddress + " TO " + this.GetComponent<TMP_InputField>().text);
        // Typed text goes through the slider first and is replaced by its value, as in OnEndSlide,
        // so the editor gets a number the slider holds; an empty field is sent as it is.
        if (this.GetComponent<TMP_InputField>().text != "")
        {
            slider.value = Common.StringToFloat(this.GetComponent<TMP_InputField>().text);
            this.GetComponent<TMP_InputField>().text = slider.value.ToString();
        }
        editor.FormInputFieldEndEdit(xmlAddress, this.GetComponent<TMP_InputField>().text, asXml);

    }
}
