using TMPro;
using UnityEngine;

/// <summary>
/// The Sheets scene's nav bar. Its behaviour is written by the Sheets issue.
/// </summary>
public class SheetsNavManager : MonoBehaviour
{
    public TMP_InputField path;

    public void GoBtn()
    {
    }
}
