using UnityEngine;

/// <summary>
/// A drop-down menu: child 0 is its header, the other children its items. main.DesktopMenu is the
/// window list. Its behaviour is written by the menu issue.
/// </summary>
public class uiMenu : MonoBehaviour
{
    public uiMain main;

    void Awake()
    {
        if (main == null) { main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>(); }
    }

    public void SelectMenuItem(GameObject item)
    {
    }

    public void AddMenuItem(string name, string action, string value, GameObject window)
    {
    }

    public void RemoveMenuItem(GameObject window)
    {
    }

    public void SetFocus(GameObject window)
    {
    }
}
