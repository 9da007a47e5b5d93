using UnityEngine;

/// <summary>
/// Opens, focuses and closes the file-browser windows (CanvasWindowController). Its behaviour is
/// written by the window issue.
/// </summary>
public class CanvasWindowManager : MonoBehaviour
{
    public void NewWindow(string path)
    {
    }

    public void SetFocus(GameObject window)
    {
    }

    public void CloseWindow(GameObject window)
    {
    }
}
