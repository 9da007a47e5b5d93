using UnityEngine;

/// <summary>
/// The 3D world behind the desktop (object tagged "WORLD"): plants the windows' flags on the
/// terrain. Its behaviour is written by the world issue.
/// </summary>
public class uiWorld : MonoBehaviour
{
    public GameObject terrain;
    public uiMain main;

    public void PlantFlag(uiFile file)
    {
    }

    public void PlantFlag(uiFile file, Vector3 position, Vector3 eulerAngles)
    {
    }

    public void SetFocus(WorldFlag flag)
    {
    }
}
