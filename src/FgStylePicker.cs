/*
 * Logs a style-picker request. The scale shown comes from the assigned fgStylePicked, not from
 * who.
 */
using UnityEngine;

public class FgStylePicker : MonoBehaviour
{
    public FgStylePicked fgStylePicked;

    public void OpenStylePicker(FgStylePicked who)
    {
        Debug.Log(who.name + " wants a new style x=" + fgStylePicked.scale.ToString() );
        
    }
}
