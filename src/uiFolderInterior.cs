using UnityEngine;

/// <summary>
/// A carpet folder panel listing the entries of its folder. Its behaviour is written by the carpet
/// issue.
/// </summary>
public class uiFolderInterior : MonoBehaviour
{
    public void SetUrl(string url)
    {
    }

    public void Reload()
    {
    }
}
