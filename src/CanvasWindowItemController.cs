using UnityEngine;

/// <summary>
/// One item of a file-browser window's grid. Its behaviour is written by the window issue.
/// </summary>
public class CanvasWindowItemController : MonoBehaviour
{
    public string path;
    public GameObject window;

    public void SetType(PathType type)
    {
    }

    public void SetWitness()
    {
    }
}
