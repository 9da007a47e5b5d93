/*
 * Drives the Desktop scene's menu bar and side panels with scripted clicks, drags and keys, then
 * checks the results on the scene objects, the data folder and the log. The helpers read an
 * image's tint, a menu item's checkbox colour and a panel's RectTransform. Choose sends two
 * clicks: the first opens a menu through its Header and the second picks an item in it. Every test
 * starts the Desktop scene, some after placing files in the data folder. One test starts the scene
 * a second time to show that panel sizes outlive a restart.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenusTests : SceneTest
{
    uiMain Main => Find("Main").GetComponent<uiMain>();
    Color Tint(string path) => Find(path).GetComponent<Image>().color;
    Color Check(string item) => Find(item).GetComponent<uiMenuItem>().checkbox.color;
    /// <summary>
    /// Both clicks go in one Run, header first, so the item is hit only after its menu has opened.
    /// </summary>
    void Choose(string menu, string item) => Run("click Canvas/Menus/" + menu + "/Header", "click Canvas/Menus/" + menu + "/" + item);
    RectTransform Rt(string path) => (RectTransform)Find(path).transform;

    [Fact]
    public void BarAndPanelsRegisterAndTakeTheStyleBackground()
    {
        Start("Desktop");
        // All four bars and panels share the style's background colour, and the bar and bottom
        // panel are the ones the main component holds.
        foreach (string p in new[] { "Menus", "Left", "Right", "Bottom" }) Assert.Equal(Main.style.bg, Tint("Canvas/" + p));
        Assert.Equal(Find("Canvas/Menus"), Main.menus.gameObject);
        Assert.Equal(Find("Canvas/Bottom"), Main.bottom.gameObject);
    }

    [Fact]
    public void ItemsTintUnderThePointerAndAReleaseTellsMenuAndHandler()
    {
        Start("Desktop");
        // From an open menu onto another header, then onto its first item (over the go bar): each is the topmost under the pointer.
        Run("click Canvas/Menus/Edit/Header", MouseOn("Canvas/Menus/Windows/Header"), MouseOn("Canvas/Menus/Windows/window1"));
        Assert.Equal(Main.style.hover, Tint("Canvas/Menus/Windows/window1"));
        // The drag does not move (0 0) and ends over the Slide item, so the item shows the hover
        // tint while the button is still held.
        Run("drag Canvas/Menus/Slides/Header 0 0 over Canvas/Menus/Slides/Slide");
        Assert.Equal(Main.style.hover, Tint("Canvas/Menus/Slides/Slide"));
        // Releasing on the item closes the menu, which hides the item, resets its tint to normal
        // and logs the handler's line.
        Run("click Canvas/Menus/Slides/Slide");
        Assert.Equal(Main.style.normal, Tint("Canvas/Menus/Slides/Slide"));
        Assert.False(Find("Canvas/Menus/Slides/Slide").activeSelf);
        Assert.Contains("uiMenuSlides New=Slide", Log);
    }

    [Fact]
    public void ViewTogglesThePanelsAndTheSidesRefit()
    {
        Start("Desktop");
        // A shown panel has a white checkbox, and hiding it makes the check clear.
        Assert.Equal(Color.white, Check("Canvas/Menus/View/Left"));
        Choose("View", "Left");
        Assert.False(Find("Canvas/Left").activeSelf);
        Assert.Equal(Color.clear, Check("Canvas/Menus/View/Left"));
        Choose("View", "Bottom");
        // With the bottom panel hidden, the right panel reaches the bottom of the canvas, so its
        // lower offset is 0.
        Assert.Equal(0, Rt("Canvas/Right").offsetMin.y);
        Choose("View", "Left");
        Assert.True(Find("Canvas/Left").activeSelf);
        Assert.Equal(Color.white, Check("Canvas/Menus/View/Left"));
        Choose("View", "Menus");
        Assert.False(Find("Canvas/Menus").activeSelf);
        Assert.Equal(-34, Rt("Canvas/Left").offsetMax.y); // under the go bar alone
    }

    [Fact]
    public void EditDeletesOpensAndMakesNewFilesAndFolders()
    {
        // NewFile1.txt already exists, so the next new file is numbered 2.
        File("NewFile1.txt", "");
        Start("Desktop");
        Choose("Edit", "NewFile");
        Assert.True(System.IO.File.Exists(Path.Combine(Data, "NewFile2.txt")));
        Run("click Canvas/Folder"); // focuses the carpet's folder panel
        Choose("Edit", "NewFolder");
        Assert.True(Directory.Exists(Path.Combine(Data, "carpet", "NewFolder1")));
        Assert.NotNull(Find("Canvas/Folder").transform.Find("Content/NewFolder1"));

        // The desktop's first window is selected through the carpet and deleted, which leaves the
        // desktop empty and only the Header in the Windows menu.
        string login = Find("Canvas/Desktop").transform.GetChild(0).name;
        Run("set Canvas/Carpet uiCarpet.selected Canvas/Desktop/" + login);
        Choose("Edit", "Delete");
        Assert.Equal(0, Find("Canvas/Desktop").transform.childCount);
        Assert.Equal(1, Find("Canvas/Menus/Windows").transform.childCount);

        string chosen = File("chosen.txt", "hi");
        // Open is expected to load the path held in CARPET_CHOOSE. The finally block clears it so
        // later tests never see it, and two frames let the load finish.
        Environment.SetEnvironmentVariable("CARPET_CHOOSE", chosen);
        try { Choose("Edit", "Open"); Run("frames 2"); }
        finally { Environment.SetEnvironmentVariable("CARPET_CHOOSE", null); }
        Assert.Equal(chosen, Main.go.path.text);
        Assert.Contains("LoadUrl:" + chosen, Log);
    }

    [Fact]
    public void SceneMenuListsTheBuildLoadsAndQuits()
    {
        Start("Desktop");
        Transform menu = Find("Canvas/Menus/Scene").transform;
        // The Header comes first and Quit last, with the build's scenes between them; the running
        // scene's entry is checked.
        Assert.Equal("Header", menu.GetChild(0).name);
        Assert.Equal("Quit", menu.GetChild(menu.childCount - 1).name);
        Assert.Equal(Color.white, Check("Canvas/Menus/Scene/Desktop"));
        Run("click Canvas/Menus/Scene/Header");
        Run(MouseOn("Canvas/Menus/Scene/Timeline"));
        Assert.Equal(Main.style.hover, Tint("Canvas/Menus/Scene/Timeline")); // the entries stand one under another
        // The bar is kept so it can be compared after the reload, which replaces it with a new
        // object.
        GameObject bar = Find("Canvas/Menus");
        Choose("Scene", "Desktop");
        Run("frames 1"); // the new scene starts
        Assert.Contains("LoadScene:Desktop", Log);
        Assert.NotEqual(bar, Find("Canvas/Menus"));
        Choose("Scene", "Quit");
        Assert.True(P.Quit);
    }

    [Fact]
    public void SheetsSlidesAndPixelsLogTheirChoice()
    {
        Start("Desktop");
        // Each choice only logs a line naming the menu component and the action.
        Choose("Sheets", "Sheet");
        Choose("Pixels", "Layer");
        Assert.Contains("uiMenuSheets Open=Sheets", Log);
        Assert.Contains("uiMenuLayers New=Layer", Log);
    }

    [Fact]
    public void WindowListFollowsTheWindowsAndFocusesTheChosenOne()
    {
        // The memory file restores one desktop window, _100, that points at an empty a.bin.
        Directory.CreateDirectory(Path.Combine(Data, "carpet"));
        File("carpet/memory_carpet.xml", "<carpet><birth>1</birth><xp>3</xp><desktop><_100><url>" + File("a.bin", "")
            + "</url><uid>100</uid><position>(500.00, 400.00, 0.00)</position><sizeDelta>(320.00, 240.00)</sizeDelta><flag /></_100></desktop><world /></carpet>");
        Start("Desktop");
        // After startup, window1 holds the check and _100 does not; choosing _100 moves the check
        // and selects it on the desktop.
        Assert.Equal(Color.clear, Check("Canvas/Menus/Windows/_100"));
        Assert.Equal(Color.white, Check("Canvas/Menus/Windows/window1"));
        Run("click Canvas/Menus/Windows/Header");
        Run(MouseOn("Canvas/Menus/Windows/window1")); // the second entry, under the first and over the address field
        Assert.Equal(Main.style.hover, Tint("Canvas/Menus/Windows/window1"));
        Choose("Windows", "_100");
        Assert.Equal("_100", Main.desktop.selected.name);
        Assert.Equal(Color.white, Check("Canvas/Menus/Windows/_100"));
        Assert.Equal(Color.clear, Check("Canvas/Menus/Windows/window1"));
        // Delete closes the selected _100, so its entry leaves the list and only Header and
        // window1 remain.
        Run("key Delete");
        Assert.Equal(new[] { "Header", "window1" }, Find("Canvas/Menus/Windows").transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void DraggingAHandleResizesKeepsAndRefits()
    {
        Start("Desktop");
        // Left grows by the 50 px drag to 150 and Right narrows to 70 when dragged right. Bottom,
        // dragged 500 px down, stops at 34, the style's height.
        Run("drag Canvas/Left/Resize 50 0", "drag Canvas/Right/Resize 30 0", "drag Canvas/Bottom/Resize 0 -500");
        Assert.Equal(150, Rt("Canvas/Left").sizeDelta.x);
        Assert.Equal(70, Rt("Canvas/Right").sizeDelta.x);
        Assert.Equal(34, Rt("Canvas/Bottom").sizeDelta.y);
        // The side panels sit on the 34-high bottom panel and start 68 below the top, under the
        // menu bar and go bar, which are 34 high each.
        Assert.Equal(34, Rt("Canvas/Left").offsetMin.y);
        Assert.Equal(-68, Rt("Canvas/Right").offsetMax.y);
        Assert.Equal(-68, Rt("Canvas/GoBar").offsetMin.y); // the panels right under the two stacked bars
        // After a restart the dragged sizes and the fit are the same.
        Start("Desktop");
        Assert.Equal(150, Rt("Canvas/Left").sizeDelta.x);
        Assert.Equal(34, Rt("Canvas/Bottom").sizeDelta.y);
        Assert.Equal(34, Rt("Canvas/Right").offsetMin.y);
    }

    [Fact]
    public void StyleReadsRecordsAndResetsItsFile()
    {
        // Copies the shipped style file with the height changed from 34 to 40, so the load can be
        // seen in the height.
        string prefs = File("style.xml", System.IO.File.ReadAllText(Path.Combine(Player.Player.DataDir, "uiStyle.xml")).Replace("<height type=\"int\">34", "<height type=\"int\">40"));
        Start("Desktop");
        Assert.Contains("LOAD PREFS", Log);
        Run("set Main uiStyle.path " + prefs);
        Assert.Equal(40, Main.style.height);
        // Setting the colour and then record writes it into the file; reset deletes the file.
        Run("set Main uiStyle.bg (1,0,0,1)", "set Main uiStyle.record true");
        Assert.Contains("<bg type=\"color\">RGBA(1.000, 0.000, 0.000, 1.000)</bg>", System.IO.File.ReadAllText(prefs));
        Run("set Main uiStyle.reset true");
        Assert.False(System.IO.File.Exists(prefs));
    }
}
