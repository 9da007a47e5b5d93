using UnityEngine;

/// <summary>
/// The Sheets scene's map panel: fits below the menu and nav bars, as CanvasMapManager does in
/// the Timeline (the Sheets scene has no HUD below it).
/// </summary>
public class SheetsMapManager : MonoBehaviour
{
    public RectTransform menu;
    public RectTransform nav;
    public cmResizeMap mapResizer;
    public GameObject mapImage;
    public float mapScaleFactor = 1.5f;

    void Start()
    {
        Resize();
    }

    public void Resize()
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.offsetMax = new Vector2(rt.offsetMax.x, -(nav.sizeDelta.y + menu.sizeDelta.y));
        rt.offsetMin = new Vector2(rt.offsetMin.x, 0);

        mapResizer.Resize();

        // The map image is a square of the larger of the panel's width and height, scaled.
        int diag = (int)(Screen.height + rt.sizeDelta.y);
        int width = (int)rt.sizeDelta.x;
        if (width > diag)
            diag = width;
        diag = (int)(diag * mapScaleFactor);
        mapImage.GetComponent<RectTransform>().sizeDelta = new Vector2(diag, diag);
    }
}
