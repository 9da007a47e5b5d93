/*
 * Opens files and folders through the go bar, the address field, list items and double clicks,
 * then checks the windows created under Canvas/Windows. The checks cover their details,
 * thumbnails, item lists, history buttons and focus, and the drop target's colour fade. Dir builds
 * a folder holding one subfolder, one text file and an 8×4 PNG, then starts the scene, so every
 * test that calls it runs on a fresh scene. Windows are found by W plus the opened path. Top is
 * the last child of the container, which these tests treat as the focused window.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavTests : SceneTest
{
    const string W = "Canvas/Windows/";
    Transform Windows => Find("Canvas/Windows").transform;
    CanvasWindowController Top => Windows.GetChild(Windows.childCount - 1).GetComponent<CanvasWindowController>();
    string Text(string path) => Find(path).GetComponent<TMP_Text>().text;

    // A folder "dir" with sub/, a.txt and pic.png (8x4); the scene started.
    string Dir()
    {
        string dir = Path.Combine(Data, "dir");
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File("dir/a.txt", "hello");
        System.IO.File.WriteAllBytes(Path.Combine(dir, "pic.png"), new Texture2D(8, 4).EncodeToPNG());
        Start("Desktop");
        return dir;
    }
    /// <summary>
    /// Three frames give the typed path time to open its window.
    /// </summary>
    void Open(string path) => Run("type Canvas/Location/Addr " + path, "frames 3");

    [Fact]
    public void GoBarKeepsThePathOpensAWindowAndSpawnsASlideBehindTheDolly()
    {
        string dir = Dir();
        // Return in the go bar saves the path under "path" in PlayerPrefs, opens a window named
        // after it and spawns one slide.
        Run("click Canvas/GoBar/Path", "set Canvas/GoBar/Path TMP_InputField.text " + dir, "key Return");
        Assert.Equal(dir, PlayerPrefs.GetString("path"));
        Assert.Equal(dir, Top.name);
        Assert.Contains("LoadUrl:" + dir, Log);
        Transform slides = Find("Slides").transform;
        Assert.Equal(1, slides.childCount);
        // The slide stands 5 units behind the dolly along the dolly's own back axis.
        Assert.Equal(Object.FindObjectOfType<DollyController>().transform.TransformPoint(0, 0, -5), slides.GetChild(0).position);
        // The Go button opens a second path, adding a second window and a second slide.
        Run("type Canvas/GoBar/Path " + dir + "/a.txt", "press Canvas/GoBar/Go");
        Assert.Equal(2, Windows.childCount);
        Assert.Equal(2, slides.childCount);
        // After a restart, the go bar shows the last path entered.
        Start("Desktop");
        Assert.Equal(dir + "/a.txt", Find("Canvas/GoBar/Path").GetComponent<TMP_InputField>().text);
    }

    [Fact]
    public void AddressFieldOpensAWindow()
    {
        string dir = Dir();
        Open(dir);
        Assert.Equal(dir, Top.Path);
        Assert.Equal(PathType.Directory, Top.Type);
    }

    [Fact]
    public void WindowsShowFileDetailsThumbnailsFolderItemsAndMissingPaths()
    {
        string dir = Dir(), pic = dir + "/pic.png", w = W + pic + "/";
        Open(pic);
        // The name control shows only the file name, while the details tray shows the full path,
        // the extension with its dot, the read-only flag and a size in bytes.
        Assert.Equal("pic.png", Text(w + "Controls/Name"));
        Assert.Equal(pic, Text(w + "Content/DetailsTray/FullName/Text"));
        Assert.Equal(".png", Text(w + "Content/DetailsTray/Extension/Text"));
        Assert.Equal("False", Text(w + "Content/DetailsTray/ReadOnly/Text"));
        Assert.EndsWith(" B", Text(w + "Resizer/Size/Text"));
        // An image's thumbnail is its own 8-wide texture; a text file gets the 64-wide file icon
        // instead.
        Assert.Equal(8, Find(w + "Content/Thumb/Thumbnail").GetComponent<RawImage>().texture.width);
        Open(dir + "/a.txt");
        Assert.Equal(64, Find(W + dir + "/a.txt/Content/Thumb/Thumbnail").GetComponent<RawImage>().texture.width);
        Open(dir);
        // The count covers sub, a.txt and pic.png, and the folder is listed first, in cell 1 of
        // row r_1.
        Assert.Equal("3 items", Text(W + dir + "/Resizer/Size/Text"));
        Assert.Equal("sub", Text(W + dir + "/Content/ScrollView/Viewport/List/r_1/1/Caption"));
        Assert.Equal(8, Find(W + dir + "/Content/ScrollView/Viewport/List/r_1").GetComponentsInChildren<CanvasWindowItemController>().Single(i => i.caption.text == "pic.png").icon.texture.width);
        Open(dir + "/none");
        // A path that does not exist shows its full name in red and the 404 icon.
        Assert.Equal(Color.red, Find(W + dir + "/none/Content/DetailsTray/FullName/Text").GetComponent<TMP_Text>().color);
        Assert.True(Find(W + dir + "/none/Content/DetailsTray/Icon404").activeSelf);
        // Only a webp header is written, so there is no image data to read.
        File("dir/x.webp", "RIFF\0\0\0\0WEBPVP8 ");
        Open(dir + "/x.webp"); // LoadImage reads no webp: the file icon, no dimensions
        Assert.Equal(64, Find(W + dir + "/x.webp/Content/Thumb/Thumbnail").GetComponent<RawImage>().texture.width);
        Assert.False(Find(W + dir + "/x.webp/Content/DetailsTray/Dimensions").activeSelf);
        Directory.Delete(dir + "/sub");
        Run("click " + W + dir + "/Content/ScrollView/Viewport/List/r_1/1"); // gone since the folder was shown
        Assert.True(Find(W + dir + "/sub/Content/DetailsTray/Icon404").activeInHierarchy);
    }

    [Fact]
    public void ScrollingLoadsTheThumbnailsScrolledIntoView()
    {
        string dir = Dir();
        // Twenty-one more PNGs (p00 to p20) push the list past the visible area.
        for (int i = 0; i < 21; i++) System.IO.File.WriteAllBytes(Path.Combine(dir, $"p{i:00}.png"), new Texture2D(8, 4).EncodeToPNG());
        Open(dir);
        var last = Find(W + dir + "/Content/ScrollView/Viewport/List").GetComponentsInChildren<CanvasWindowItemController>().Last();
        Assert.Equal(64, last.icon.texture.width); // below the view: the plain file icon
        // Scrolling to the bottom (0) and running three frames loads the last item's real 8-wide
        // thumbnail.
        Run($"set {W}{dir}/Content/ScrollView ScrollRect.verticalNormalizedPosition 0", "frames 3");
        Assert.Equal(8, last.icon.texture.width);
    }

    [Fact]
    public void ItemsHistoryPrevNextThumbnailAndDetails()
    {
        string dir = Dir();
        Open(dir);
        // Cell 3 of the first row is the third item, so items[2] becomes the top window.
        Run("click " + W + dir + "/Content/ScrollView/Viewport/List/r_1/3", "frames 2");
        var items = Top.items; // sub first, then the two files
        Assert.Equal(items[2], Top.name);
        Assert.True(Find(W + items[2] + "/Content/DetailsTray/Extension").activeInHierarchy); // the folder had hidden it
        // Prev steps to items[1]. Next twice goes to items[2], then wraps to items[0]. Back twice
        // returns to items[2] and then items[1].
        Run("press " + W + items[2] + "/Controls/Prev");
        Assert.Equal(items[1], Top.name);
        Run("press " + W + items[1] + "/Controls/Next", "press " + W + items[2] + "/Controls/Next");
        Assert.Equal(items[0], Top.name); // wraps to the first item
        Run("press " + W + items[0] + "/Controls/Back", "press " + W + items[2] + "/Controls/Back");
        Assert.Equal(items[1], Top.name);
        // Clicking the thumbnail brings the folder's window back on top.
        Run("click " + W + items[1] + "/Content/Thumb/Thumbnail");
        Assert.Equal(dir, Top.name);
        Open(dir + "/a.txt");
        string tray = W + dir + "/a.txt/Content/DetailsTray";
        // Details raises the tray to sibling index 3, and clicking the tray puts it back at index
        // 0.
        Run("click " + W + dir + "/a.txt/Controls/Details");
        Assert.Equal(3, Find(tray).transform.GetSiblingIndex());
        Run("click " + tray);
        Assert.Equal(0, Find(tray).transform.GetSiblingIndex());
    }

    [Fact]
    public void BackPastTheFirstPlaceStaysOnItAndEachPreviewReleasesTheLast()
    {
        string dir = Dir(), b = "/Controls/Back", item = "click " + W + dir + "/Content/ScrollView/Viewport/List/r_1/3";
        Open(dir);
        // Unity's == treats a destroyed texture as null, which is why the checks below compare
        // with == null.
        Texture icon = Find(W + dir + "/Content/ScrollView/Viewport/List/r_1").GetComponentsInChildren<CanvasWindowItemController>().Single(i => i.caption.text == "pic.png").icon.texture;
        Run(item, "frames 2");
        Assert.True(icon == null); // the grid was made anew
        Texture shown = Find(W + Top.name + "/Content/Thumb/Thumbnail").GetComponent<RawImage>().texture;
        Run("press " + W + Top.name + "/Controls/Prev");
        Assert.True(shown == null); // the next preview released it
        // From items[2], Prev gave items[1]; Back returns to items[2] and then to dir, and the
        // third Back, past the first place, stays on dir.
        Run("press " + W + Top.name + b, "press " + W + Top.items[2] + b, "press " + W + dir + b, "frames 2"); // the third is past the first place
        Assert.Equal(dir, Top.name);
        Run(item, "frames 2");
        Run("press " + W + Top.name + b); // Back works again
        Assert.Equal(dir, Top.name);
    }

    [Fact]
    public void PressFocusesAWindowAndDimsTheOthersAndCloseHidesIt()
    {
        string dir = Dir();
        Open(dir);
        Open(dir + "/a.txt");
        // The Focus overlay covers every window except the top one; clicking it raises that
        // window, and Close hides the window.
        Assert.False(Find(W + dir + "/a.txt/Focus").activeSelf);
        Assert.True(Find(W + dir + "/Focus").activeSelf);
        Run("click " + W + dir + "/Focus");
        Assert.Equal(dir, Top.name);
        Assert.False(Find(W + dir + "/Focus").activeSelf);
        Assert.True(Find(W + dir + "/a.txt/Focus").activeSelf);
        Run("click " + W + dir + "/Controls/Close");
        Assert.False(Find(W + dir).activeSelf);
    }

    [Fact]
    public void DraggingAnItemOverTheTargetFadesItOrangeThenDroppingBlueAndBack()
    {
        string dir = Dir();
        Open(dir);
        Image target = Find("Canvas/DropTarget").GetComponent<Image>();
        Color normal = target.color;
        // Drags list item 2 by 400 px onto the drop target and drops it there.
        Run("drag " + W + dir + "/Content/ScrollView/Viewport/List/r_1/2 400 0 over Canvas/DropTarget drop");
        Assert.True(target.color.g < normal.g && target.color.b < normal.b); // towards orange
        // After 21 frames the target is blue, and 70 frames later it is back within 0.05 of its
        // normal colour.
        Run("frames 21");
        Assert.True(target.color.b > 0.95f && target.color.r < 0.3f); // blue
        Run("frames 70");
        Assert.True(Mathf.Abs(target.color.r - normal.r) < 0.05f && Mathf.Abs(target.color.b - normal.b) < 0.05f);
        // Letting go beside the target fades it back from orange within 45 frames.
        Run("drag " + W + dir + "/Content/ScrollView/Viewport/List/r_1/2 400 0 over Canvas/DropTarget off", "frames 45");
        Assert.True(Mathf.Abs(target.color.g - normal.g) < 0.05f); // let go beside it: back from orange
    }

    [Fact]
    public void DoubleClickOnACarpetFileOpensItThroughTheGoBar()
    {
        Directory.CreateDirectory(Path.Combine(Data, "carpet"));
        string file = File("carpet/b.bin", "bin");
        Start("Desktop");
        // The trailing 2 makes it a double click on the carpet folder's item.
        Run("click Canvas/Folder/Content/b.bin 2", "frames 2");
        Assert.Equal(file, Top.Path);
        Assert.Contains("LoadUrl:" + file, Log);
    }
}
