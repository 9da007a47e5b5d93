/*
 * Shows a directory as a panel whose grid holds one icon per subdirectory and per file, built from
 * the url of the uiFile on the parent object. Pointer handlers move the panel, resize it, or with
 * Alt resize it together with the grid's cell size and spacing. OnPointerDown picks the tool from
 * the modifier keys, and OnPointerUp clears all three. Pressing a panel also brings it to the
 * front and outlines only the front panel among its siblings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System.IO;
public class uiFolder : MonoBehaviour
{
    public uiMain main;
    public uiFile _file;
    public string url;
    public RawImage layerImage;
    public Vector2 startAt;
    public bool tool_drag;
    public bool tool_resize;
    public bool grid_resize;
    Vector2 startAtSize;
    Vector2 startAtGridSize;
    Vector2 startAtGridSpace;
    public Texture2D texture404;
    public Texture2D textureFile;
    public Texture2D textureFolder;
    public string fileName;
    public long fileCreationTime;
    public long fileLastAccessTime;
    public long fileLastWriteTime;
    public GridLayoutGroup grid;
    public GameObject uiFileIconPrefab;

    private void Awake()
    {
        if (main == null) main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        // The parent object must carry a uiFile, because Start reads its url.
        _file = transform.parent.gameObject.GetComponent<uiFile>();
        
    }
    void Start()
    {
        // layerImage is fetched here rather than in Awake, so SetTexture and the pointer handlers
        // need Start to have run.
        layerImage = GetComponent<RawImage>();

        zoom = 1;
 
        SetUrl(_file.url);
    }
    public void SetName(string s1)
    {
        gameObject.name = s1;
    }
    /// <summary>
    /// Does nothing unless the path is an existing directory. Subdirectories are added before
    /// files, each icon is named after its entry, and the child url joins with "/"; for example,
    /// "C:/docs" with "a.txt" gives "C:/docs/a.txt". Folders get textureFolder, files get
    /// textureFile, and every icon receives the owning uiFile.
    /// </summary>
    public void SetUrl(string s1)
    {
        url = s1;
        if (Directory.Exists(url))
        {
            UnityEngine.Debug.Log("SetUrlDirectoryExists:" + url);
            DirectoryInfo info = new DirectoryInfo(url);
            fileName = info.FullName;
            fileCreationTime = info.CreationTime.Ticks;
            fileLastAccessTime = info.LastAccessTime.Ticks;
            fileLastWriteTime = info.LastWriteTime.Ticks;
            foreach (DirectoryInfo subdirectory in info.GetDirectories())
            {
                string childUrl = url + "/" + subdirectory.Name;
                GameObject hold = Instantiate(uiFileIconPrefab, grid.transform);
                hold.name = subdirectory.Name;
                hold.GetComponent<uiFileIcon>().SetUrl(childUrl,textureFolder,_file);
            }
            foreach (FileInfo file in info.GetFiles())
            {
                string childUrl = url + "/" + file.Name;
                GameObject hold = Instantiate(uiFileIconPrefab, grid.transform);
                hold.name = file.Name;
                hold.GetComponent<uiFileIcon>().SetUrl(childUrl, textureFile, _file);
            }
        }
    }
    public void SetTexture(Texture2D inTexture)
    {
        layerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(inTexture.width, inTexture.height);
        layerImage.texture = inTexture;
    }
    /// <summary>
    /// Loads the url as a texture through UnityWebRequestTexture after one frame; any unsuccessful
    /// result shows texture404.
    /// </summary>
    IEnumerator GetUrlTexture(string url)
    {
        Texture2D tex = new Texture2D(2, 2);

        Uri uri = new Uri(url);
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return null;
            yield return uwr.SendWebRequest();
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                SetTexture(texture404);
            }
            else
            {
                SetTexture(DownloadHandlerTexture.GetContent(uwr));
            }
        }
    }
    /// <summary>
    /// Moves this panel to the last sibling, then walks all siblings. The last one, now this panel,
    /// gets an opaque black outline offset by (3,-3), and the rest get a transparent one at (1,-1).
    /// Every sibling must carry an Outline component.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        transform.SetAsLastSibling();
        for(int i=0;i<transform.parent.childCount;i++)
        {
            Color outlineColor = new Color(0, 0, 0, 0);
            Vector2 outlineDistance = new Vector2(1,-1);
            if(i==transform.parent.childCount-1)
            {
               outlineColor = new Color(0, 0, 0, 1);
                 outlineDistance = new Vector2(3, -3);
            }
            transform.parent.GetChild(i).GetComponent<Outline>().effectColor = outlineColor;
            transform.parent.GetChild(i).GetComponent<Outline>().effectDistance = outlineDistance;
        }
       
        // Pointer position, panel size and grid metrics at press time are the bases for the first
        // move step.
        startAt = Input.mousePosition;
        startAtSize = layerImage.GetComponent<RectTransform>().sizeDelta;
        startAtGridSize = grid.cellSize;
        startAtGridSpace = grid.spacing;

        // Shift is checked before Alt, so Shift with Alt resizes only the panel.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            tool_resize = true;
        }
        else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            grid_resize = true;
        }
        else
        {
            tool_drag = true;
        }
    }
    public float zoom = 1;
    public void Resize(int width, int height)
    {
        layerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        tool_drag = false;
        tool_resize = false;
        grid_resize = false;
    }
    public void OnPointerMove(PointerEventData eventData)
    {
        // Each step adds the pointer movement since the last step to the position.
        if (tool_drag)
        {
            layerImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(layerImage.GetComponent<RectTransform>().anchoredPosition.x + (Input.mousePosition.x - startAt.x),
                                                                                layerImage.GetComponent<RectTransform>().anchoredPosition.y + (Input.mousePosition.y - startAt.y));
            startAt = Input.mousePosition;
        }
        // Each axis uses its own ratio, so the size simply follows the pointer delta on both axes.
        if (tool_resize)
        {
            float sizeX = layerImage.GetComponent<RectTransform>().sizeDelta.x + ((Input.mousePosition.x - startAt.x));
            float ratioX = sizeX / startAtSize.x;

            float sizeY = layerImage.GetComponent<RectTransform>().sizeDelta.y + ((Input.mousePosition.y - startAt.y));
            float ratioY = sizeY / startAtSize.y;

            sizeX = startAtSize.x * ratioX;
            sizeY = startAtSize.y * ratioY;
            layerImage.GetComponent<RectTransform>().sizeDelta = new Vector3(sizeX, sizeY);
            startAt = Input.mousePosition;
            startAtSize = GetComponent<RectTransform>().sizeDelta;
        }
        // Grid resizing scales width, height, cell size and spacing by the horizontal ratio alone.
        // For example, with a previous size of 400x300, cells of 100x100 and the pointer moving 40
        // to the right, ratioX is 1.1, giving a 440x330 panel and 110x110 cells.
        if (grid_resize)
        {
            float sizeX = layerImage.GetComponent<RectTransform>().sizeDelta.x + ((Input.mousePosition.x - startAt.x));
            float ratioX = sizeX / startAtSize.x;

            float sizeY = layerImage.GetComponent<RectTransform>().sizeDelta.y + ((Input.mousePosition.y - startAt.y));
            float ratioY = sizeY / startAtSize.y;

            sizeX = startAtSize.x * ratioX;
            sizeY = startAtSize.y * ratioX;
            grid.cellSize = startAtGridSize * ratioX;
            grid.spacing = startAtGridSpace * ratioX;
            layerImage.GetComponent<RectTransform>().sizeDelta = new Vector3(sizeX, sizeY);
            startAt = Input.mousePosition;
            // Updating every base makes the next step's ratio relative to this step rather than to
            // the press.
            startAtSize = GetComponent<RectTransform>().sizeDelta;
            startAtGridSize = grid.cellSize;
            startAtGridSpace = grid.spacing;
        }
    }
}
