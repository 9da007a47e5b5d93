using TMPro;
using UnityEngine;

/// <summary>
/// One cell of a sheet row: value is its field, name the XPath of that field in the slide. Its
/// behaviour is written by the Sheets issue.
/// </summary>
public class SheetCell : MonoBehaviour
{
    public TMP_InputField value;
    public string name;

    public void OnEndEdit()
    {
    }
}
