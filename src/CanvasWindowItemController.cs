using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One item of a file-browser window's grid: a file or folder icon with its name. Clicking it
/// shows its path in its window; dragging it over a CanvasWindowDragTarget highlights the target
/// and releasing it there drops the path on it.
/// </summary>
public class CanvasWindowItemController : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public string path;
    public GameObject window;
    public PathType type;
    public RawImage icon;
    public TMP_Text caption;
    public Texture fileTexture, folderTexture;
    // True once the item has been seen and its thumbnail loaded.
    public bool witnessed;
    GameObject dragger;
    // The texture SetWitness made: this item's own, released with it (a dragged copy does not get it).
    Texture2D picture;

    public void SetType(PathType type)
    {
        this.type = type;
        caption.text = Common.Truncate(Path.GetFileName(path), 99);
        icon.texture = type == PathType.Directory ? folderTexture : fileTexture;
    }

    /// <summary>
    /// Called when the item scrolls into view: a picture file loads itself as its icon, once.
    /// </summary>
    public void SetWitness()
    {
        if (witnessed) return;
        witnessed = true;
        string ext = Path.GetExtension(path).ToLower();
        if (type != PathType.File || System.Array.IndexOf(new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".webp" }, ext) < 0)
            return;
        var texture = new Texture2D(2, 2);
        if (texture.LoadImage(File.ReadAllBytes(path))) icon.texture = texture;
        picture = texture;
    }

    void OnDestroy()
    {
        if (picture != null) Destroy(picture);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        window.GetComponent<CanvasWindowController>().SetLocation(path);
    }

    // The dragger is a faded copy that follows the pointer; the target watches it until it is gone.
    public void OnBeginDrag(PointerEventData eventData)
    {
        dragger = Instantiate(gameObject, window.transform.parent);
        dragger.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.5f);
        dragger.transform.position = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        dragger.transform.position = eventData.position;
        CanvasWindowDragTarget target = Target(eventData);
        if (target != null) target.HoverClip(dragger);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        CanvasWindowDragTarget target = Target(eventData);
        if (target != null) target.DropPath(path);
        Destroy(dragger);
    }

    static CanvasWindowDragTarget Target(PointerEventData eventData)
    {
        GameObject under = eventData.pointerCurrentRaycast.gameObject;
        return under != null ? under.GetComponentInParent<CanvasWindowDragTarget>() : null;
    }
}
