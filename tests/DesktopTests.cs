/*
 * Tests how the Desktop scene keeps its windows in the carpet memory xml. It covers restoring
 * saved windows at their position and size, starting fresh on an empty or cut-off file, saving on
 * Cmd+S, and the record and wipe flags. It also covers focus, delete, drag, resize and rename.
 * Saved writes a memory with one window, _100, before Start, and in these tests the login window
 * comes after it, so Window(0) is the saved window and Window(1) the login.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DesktopTests : SceneTest
{
    string Memory => Path.Combine(Data, "carpet", "memory_carpet.xml");
    Transform Desktop => Find("Canvas/Desktop").transform;
    /// <summary>
    /// Picks a window by sibling index; a click reorders the siblings, so an index can name a
    /// different window afterwards.
    /// </summary>
    uiFile Window(int i) => Desktop.GetChild(i).GetComponent<uiFile>();

    // A saved desktop with one window on a file of unknown kind at (500, 400), 320x240.
    string Saved(string name = "a.bin")
    {
        string file = File(name, "data");
        Directory.CreateDirectory(Path.Combine(Data, "carpet"));
        // The window element is named _ plus its uid, and position and sizeDelta use Unity's
        // two-decimal ToString form.
        System.IO.File.WriteAllText(Memory, "<carpet><birth>1</birth><xp>3</xp><desktop><_100><url>" + file + "</url><uid>100</uid>"
            + "<position>(500.00, 400.00, 0.00)</position><sizeDelta>(320.00, 240.00)</sizeDelta><flag /></_100></desktop><world /></carpet>");
        return file;
    }

    [Fact]
    public void StartRestoresTheSavedWindowsThenOpensTheFocusedLogin()
    {
        string file = Saved();
        Start("Desktop");
        // The restored window plus the login window.
        Assert.Equal(2, Desktop.childCount);
        uiFile restored = Window(0);
        Assert.Equal("_100", restored.gameObject.name);
        Assert.Equal(file, restored.url);
        Assert.Equal(100, restored.uid);
        Assert.Equal(new Vector3(500, 400, 0), restored.transform.position);
        Assert.Equal(new Vector2(320, 240), ((RectTransform)restored.transform).sizeDelta);
        // A .bin file is of unknown kind, so the window gets its _unknown part.
        Assert.NotNull(restored._unknown);
        Assert.Equal("player.login", Window(1).url);
        Assert.NotNull(Window(1)._login);
        // The login window opens with the focus.
        Assert.Equal(Window(1).gameObject, Desktop.GetComponent<uiDesktop>().selected);
    }

    [Fact]
    public void AnEmptyOrTruncatedMemoryStartsAFreshDesktop()
    {
        Directory.CreateDirectory(Path.Combine(Data, "carpet"));
        // An empty file and a file cut off inside a tag both give a desktop with only the login
        // window, and a desktop node in memory.
        foreach (string text in new[] { "", "<carpet><birth>1</birth><desk" })
        {
            System.IO.File.WriteAllText(Memory, text);
            Start("Desktop");
            Assert.Equal(1, Desktop.childCount);
            Assert.Equal("player.login", Window(0).url);
            Assert.NotNull(Find("Main").GetComponent<uiMain>().carpet.xml.SelectSingleNode("carpet/desktop"));
        }
    }

    [Fact]
    public void CmdSSavesEveryWindowAndARestartRestoresThem()
    {
        Start("Desktop");
        Run("key LeftCommand+S");
        // The console logs Save Desktop, and the login window is saved with its 300x200 size, so
        // after a restart the first of the two children is the restored login.
        Assert.Contains("Save Desktop", Find("Canvas/Console/Log").GetComponent<TMP_InputField>().text);
        string saved = System.IO.File.ReadAllText(Memory);
        Assert.Contains("<url>player.login</url>", saved);
        Assert.Contains("<sizeDelta>(300.00, 200.00)</sizeDelta>", saved);
        Start("Desktop");
        Assert.Equal(2, Desktop.childCount);
        Assert.Equal("player.login", Window(0).url);
    }

    [Fact]
    public void InspectorRecordAndWipe()
    {
        Start("Desktop");
        // memory_record writes the memory file; memory_wipe deletes it and turns itself back to
        // false.
        Run("set Canvas/Desktop uiDesktop.memory_record true", "frames 1");
        Assert.True(System.IO.File.Exists(Memory));
        Run("set Canvas/Desktop uiDesktop.memory_wipe true", "frames 1");
        Assert.False(System.IO.File.Exists(Memory));
        Assert.False(Desktop.GetComponent<uiDesktop>().memory_wipe);
    }

    [Fact]
    public void GoLoadsATextFileIntoTheWindow()
    {
        string file = File("hello.txt", "Hello carpet");
        Start("Desktop");
        string window = "Canvas/Desktop/" + Desktop.GetChild(0).name;
        // Setting test to a path and then go to true loads that file into the window; the text is
        // checked after five frames.
        Run("set " + window + " uiFile.test " + file, "set " + window + " uiFile.go true", "frames 5");
        Assert.Equal("Hello carpet", Find(window + "/_text/Text").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void ClickFocusesAWindowAndTheEmptyDesktopDropsTheFocus()
    {
        Saved();
        Start("Desktop");
        Run("click Canvas/Desktop/_100");
        // Clicking moves the window to the last sibling; the focused window has a black outline at
        // (3, -3), and the other a clear outline at (1, -1).
        Assert.Equal("_100", Desktop.GetChild(1).name);
        Assert.Equal(Color.black, Window(1).GetComponent<Outline>().effectColor);
        Assert.Equal(new Vector2(3, -3), Window(1).GetComponent<Outline>().effectDistance);
        Assert.Equal(Color.clear, Window(0).GetComponent<Outline>().effectColor);
        Assert.Equal(new Vector2(1, -1), Window(0).GetComponent<Outline>().effectDistance);
        // Clicking the carpet clears the selection and disables the desktop's Image.
        Run("click Canvas/Carpet");
        Assert.Null(Desktop.GetComponent<uiDesktop>().selected);
        Assert.False(Desktop.GetComponent<Image>().enabled);
    }

    [Fact]
    public void DeleteClosesTheFocusedWindow()
    {
        Saved();
        Start("Desktop");
        Run("click Canvas/Desktop/_100", "key Delete");
        // Delete removes the focused _100 and leaves only the login window.
        Assert.Equal(1, Desktop.childCount);
        Assert.Equal("player.login", Window(0).url);
    }

    [Fact]
    public void DragMovesAndCtrlDragResizesWithShiftKeepingTheAspect()
    {
        Saved();
        Start("Desktop");
        Run("drag Canvas/Desktop/_100 100 50");
        // A plain drag moves the window by the offset: (500, 400) + (100, 50) = (600, 450).
        Assert.Equal(new Vector3(600, 450, 0), Find("Canvas/Desktop/_100").transform.position);
        Run("hold LeftControl", "drag Canvas/Desktop/_100 30 60");
        // A Control drag adds the offset to the size: (320 + 30, 240 + 60) = (350, 300).
        Assert.Equal("(350.00, 300.00)", ((RectTransform)Find("Canvas/Desktop/_100").transform).sizeDelta.ToString());
        Run("hold LeftShift", "drag Canvas/Desktop/_100 0 60", "release LeftShift", "release LeftControl");
        // With Shift as well, the height grows by 60 to 360 and the width keeps the 350:300 ratio:
        // 350 × 360 / 300 = 420.
        Assert.Equal("(420.00, 360.00)", ((RectTransform)Find("Canvas/Desktop/_100").transform).sizeDelta.ToString());
    }

    [Fact]
    public void RightDoubleClickRenamesTheFileOnDisk()
    {
        string file = Saved();
        Start("Desktop");
        Run("click Canvas/Desktop/_100 right 2");
        Assert.True(Find("Canvas/Desktop/_100/caption/Edit").activeSelf);
        Run("type Canvas/Desktop/_100/caption/Edit b.bin");
        // The rename moves the file within its folder on disk, updates the url and the caption,
        // and shows the caption text again.
        Assert.False(System.IO.File.Exists(file));
        Assert.True(System.IO.File.Exists(Path.Combine(Data, "b.bin")));
        Assert.Equal(Path.Combine(Data, "b.bin"), Find("Canvas/Desktop/_100").GetComponent<uiFile>().url);
        Assert.Equal("b.bin", Find("Canvas/Desktop/_100/caption/Text").GetComponent<TMP_Text>().text);
        Assert.True(Find("Canvas/Desktop/_100/caption/Text").activeSelf);
    }
}
