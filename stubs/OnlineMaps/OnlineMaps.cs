// Stand-in for the OnlineMaps asset: the map (position, zoom), its control's pointer events, markers and map maths.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnlineMaps : MonoBehaviour
{
    public const int MAXZOOM = 20;
    public static OnlineMaps instance { get { return _instance; } }
    private static OnlineMaps _instance;

    [SerializeField] private Vector2 _position;
    [SerializeField] private int _zoom = 3;
    private OnlineMapsControlBase _control;

    // (longitude, latitude); longitude wraps to -180..180, latitude stays inside the Mercator range.
    public Vector2 position
    {
        get { return _position; }
        set
        {
            float lng = value.x, lat = Mathf.Clamp(value.y, -OnlineMapsUtils.MaxLatitude, OnlineMapsUtils.MaxLatitude);
            if (lng < -180f || lng > 180f) lng = Mathf.Repeat(lng + 180f, 360f) - 180f;
            _position = new Vector2(lng, lat);
        }
    }

    public int zoom { get { return _zoom; } set { _zoom = Mathf.Clamp(value, 1, MAXZOOM); } }

    public OnlineMapsControlBase control
    {
        get
        {
            if (!_control) _control = GetComponent<OnlineMapsControlBase>();
            if (!_control) _control = gameObject.AddComponent<OnlineMapsControlBase>();
            return _control;
        }
    }

    public void SetPosition(double lng, double lat, bool redraw = true)
    {
        position = new Vector2((float)lng, (float)lat);
    }

    void Awake() { _instance = this; }
    void OnEnable() { _instance = this; }
}

// The map's input control: the player's pointer events on its object become the map events;
// GetCoords maps the mouse (offset from the centre of the control's rect = map centre) to longitude/latitude.
public class OnlineMapsControlBase : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public Action OnMapPress;
    public Action OnMapRelease;
    public Action OnMapClick;

    public OnlineMaps map { get { OnlineMaps m = GetComponent<OnlineMaps>(); return m ? m : OnlineMaps.instance; } }

    public Vector2 GetCoords()
    {
        OnlineMaps m = map;
        if (!m) return Vector2.zero;
        Vector2 c = OnlineMapsUtils.LngLatToPixel(m.position, m.zoom);
        Vector2 mouse = Input.mousePosition;
        // The map is drawn in the control's rect (every scene's map is a UI image), its centre there.
        RectTransform rt = (RectTransform)transform;
        Vector2 offset = (Vector2)rt.InverseTransformPoint(mouse) - rt.rect.center;
        c.x += offset.x;
        c.y -= offset.y;
        return OnlineMapsUtils.PixelToLngLat(c, m.zoom);
    }

    public void OnPointerDown(PointerEventData eventData) { if (OnMapPress != null) OnMapPress(); }
    public void OnPointerUp(PointerEventData eventData) { if (OnMapRelease != null) OnMapRelease(); }
    public void OnPointerClick(PointerEventData eventData) { if (OnMapClick != null) OnMapClick(); }
}

public class OnlineMapsMarker
{
    public Vector2 position;
    public string label = "";
    public bool enabled = true;
}

public class OnlineMapsMarkerManager : MonoBehaviour
{
    public static OnlineMapsMarkerManager instance;
    public List<OnlineMapsMarker> items = new List<OnlineMapsMarker>();

    void Awake() { instance = this; }
    void OnEnable() { instance = this; }

    public static OnlineMapsMarker CreateItem(Vector2 position, string label = "")
    {
        if (!instance && OnlineMaps.instance) OnlineMaps.instance.gameObject.AddComponent<OnlineMapsMarkerManager>();
        OnlineMapsMarker marker = new OnlineMapsMarker { position = position, label = label };
        if (instance) instance.items.Add(marker);
        return marker;
    }
}

public static class OnlineMapsUtils
{
    public const float MaxLatitude = 85.05113f;
    internal const int MapPixels = 1024; // the map texture's width and height

    // Web Mercator world pixels at a zoom (256 a tile), y growing southwards.
    internal static Vector2 LngLatToPixel(Vector2 p, int zoom)
    {
        double size = 256.0 * Math.Pow(2, zoom);
        double lat = Math.Clamp(p.y, -MaxLatitude, MaxLatitude) * Math.PI / 180.0;
        double x = (p.x + 180.0) / 360.0;
        double y = (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2;
        return new Vector2((float)(x * size), (float)(y * size));
    }

    internal static Vector2 PixelToLngLat(Vector2 px, int zoom)
    {
        double size = 256.0 * Math.Pow(2, zoom);
        double lng = px.x / size * 360.0 - 180.0;
        double n = Math.PI * (1 - 2 * px.y / size);
        double lat = Math.Atan(Math.Sinh(n)) * 180.0 / Math.PI;
        return new Vector2((float)lng, (float)lat);
    }

    // Centre of the positions' bounding box and the largest zoom at which the box fits the map
    // (less the inset, a fraction of its width and height).
    public static void GetCenterPointAndZoom(Vector2[] positions, out Vector2 center, out int zoom, Vector2 inset = default(Vector2))
    {
        center = Vector2.zero;
        zoom = OnlineMaps.MAXZOOM;
        if (positions == null || positions.Length == 0) { zoom = 1; return; }
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Vector2 p in positions)
        {
            minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
            minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
        }
        Vector2 sw = LngLatToPixel(new Vector2(minX, minY), 0), ne = LngLatToPixel(new Vector2(maxX, maxY), 0);
        center = PixelToLngLat(new Vector2((sw.x + ne.x) / 2, (sw.y + ne.y) / 2), 0);
        float w = ne.x - sw.x, h = sw.y - ne.y;
        float fitW = MapPixels * (1 - inset.x), fitH = MapPixels * (1 - inset.y);
        while (zoom > 1 && (w * (1 << zoom) > fitW || h * (1 << zoom) > fitH)) zoom--;
    }
}
