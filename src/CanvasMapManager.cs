/*
 * Sizes the map panel to fit between the nav and menu bars above and the HUD below, gives it a
 * square map image larger than the panel, and stores the map coordinates of the last release on
 * the map in PlayerPrefs.
 */
using Battlehub.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasMapManager : MonoBehaviour
{
    public FollowTerrain followTer;
    public GameObject onlineMaps;
    public RectTransform menu;
    public RectTransform nav;
    public RectTransform hud;

    public cmResizeMap mapResizer;

    public GameObject mapImage;

    public OnlineMaps map;
    public float mapScaleFactor = 1.5f;

    // Start is called before the first frame update
    void Start()
    {
        if(map == null)
        {
            map = OnlineMaps.instance;
        }

        map.control.OnMapRelease += OnMapClickHere;
    }

    void OnMapClickHere()
    {
        Vector2 mapLocation = map.control.GetCoords();

        Debug.Log("OnMapClickHere=" + mapLocation.x + "," + mapLocation.y);

        PlayerPrefs.SetFloat("CoordsX", mapLocation.x);
        PlayerPrefs.SetFloat("CoordsY", mapLocation.y);
    }

    public void Resize()
    {
		GetComponent<RectTransform>().offsetMax = new Vector2(GetComponent<RectTransform>().offsetMax.x, -(nav.sizeDelta.y + menu.sizeDelta.y));
        GetComponent<RectTransform>().offsetMin = new Vector2(GetComponent<RectTransform>().offsetMin.x, hud.sizeDelta.y);

        mapResizer.Resize();

        // Takes the larger of Screen.height plus the panel's height delta and the panel width,
        // then scales it: height 1080, delta -200 and width 1200 give 880 against 1200, and times
        // 1.5 an 1800 square.
        int diag = (int)(Screen.height + GetComponent<RectTransform>().sizeDelta.y);
        int width = (int)GetComponent<RectTransform>().sizeDelta.x;

        if(width > diag)
            diag = width;

        diag = (int)(diag * mapScaleFactor);

        mapImage.GetComponent<RectTransform>().sizeDelta = new Vector2(diag, diag);
    }
}
