/*
 * Holds one editor element's foreground style (scale, position, translate and translate time),
 * keyed by xmlAddress. The single setters change only the local values. SetStyle changes all four
 * and then pushes each one to the editor as text.
 */
using UnityEngine;

public class FgStylePicked : MonoBehaviour
{

    public CanvasEditorManager editor;
    public string xmlAddress;
    public Vector3 scale;
    public Vector3 position;
    public Vector3 translate;
    public float translateTime;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetStyleFgPosition(Vector3 inP)
    {
        position = inP;

    }
    
    public void SetStyleFgScale(Vector3 inV)
    {
        scale = inV;
    }

    public void SetStyleFgTranslate(Vector3 inV)
    {
        translate = inV;
    }

    public void SetStyleFgTranslateTime(float inF)
    {
        translateTime = inF;
    }
    

    public void SetStyle(Vector3 inScale, Vector3 inPosition, Vector3 inTranslate, float inTranslateTime)
    {
        scale = inScale;
        position = inPosition;
        translate = inTranslate;
        translateTime = inTranslateTime;

        // Each attribute is sent in its own call, so the editor sees four separate edits for one
        // style change.
        editor.FormInputAttributeEndEdit(xmlAddress, "scale", scale.ToString() );
        editor.FormInputAttributeEndEdit(xmlAddress, "position", position.ToString());
        editor.FormInputAttributeEndEdit(xmlAddress, "translate", translate.ToString());
        editor.FormInputAttributeEndEdit(xmlAddress, "translate-time", translateTime.ToString());

    }
}
