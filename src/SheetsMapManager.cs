using UnityEngine;

/// <summary>
/// The Sheets scene's map panel. Its behaviour is written by the Sheets issue.
/// </summary>
public class SheetsMapManager : MonoBehaviour
{
    public void Resize()
    {
    }
}
