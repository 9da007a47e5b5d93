using UnityEngine;

/// <summary>
/// Opens, focuses and closes the file-browser windows (CanvasWindowController), which are its
/// children: the last child is drawn on top.
/// </summary>
public class CanvasWindowManager : MonoBehaviour
{
    public GameObject windowPrefab;
    public Vector2 windowSize = new Vector2(430, 430);
    // Each new window is placed this far right and down of the previous one.
    public Vector2 cascade = new Vector2(30, -30);

    public void NewWindow(string path)
    {
        GameObject window = Instantiate(windowPrefab, transform);
        window.name = path;
        window.GetComponent<RectTransform>().anchoredPosition = cascade * ((transform.childCount - 1) % 10);
        // Before the window's Start, which puts Path first in its history.
        window.GetComponent<CanvasWindowController>().InitWindow(this, path, windowSize);
        SetFocus(window);
    }

    public void SetFocus(GameObject window)
    {
        window.transform.SetAsLastSibling();
        foreach (Transform child in transform)
        {
            CanvasWindowController c = child.GetComponent<CanvasWindowController>();
            if (c != null) c.SetFocus(child.gameObject == window);
        }
    }

    public void CloseWindow(GameObject window)
    {
        Destroy(window);
    }
}
