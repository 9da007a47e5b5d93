/*
 * Drives the Desktop scene over a carpet folder built in the test data directory. It checks that
 * the folder panel gives each kind of file its own panel type, and that clicks, drags, drops,
 * typing and key presses move, edit, rename and paste files on disk. Watch adds a Spy to the
 * Canvas so that a probe string is sampled every frame, because the colours asserted show only
 * while a drag is under way. The paste test starts its own Xvfb display and fills the clipboard
 * with xclip before each Cmd+V. Most tests call Start() first so that the files exist before the
 * scene loads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using IOFile = System.IO.File;

// Samples what a user sees each frame (colours while a drag is under way).
public class Spy : MonoBehaviour
{
    /// <summary>
    /// Called on every Update, and each result goes into seen, so a test can check states that
    /// exist only between a drag's start and its end.
    /// </summary>
    public Func<string> probe;
    public List<string> seen = new List<string>();
    /// <summary>
    /// probe must be set before the first Update, or invoking the null delegate throws.
    /// </summary>
    void Update() { seen.Add(probe()); }
}

public class CarpetTests : SceneTest
{
    /// <summary>
    /// Path prefix of the folder panel's content, where each listed entry is a child named after
    /// its file.
    /// </summary>
    const string C = "Canvas/Folder/Content/";
    string Home => Path.Combine(Data, "carpet");
    /// <summary>
    /// Joins any number of parts under the carpet folder: for example, H("sub", "c.bin") gives
    /// Data/carpet/sub/c.bin.
    /// </summary>
    string H(params string[] p) => Path.Combine(Home, Path.Combine(p));
    uiMain Main => Get<uiMain>("Main");
    static T Get<T>(string path) => Find(path).GetComponent<T>();
    static string Txt(string path) => Find(path).GetComponent<TMP_Text>().text;

    // The carpet folder the panel lists: a.txt, b.bin, red.png (4x3), sub/ with c.bin.
    void Start()
    {
        // Creating sub also creates carpet itself, so the writes below have a folder to go into.
        Directory.CreateDirectory(H("sub"));
        // a.txt gets "hello", which is 5 bytes and is asserted later as its size; the other files
        // get one byte each.
        foreach (string f in new[] { "a.txt", "b.bin", "sub/c.bin" }) File("carpet/" + f, f == "a.txt" ? "hello" : "x");
        // A default 4x3 texture encoded as a PNG; the tests read back its height of 3 and its
        // width of 4.
        IOFile.WriteAllBytes(H("red.png"), new Texture2D(4, 3).EncodeToPNG());
        // This parameterless Start builds the files and then starts the scene through
        // Start(string).
        Start("Desktop");
        // Steps three frames so that the listed entries exist when a test looks them up.
        Run("frames 3");
    }
    /// <summary>
    /// Returns the spy's own list, so it keeps filling as later Run calls step frames, and
    /// seen.Clear() reuses the same spy.
    /// </summary>
    static List<string> Watch(Func<string> probe) { var spy = Find("Canvas").AddComponent<Spy>(); spy.probe = probe; return spy.seen; }

    [Fact]
    public void CarpetCreatesOrLoadsItsMemory()
    {
        Start("Desktop");
        // On an empty data directory the memory gets a non-empty birth node and the log shows
        // desktop:0.
        Assert.NotEmpty(Main.carpet.xml.SelectSingleNode("carpet/birth").InnerText);
        Assert.Contains("desktop:0", Log);
        Directory.CreateDirectory(Home);
        // Writes a memory before the second start, so birth 7 has to be loaded rather than
        // replaced.
        File("carpet/memory_carpet.xml", "<carpet><birth>7</birth><desktop /><world /></carpet>");
        Start("Desktop");
        Assert.Equal("7", Main.carpet.xml.SelectSingleNode("carpet/birth").InnerText);
        Assert.Contains("birth:7", Log);
    }

    [Fact]
    public void FolderPanelListsAndDoubleClickOpens()
    {
        Start();
        // The panel type follows the kind: the folder gets uiFolderExterior, the .bin file
        // uiFileExterior and the .txt file uiFileInterior.
        Assert.NotNull(Get<uiFolderExterior>(C + "sub"));
        Assert.NotNull(Get<uiFileExterior>(C + "b.bin"));
        Assert.NotNull(Get<uiFileInterior>(C + "a.txt"));
        // A trailing 2 makes it a double click; opening sub replaces the listing with its single
        // entry, c.bin.
        Run("click " + C + "sub 2", "frames 2");
        Assert.Equal("sub", Txt("Canvas/Folder/caption/Text"));
        Assert.Equal(1, Find("Canvas/Folder/Content").transform.childCount);
        // Double-clicking a file puts its full path into the path field of Main.go.
        Run("click " + C + "c.bin 2");
        Assert.Equal(H("sub", "c.bin"), Main.go.path.text);
    }

    [Fact]
    public void FilePanelShowsTheFile()
    {
        Directory.CreateDirectory(Home);
        // A .png that holds no picture, to check the fallback texture named 404.
        File("carpet/bad.png", "no picture");
        // An xml whose prefab node is mic should get an app child that holds a uiAudioVisualizer.
        File("carpet/v.xml", "<x><prefab>mic</prefab></x>");
        Start();
        var a = Get<uiFileInterior>(C + "a.txt");
        // fileSize is the readable form of fileBytes, so 5 bytes shows as "5 B".
        Assert.Equal(("a.txt", 5L, "5 B"), (a.fileName, a.fileBytes, a.fileSize));
        // The last write time is compared in ticks with the file on disk.
        Assert.Equal(new FileInfo(H("a.txt")).LastWriteTime.Ticks, a.fileLastWriteTime);
        Assert.Equal("hello", Txt(C + "a.txt/body/Text"));
        Assert.Equal(3, Get<RawImage>(C + "red.png").texture.height);
        Assert.Equal("404", Get<RawImage>(C + "bad.png").texture.name);
        Assert.NotNull(Get<uiAudioVisualizer>(C + "v.xml/app/uiAudioVisualizer"));
    }

    [Fact]
    public void DraggingAFilePanelMovesOrResizesIt()
    {
        Start();
        GameObject panel = Find(C + "a.txt");
        Vector3 at = panel.transform.position;
        var fi = panel.GetComponent<uiFileInterior>();
        // Each frame's sample joins three things into one string: the panel's colour, the ghost's
        // colour and parent name when a ghost exists, and the colour of the sub folder.
        List<string> seen = Watch(() => panel.GetComponent<RawImage>().color + " " + (fi.ghost ? fi.ghost.GetComponent<RawImage>().color + " " + fi.ghost.transform.parent.name : "") + " " + Get<Image>(C + "sub").color);
        Run("drag " + C + "a.txt 100 50");
        // During the drag the panel is blue, a gray ghost stays in Content where the panel came
        // from, and sub stays white because nothing hovers it.
        Assert.Contains(Color.blue + " " + Color.gray + " Content " + Color.white, seen);
        Assert.Equal(at + new Vector3(100, 50, 0), panel.transform.position);
        // After the drag the panel has moved by the full offset and has been reparented to Carpet.
        Assert.Equal("Carpet", panel.transform.parent.name);
        Run("key LeftCommand+S"); // the desktop saves its windows, not the carpet's panel
        // The saved memory lists the login window's url.
        Assert.Contains("<url>player.login</url>", IOFile.ReadAllText(H("memory_carpet.xml")));
        seen.Clear();
        Run("drag Canvas/Carpet/a.txt 10 0 over " + C + "sub");
        // With the panel already on Carpet, its ghost now sits in Carpet, and hovering sub turns
        // both the panel and the folder green.
        Assert.Contains(Color.green + " " + Color.gray + " Carpet " + Color.green, seen);
        Run("hold LeftShift", "drag Canvas/Carpet/a.txt 0 60"); // the panel left the grid's 100x100 cell
        // A Shift drag of (0, 60) grows both sides of the 100x100 panel: 100 + 60 = 160.
        Assert.Equal("(160.00, 160.00)", ((RectTransform)panel.transform).sizeDelta.ToString());
        Run("hold LeftControl", "drag Canvas/Carpet/a.txt 30 0");
        // A Control drag of (30, 0) adds 30 to the width only: 160 + 30 = 190, while the height
        // stays 160.
        Assert.Equal("(190.00, 160.00)", ((RectTransform)panel.transform).sizeDelta.ToString());
    }

    [Fact]
    public void DroppingOnAFolderMovesTheFileWithMv()
    {
        Start();
        // The trailing drop releases the file over sub, and four frames pass before the checks.
        Run("drag " + C + "b.bin 0 50 over " + C + "sub drop", "frames 4");
        // The file moves on disk from carpet to carpet/sub, and its entry leaves the listing.
        Assert.True(IOFile.Exists(H("sub", "b.bin")) && !IOFile.Exists(H("b.bin")));
        Assert.Null(Find("Canvas/Folder/Content").transform.Find("b.bin"));
        // The move is written as an mv command into move.sh in the data directory, with the source
        // path in single quotes.
        Assert.Contains("mv '" + H("b.bin") + "'", IOFile.ReadAllText(Path.Combine(Data, "move.sh")));
    }

    [Fact]
    public void DoubleClickEditsTheFileInPlace()
    {
        Start();
        Run("click " + C + "a.txt 2");
        // A double click on a text panel opens its Edit field with the file's text and turns on
        // Main.editMode.
        Assert.True(Find(C + "a.txt/body/Edit").activeSelf);
        Assert.Equal("hello", Get<TMP_InputField>(C + "a.txt/body/Edit").text);
        Assert.True(Main.editMode);
        Run("type " + C + "a.txt/body/Edit \"new text\"");
        // The typed text is written back to a.txt and shown in the body, and edit mode ends.
        Assert.Equal("new text", IOFile.ReadAllText(H("a.txt")));
        Assert.Equal("new text", Txt(C + "a.txt/body/Text"));
        Assert.False(Main.editMode);
    }

    [Fact]
    public void RightDoubleClickRenamesTheFile()
    {
        Start();
        // A right double click opens caption/Edit; typing c.txt renames the file on disk, and the
        // panel is then found under its new name.
        Run("click " + C + "a.txt right 2", "type " + C + "a.txt/caption/Edit c.txt", "frames 2");
        Assert.True(IOFile.Exists(H("c.txt")) && !IOFile.Exists(H("a.txt")));
        Assert.Equal("c.txt", Txt(C + "c.txt/caption/Text"));
    }

    [Fact]
    public void DroppingOnTheConsoleLogsTheUrl()
    {
        Start();
        Color orig = Get<Image>("Canvas/Console").color;
        List<string> seen = Watch(() => Get<Image>("Canvas/Console").color.ToString());
        Run("drag " + C + "b.bin 0 -300 over Canvas/Console drop");
        // The console turns yellow while it is hovered, the drop appends the file's path to its
        // log, and it then returns to its first colour.
        Assert.Contains(Color.yellow.ToString(), seen);
        Assert.Contains(H("b.bin"), Get<TMP_InputField>("Canvas/Console/Log").text);
        Assert.Equal(orig, Get<Image>("Canvas/Console").color);
    }

    [Fact]
    public void DroppingAPictureOnTheCubeShowsIt()
    {
        Start();
        var cube = Get<MeshRenderer>("DropCube");
        List<string> seen = Watch(() => cube.material.color.ToString());
        Run("drag " + C + "red.png 0 -200 over DropCube drop");
        Assert.Contains(Color.yellow.ToString(), seen);
        // Assert.Same checks that the cube gets the panel's own texture object.
        Assert.Same(Get<RawImage>("Canvas/Carpet/red.png").texture, cube.material.mainTexture);
        Run("frames 5");
        // After five frames the cube's material uses Unlit/Texture and shows the 4-pixel-wide PNG.
        Assert.Equal("Unlit/Texture", cube.sharedMaterial.shader.name);
        Assert.Equal(4, cube.material.mainTexture.width);
    }

    // The real clipboard: xclip on this test's own Xvfb display, which the paste's python3 reads too.
    Process xvfb;
    /// <summary>
    /// Puts text on the clipboard, or the image file when png is given, on a private Xvfb display
    /// that is started on the first call and reused by later calls.
    /// </summary>
    void Clip(string text, string png = null)
    {
        if (xvfb == null)
        {
            // With -displayfd 1, Xvfb writes the display number it picked to stdout, so reading
            // that line waits until the display is up; DISPLAY is then set for this process and
            // for the programs it starts.
            xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { RedirectStandardOutput = true });
            Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
        }
        // For text, xclip reads the selection from stdin; for a picture it reads the file given
        // with -i under the image/png target, so stdin is closed with nothing written.
        var p = Process.Start(new ProcessStartInfo("xclip", png == null ? "-selection clipboard" : "-selection clipboard -t image/png -i " + png) { RedirectStandardInput = true });
        if (png == null) p.StandardInput.Write(text);
        p.StandardInput.Close();
        // The loop below polls up to 100 times at 100 ms, about ten seconds, then goes on without
        // failing and leaves the test's assertions to report the problem.
        p.WaitForExit();
        // xclip takes the selection in its background child: wait until the display serves the new content.
        for (int i = 0; i < 100 && (png == null ? XclipOut("-o") != text : !XclipOut("-t TARGETS -o").Contains("image/png")); i++) System.Threading.Thread.Sleep(100);
    }
    /// <summary>
    /// Runs xclip on the clipboard selection with the given arguments and returns its stdout;
    /// stderr is redirected as well, so it does not reach the test output.
    /// </summary>
    static string XclipOut(string args)
    {
        var p = Process.Start(new ProcessStartInfo("xclip", "-selection clipboard " + args) { RedirectStandardOutput = true, RedirectStandardError = true });
        string o = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return o;
    }

    [Fact]
    public void CmdVPastesThePathTextOrPictureAsAWindow()
    {
        // The finally kills Xvfb even when an assertion fails, so no display outlives the test.
        try { Paste(); } finally { xvfb?.Kill(); }
    }
    void Paste()
    {
        Start();
        // The paste runs the program named by the python pref.
        Run("pref python /usr/bin/python3");
        // Text that is the path of an existing file opens a window on that file, named
        // Clipboard_1, with a Windows menu item that points at it.
        Clip(H("a.txt"));
        Run("key LeftCommand+V", "frames 2");
        Assert.Equal(H("a.txt"), Get<uiFile>("Canvas/Carpet/Clipboard_1").url);
        Assert.Equal(Find("Canvas/Carpet/Clipboard_1"), Get<uiMenuItem>("Canvas/Menus/Windows/Clipboard_1").window);
        // Other text is saved under carpet/clipboard with the paste counter in brackets; the
        // bracketed number inside the text does not change the name.
        Clip("hello [1] world");
        Run("key LeftCommand+V", "frames 2");
        string txt = H("clipboard", "clipboard_[2].txt");
        Assert.Equal(txt, Get<uiFile>("Canvas/Carpet/Clipboard_2").url);
        Assert.Equal("hello [1] world", IOFile.ReadAllText(txt));
        // A PNG on the clipboard is saved as clipboard_[3].png.
        Clip(null, H("red.png"));
        Run("key LeftCommand+V", "frames 2");
        string png = H("clipboard", "clipboard_[3].png");
        Assert.Equal(png, Get<uiFile>("Canvas/Carpet/Clipboard_3").url);
        Assert.True(IOFile.Exists(png));
        // Tab-separated text is written as a table: "a\tb\n1\t2" becomes "   a  b\n0  1  2", with
        // a row index starting at 0.
        Clip("a\tb\n1\t2");
        Run("key LeftCommand+V", "frames 2");
        txt = H("clipboard", "clipboard_[4].txt");
        Assert.Equal(txt, Get<uiFile>("Canvas/Carpet/Clipboard_4").url);
        Assert.Equal("   a  b\n0  1  2", IOFile.ReadAllText(txt));
        // uiClipboard, kept disabled in the scene, pastes the table onto the desktop the same way.
        Get<uiCarpet>("Canvas/Carpet").enabled = false;
        Get<uiClipboard>("Clipboard").enabled = true;
        Run("key LeftCommand+V", "frames 2");
        Transform d = Main.desktop.transform;
        // The last child of the desktop is the new window with counter 5, and clipboardCnt in
        // PlayerPrefs holds the last number used.
        Assert.Equal(H("clipboard", "clipboard_[5].txt"), d.GetChild(d.childCount - 1).GetComponent<uiFile>().url);
        Assert.Equal(5, PlayerPrefs.GetInt("clipboardCnt"));
    }

    [Fact]
    public void DragPrototypes()
    {
        Start();
        const string P = "Canvas/Prototypes/";
        // Samples the child count of Prototypes and the alpha of its second child every frame.
        List<string> seen = Watch(() => Find("Canvas/Prototypes").transform.childCount + " " + Find("Canvas/Prototypes").transform.GetChild(1).GetComponent<Image>().color.a);
        Run("drag " + P + "File1 50 0");
        // During the drag there are five children and the second one has alpha 0.15; afterwards
        // File1 is back under Prototypes.
        Assert.Contains("5 0.15", seen);
        Assert.Equal("Prototypes", Find(P + "File1").transform.parent.name);
        Run("drag " + P + "File2 -50 0 over " + P + "Folder drop", "frames 1");
        // Dropping File2 on Folder removes it, so Find throws an ArgumentException.
        Assert.Throws<ArgumentException>(() => Find(P + "File2"));
        Run("drag " + P + "Slot1/Item 80 0 over " + P + "Slot2 drop");
        // Dropping Item on Slot2 reparents it there and logs HIYA.
        Assert.Equal("Slot2", Find(P + "Slot2/Item").transform.parent.name);
        Assert.Contains("HIYA", Log);
        // Dragging Item away with no drop target leaves it in Slot2.
        Run("drag " + P + "Slot2/Item 0 200");
        Assert.Equal("Slot2", Find(P + "Slot2/Item").transform.parent.name);
    }
}
