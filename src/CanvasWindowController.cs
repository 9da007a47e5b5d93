using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using System.IO;
using System.Linq;

public class CanvasWindowController : MonoBehaviour
{
    public bool DarkMode = true;

    public TMP_Text ConsoleText;
    public PathType Type;
    public string Path;
    public FileInfo FileInfo;
    public DirectoryInfo DirectoryInfo;
    public CanvasWindowManager windowManager;

    public GameObject content;
    public GameObject focus;

    public GameObject controls;
    public GameObject resizer;

    public GameObject DetailsTray;
    public GameObject DetailsIconFile;
    public GameObject DetailsIconFolder;
    public GameObject DetailsIconImg;
    public GameObject DetailsIcon404;

    public GameObject ScrollView;
    public GameObject ScrollViewRow;
    public GameObject ScrollViewCol;
    public GameObject ScrollViewItem;

    //Navigation
    public List<string> history;
    public int history_page = 0; //value gets added to the current page index eg: -1
                                 //so we can know where to navigate if history is not at the end of the history array

    //This is for the controller to operate in its windowManager
    public List<string> items = null;
    public List<PathType> types = null;
    public Vector2 iconSize;
    public int iconPadding;
    public int scroll_width = 18;
    private int last_total_cols;
    public Vector2 WindowSize;

    [SerializeField] TMP_Text Name;
    [SerializeField] UnityEngine.UI.RawImage Thumbnail;
    [SerializeField] Vector2 Dimensions;

    public TMP_Text DetailsFullName;   //fileInfo.FullName 
    public TMP_Text DetailsSize;   //fileInfo.Size(filesize(pretty))
    public TMP_Text DetailsDimensions; //Texture2D of the image sizeof(Texture2d>.dimensions(str))
    public TMP_Text DetailsCreationTime;   //fileInfo.CreationTime
    public TMP_Text DetailsExtension;  //fileInfo.Extension
    public TMP_Text DetailsIsReadOnly; //fileInfo.IsReadOnly
    public TMP_Text DetailsLastAccessTime;     //fileInfo.LastAccessTime
    public TMP_Text DetailsLastWriteTime;  //fileInfo.LastWriteTime

    public void Start()
    {
        history = new List<string>();
        history.Add(Path);
        // Starts at -1 so that history.Count + history_page points at the last entry, the current
        // path.
        history_page = -1;
    }

    public void Log(string text)
    {
        ScrollView.SetActive(true);
        ConsoleText.text += text;
    }

    public void GoBack(int amt)
    {
        // history_page is a negative offset from the end of history, so with three entries and amt
        // -1 from the start value -1 the index is 3 + (-2) = 1; it is kept from -Count to -1, so
        // backing past the first entry stays on it.
        history_page = Mathf.Clamp(history_page + amt, -history.Count, -1);

        //Handles navigating history out of range
        int i = history.Count + history_page;

        // SetLocation appends the target to history, so the last entry is removed afterwards to
        // keep the list from growing by one on every back step.
        SetLocation(history[i]);
        //so its not a loop
        //history is removed of the last item
        //in SetLocation it gets added again for the new window
        history.RemoveAt(history.Count - 1);
    }

    /*********************************************** 
     * Set path the window should display as prompt
     */
    public void SetLocation(string addr)
    {
        //Flush all this:
        Type = PathType.Unknown;
        FileInfo = null;
        DirectoryInfo = null;
        Dimensions = Vector2.zero;

        // Zeroing this forces ShowList to rebuild the grid, since it skips rebuilding when the
        // column count is unchanged.
        last_total_cols = 0;
        //Then add the new location to visited history
        history.Add(addr);
        InitWindow(windowManager, addr, WindowSize);

        gameObject.name = addr;
    }

    /*********************************************** 
     * Path can be a file or a directory
     * setup files/directory
     * dimensions for the window container in the windowManager
     */
    public void InitWindow(
        CanvasWindowManager mngr,
        string path,
        Vector2 sz)
    {
        windowManager = mngr;
        Name.text = path;
        this.Path = path;
        Name.color = Color.yellow;

        if (DarkMode == true)
        {
            content.GetComponent<UnityEngine.UI.Image>().color = Color.black;
        }
        else
        {
            content.GetComponent<UnityEngine.UI.Image>().color = Color.white;
        }

        if (File.Exists(path))
        {
            Type = PathType.File;
            InitFile(path);
            PreviewFile();
            SetWindowSize(sz);

            return;
        }
        if (Directory.Exists(path))
        {
            Type = PathType.Directory;
            InitDirectory(path);
            PreviewDirectory();
            SetWindowSize(sz);
            return;
        }

        Type = PathType.Unknown;
        InitUnknown(path);
        SetWindowSize(sz);
        return;
    }

    public void SetWindowSize(Vector2 sz)
    {
        WindowSize = sz;

        GetComponent<RectTransform>().sizeDelta = sz;

        controls.GetComponent<RectTransform>().sizeDelta =
            new Vector2((sz.x - scroll_width),
                    controls.GetComponent<RectTransform>().sizeDelta.y);
        resizer.GetComponent<RectTransform>().sizeDelta =
            new Vector2(sz.x, resizer.GetComponent<RectTransform>().sizeDelta.y);

        ResizeThumbnail();

        // The list is built a frame later so the new sizeDelta has gone through layout and the
        // viewport width used for the column count is current.
        StartCoroutine(InitiateShowList());

    }

    IEnumerator InitiateShowList()
    {
        // Waits one frame for layout to apply the size set in SetWindowSize.
        yield return null;

        ShowList(items, ScrollView.GetComponent<UnityEngine.UI.ScrollRect>());
    }

    //Common functionality extracted from [[classname]]Item files
    public void InitFile(string path)
    {
        Name.color = Color.green;

        FileInfo = new FileInfo(path);
        Name.text = Common.Truncate(path, 99);

        // This overwrites the truncated path set just above, so the title shows only the file
        // name.
        Name.text = FileInfo.Name + "";
        DetailsFullName.text = FileInfo.FullName + "";
        DetailsSize.text = Common.BytesToSize(FileInfo.Length);
        DetailsCreationTime.text = FileInfo.CreationTime + "";
        DetailsExtension.text = FileInfo.Extension + "";
        DetailsIsReadOnly.text = FileInfo.IsReadOnly + "";
        DetailsLastAccessTime.text = FileInfo.LastAccessTime + "";
        DetailsLastWriteTime.text = FileInfo.LastWriteTime + "";
        // A folder or a missing path before it in this window may have hidden the tray or rows.
        DetailsTray.SetActive(true);
        foreach (TMP_Text row in new[] { DetailsFullName, DetailsSize, DetailsDimensions, DetailsCreationTime, DetailsExtension, DetailsIsReadOnly, DetailsLastAccessTime, DetailsLastWriteTime })
            row.transform.parent.gameObject.SetActive(true);

        DetailsIconFile.SetActive(true);
        DetailsIconFolder.SetActive(false);
        DetailsIcon404.SetActive(false);
        DetailsIconImg.SetActive(false);
        ScrollView.SetActive(false);
    }
    public void InitDirectory(string path)
    {
        Name.color = Color.blue;

        DirectoryInfo = new DirectoryInfo(path);
        Name.text = Common.Truncate(path, 99);
        Name.text = DirectoryInfo.Name;
        DetailsFullName.text = DirectoryInfo.FullName;
        DetailsDimensions.text = "";
        DetailsIsReadOnly.text = "";
        DetailsExtension.text = "";
        // Rows for values a directory does not have are hidden rather than left blank.
        DetailsDimensions.transform.parent.gameObject.SetActive(false);
        DetailsIsReadOnly.transform.parent.gameObject.SetActive(false);
        DetailsExtension.transform.parent.gameObject.SetActive(false);

        DetailsCreationTime.text = DirectoryInfo.CreationTime.ToString();
        DetailsLastAccessTime.text = DirectoryInfo.LastAccessTime.ToString();
        DetailsLastWriteTime.text = DirectoryInfo.LastWriteTime.ToString();

        DetailsIconFile.SetActive(false);
        DetailsIconFolder.SetActive(true);
        DetailsIcon404.SetActive(false);
        DetailsIconImg.SetActive(false);
        ScrollView.SetActive(true); //PreviewDirectory shows items.Count items
    }
    public void InitUnknown(string path)
    {
        // A folder before it in this window may have hidden the tray.
        DetailsTray.SetActive(true);
        DetailsIconFile.SetActive(false);
        DetailsIconFolder.SetActive(false);
        DetailsIcon404.SetActive(true);
        DetailsIconImg.SetActive(false);
        ScrollView.SetActive(false);

        DetailsFullName.color = Color.red;

        DetailsFullName.text = Common.Truncate(path, 99);
        DetailsFullName.transform.parent.gameObject.SetActive(true);
        DetailsDimensions.transform.parent.gameObject.SetActive(false);
        DetailsIsReadOnly.transform.parent.gameObject.SetActive(false);
        DetailsSize.transform.parent.gameObject.SetActive(false);

        DetailsDimensions.transform.parent.gameObject.SetActive(false);
        DetailsIsReadOnly.transform.parent.gameObject.SetActive(false);
        DetailsExtension.transform.parent.gameObject.SetActive(false);

        DetailsCreationTime.transform.parent.gameObject.SetActive(false);
        DetailsLastAccessTime.transform.parent.gameObject.SetActive(false);
        DetailsLastWriteTime.transform.parent.gameObject.SetActive(false);
    }

    public void ResizeThumbnail()
    {
        //This is a known bug that gets triggered when resizing a window that has no thumbnail
        if (Thumbnail == null)
            return;

        var rimg = Thumbnail.GetComponent<UnityEngine.UI.RawImage>();
        RectTransform panel = rimg.transform.parent.GetComponent<RectTransform>();
        RectTransform image = rimg.GetComponent<RectTransform>();

        if (rimg.texture != null)
        {
            float width = 0;
            float height = 0;
            // Fits the image to the panel keeping aspect ratio: a 800x400 texture in a 300x430
            // panel first gets 860x430, which is too wide, so it becomes 300x150.
            float ratio = (float)rimg.texture.width / rimg.texture.height;
            Rect rect = new Rect(0, 0, panel.rect.width, panel.rect.height);
            height = rect.height; // The width of the scrollrect container (defaults to 430 on creation), remember this can become bigger
            width = height * ratio;
            if (width > rect.width) // Changing this will create a horizontal scroll bar that will have an effect on the scrollrect container
            {
                width = rect.width;
                height = (width / ratio);
            }
            image.sizeDelta = new Vector2(width, height);
        }
        // When there is no texture this copies the image's existing size back unchanged.
        Thumbnail.GetComponent<RectTransform>().sizeDelta = image.sizeDelta;

    }

    //Preview a file to thumbnail
    public void PreviewFile()
    {
        // Non-image files load this generic icon as their thumbnail; only the listed extensions
        // load the file itself.
        string path = Application.streamingAssetsPath + "/icons/f.png";

        if (FileInfo.Extension.ToLower() == ".webp" ||
            FileInfo.Extension.ToLower() == ".bmp" ||
            FileInfo.Extension.ToLower() == ".jpg" ||
            FileInfo.Extension.ToLower() == ".jpeg" ||
            FileInfo.Extension.ToLower() == ".png" ||
            FileInfo.Extension.ToLower() == ".gif"
        )
        {
            path = FileInfo.FullName;
            DetailsIconFile.SetActive(false);
            DetailsIconImg.SetActive(true);
        }

        // The 2x2 size is replaced by LoadImage with the real image size on success.
        var texture = new Texture2D(2, 2);
        if (!UnityEngine.ImageConversion.LoadImage(texture, File.ReadAllBytes(path)))
        {
            // LoadImage reads only PNG and JPG: a webp, bmp or gif shows the generic icon as other
            // files do, with no dimensions.
            DetailsIconFile.SetActive(true);
            DetailsIconImg.SetActive(false);
            DetailsDimensions.transform.parent.gameObject.SetActive(false);
            UnityEngine.ImageConversion.LoadImage(texture, File.ReadAllBytes(Application.streamingAssetsPath + "/icons/f.png"));
        }
        // The last preview's texture was made here for this window alone, so it is released.
        if (Thumbnail.texture != null)
            Destroy(Thumbnail.texture);
        Thumbnail.GetComponent<UnityEngine.UI.RawImage>().texture = texture;
        Thumbnail.GetComponent<UnityEngine.UI.RawImage>().color = Color.white;
        Dimensions = new Vector2(texture.width, texture.height);
        DetailsDimensions.text = Dimensions.ToString();
        
        Thumbnail.gameObject.SetActive(true);
        ResizeThumbnail();
    }

    //Preview a directory to window grid UI
    public void PreviewDirectory()
    {
        ScrollView.SetActive(true);
        items = new List<string>();
        types = new List<PathType>();
        // Re-created from FullName so the listing reads the directory as it is now.
        DirectoryInfo di = new DirectoryInfo(DirectoryInfo.FullName);

        // Directories are added before files, so items and types stay index-aligned with folders
        // first.
        FileInfo[] files = di.GetFiles("*.*");

        foreach (var directory in di.GetDirectories())
        {
            items.Add(directory.FullName);
            types.Add(PathType.Directory);
        }

        foreach (var file in files)
        {
            items.Add(file.FullName);
            types.Add(PathType.File);
        }

        DetailsSize.text = "" + items.Count.ToString() + " items";
        DetailsSize.transform.parent.gameObject.SetActive(true);

        //Offload Details to the spawned items
        DetailsTray.SetActive(false);

    }

    public void FullscreenThumbnailClick()
    {
        if (Type != PathType.File)
            return;

        ScrollView.SetActive(true);
        Thumbnail.gameObject.SetActive(false);
        SetLocation(this.FileInfo.DirectoryName);
    }

    public void ShowList(List<string> list, UnityEngine.UI.ScrollRect scrollRect)
    {
        if (list == null)
            return;

        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport;

        ScrollView.transform.SetAsLastSibling();

        // Columns that fit the viewport, e.g. 430 / 100 = 4; rows round up, so 10 items need 3
        // rows.
        int total_cols = (int)(viewport.rect.width / iconSize.x);
        if (total_cols < 1)
            return;
        int total_rows = list.Count / total_cols;

        if (((float)list.Count / total_cols) > total_rows)
            ++total_rows;

        // Rebuilding is skipped when the column count has not changed, so plain resizes that keep
        // the same columns cost nothing.
        if (last_total_cols == total_cols)
            return;
        last_total_cols = total_cols;

        int doing = 0;
        foreach (Transform child in content.gameObject.transform)
            GameObject.Destroy(child.gameObject);

        // Old children are cleared before this check so an empty directory shows an empty grid.
        if (list.Count == 0)
            return;

        //Content is a grid as many rows with many columns of cells
        content.sizeDelta = new Vector2(
            (iconSize.x * total_cols) + (iconPadding * total_cols),
            (iconSize.y * total_rows) + (iconPadding * total_rows));
        content.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().spacing = iconPadding;

        //Loop repeater/fill grid
        for (int row = 1; row <= total_rows + 1; row++)
        {
            //Instantiate a new row
            GameObject scrollViewRow = Instantiate(ScrollViewCol, content.gameObject.transform);
            scrollViewRow.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>().spacing = iconPadding;
            scrollViewRow.name = "r_" + (row).ToString();
            scrollViewRow.GetComponent<RectTransform>().sizeDelta =
                new Vector2((iconSize.x * total_cols), iconSize.y);

            for (int col = 1; col <= total_cols; col++)
            {
                //Instantiate a new column of the current row
                GameObject scrollViewCol = Instantiate(ScrollViewItem, scrollViewRow.transform);
                scrollViewCol.GetComponent<RectTransform>().sizeDelta = iconSize;

                //Keep track of currently processed file in list
                scrollViewCol.GetComponent<CanvasWindowItemController>().path = items[doing];
                scrollViewCol.GetComponent<CanvasWindowItemController>().window = this.gameObject;

                //Determine the type of file and init accordingly based on type
                scrollViewCol.GetComponent<CanvasWindowItemController>().SetType(types[doing]);
                doing++;
                scrollViewCol.name = doing.ToString();
                // Ends the loops once every item is placed, so the trailing partial row and the
                // extra loop row stay empty.
                if (doing >= list.Count)
                {
                    StartCoroutine(DetermineVisible(list, scrollRect));
                    return; //break out of repeater
                }
            }
        }

    }


    IEnumerator DetermineVisible(List<string> list, UnityEngine.UI.ScrollRect scrollRect)
    {
        //https://support.unity.com/hc/en-us/articles/115000840386-How-do-I-find-if-a-gameobject-is-visible-in-the-scrollrect-s-viewport-

        for (int i = 0; i < 2; ++i) //Wait 2 frames
            yield return null;

        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport;

        //Row horizontal width: total_cols * scaling_width
        int total_cols = (int)(viewport.rect.width / iconSize.x);
        if (total_cols < 1)
            yield break;

        //Total rows in scroll panel: list.Count / total_cols
        int total_rows = list.Count / total_cols;

        //If the remainder of the above series should have a row then add that row here
        if (((float)list.Count / total_cols) > total_rows)
            ++total_rows;

        //Calculate verticalNormalizedPosition
        float vmax = (1 - scrollRect.verticalNormalizedPosition) * (content.rect.height - viewport.rect.height);
        float viewportY = -vmax;

        int validated = 0;

        for (int i = 0; i < list.Count; ++i)
        {
            int x = 0, y = 0, k = 0;
            foreach (Transform yy in content.transform)
            {
                foreach (Transform xx in yy)
                {
                    if (x == i)
                    {
                        Rect thisrect = new Rect(0, y * iconSize.y + ((total_rows - 1) * iconPadding), (total_cols * iconSize.x) + ((total_cols - 1) * iconPadding), iconSize.y);

                        Rect v2rect = new Rect(
                            viewport.rect.x,
                            viewport.rect.y + viewport.rect.height - viewportY,
                            viewport.rect.width, viewport.rect.height);

                        if (thisrect.Overlaps(v2rect))
                        {
                            //Show.. 
                            ++validated;
                            xx.GetComponent<CanvasWindowItemController>().SetWitness();
                        }
                        k++;
                    }
                    x++;
                }
                y++;
            }
        }
    }


    /// <summary>
    /// Each scroll change starts a new visibility pass.
    /// </summary>
    public void ScrollValueChanged(Vector2 change)
    {
        StartCoroutine(DetermineVisible(items, ScrollView.GetComponent<UnityEngine.UI.ScrollRect>()));
    }



    //SHOWS FULLSCREEN OF THE PREVIOUS ITEM
    public void PrevInList()
    {
        // Only valid while showing a file that is in items; wraps to the last item before the
        // first.
        int i = items.IndexOf(this.FileInfo.FullName);
        i--;
        if (i < 0)
        {
            i = items.Count - 1;
        }
        SetLocation(items[i]);
    }

    //SHOWS FULLSCREEN OF THE NEXT ITEM
    public void NextInList()
    {
        // Wraps from the last item back to the first.
        int i = items.IndexOf(this.FileInfo.FullName);
        i++;
        if (i > items.Count - 1)
        {
            i = 0;
        }
        SetLocation(items[i]);
    }

    //When the callee gets focus toggle its focus overlay
    public void SetFocus(bool focused)
    {
        // The overlay dims unfocused windows, so it is hidden when this window has focus.
        if (focused == true)
        {
            focus.SetActive(false);
        }
        else
        {
            focus.SetActive(true);
        }
    }

    //Called on controlbar close button click
    public void CloseWindow()
    {
        windowManager.CloseWindow(gameObject);
    }

    //Show details on title mouse down preview
    public void ShowDetails()
    {
        // Sibling order sets draw order in Unity UI: last is drawn on top, first is hidden behind
        // the rest.
        DetailsTray.transform.SetAsLastSibling();
    }
    public void HideDetails()
    {
        DetailsTray.transform.SetAsFirstSibling();
    }
}
