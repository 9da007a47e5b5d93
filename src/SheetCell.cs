using TMPro;
using UnityEngine;

/// <summary>
/// One cell of a sheet row: value is its field, name the XPath of that field in the slide (such
/// as "when/ticks"); the cell's GameObject is named after its column ("TICKS").
/// </summary>
public class SheetCell : MonoBehaviour
{
    public TMP_InputField value;
    public string name;

    /// <summary>
    /// Wired to the field's end of edit: the row writes the value into its slide.
    /// </summary>
    public void OnEndEdit()
    {
        GetComponentInParent<SheetRow>().EditCell(this);
    }
}
