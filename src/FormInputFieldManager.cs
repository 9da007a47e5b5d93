/*
 * Passes the text of the TMP_InputField on this object to the editor when editing ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class FormInputFieldManager : MonoBehaviour
{

    public CanvasEditorManager editor;
    public string xmlAddress;
    public bool asXml; 

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void OnEndEdit()
    {
        
        Debug.Log("TWEETOnEndEdit:" + this.gameObject.name + " SET XML:" + xmlAddress + " TO " + this.GetComponent<TMP_InputField>().text + " ASXML:" + asXml);
        // The text is sent as typed, even when it is empty, along with xmlAddress and asXml.
        editor.FormInputFieldEndEdit(xmlAddress, this.GetComponent<TMP_InputField>().text, asXml) ;
    }

}
