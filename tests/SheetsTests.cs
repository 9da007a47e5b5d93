/*
 * Drives the Sheets scene: a grid with a header row and one row per slide of a timeline XML file.
 * It checks that cell edits and menu commands rewrite that file and reload the grid, and that
 * navigation loads other files. Each test writes an XML file into Data, sets the "path" PlayerPref
 * and loads the scene through Open. Results are then read back either from the file with XPath
 * through Nodes, or from the grid's TMP input fields through Cell. Choose opens a menu by its
 * header, checks that the hovered item shows the hover colour, then clicks it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using TMPro;
using UnityEngine;
using Xunit;

public class SheetsTests : SceneTest
{
    /// <summary>
    /// One slide with who, what, when, where and how parts. The author is the title plus "A" and
    /// the email is title@x. how carries whatever extra XML is given, so Clean can be seen
    /// stripping it.
    /// </summary>
    static string S(string title, long ticks, string how = "") =>
        $"<slide><who><title>{title}A</title><email>{title}@x</email><created>1</created><modified>2</modified></who><what><title>{title}</title><body /><bg /><fg /><fg2 /></what>"
        + $"<when><ticks>{ticks}</ticks></when><where><title /><latitude>1</latitude><longitude>2</longitude><zoom>5</zoom></where><how>{how}</how></slide>";
    /// <summary>
    /// Rome comes first in the file with the larger ticks and an &lt;x/&gt; in how. Paris comes
    /// second with smaller ticks, so Order has something to swap.
    /// </summary>
    string Xml(string name = "t.xml") => File(name, $"<timeline><prefs /><slides>{S("Rome", 630000000000000000, "<x />")}{S("Paris", 600000000000000000)}</slides></timeline>");

    void Open(string path)
    {
        // A fresh player gets the path pref before the scene loads, as an earlier run would have
        // left it.
        P = new Player.Player(Data);
        Run("pref path " + path, "scene Sheets");
    }
    static string Cell(string row, string col) => Find($"Canvas/Sheet/Rows/{row}/{col}/Value").GetComponent<TMP_InputField>().text;
    static string[] Titles(string file) => Nodes(file, "//what/title");
    static string[] Nodes(string file, string xpath)
    {
        var d = new XmlDocument(); d.Load(file);
        return d.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
    }
    /// <summary>
    /// The count includes the header row, so a file with two slides gives 3.
    /// </summary>
    int Rows => Find("Canvas/Sheet/Rows").transform.childCount;
    void Choose(string menu, string item)
    {
        Run("click Canvas/Menu/" + menu + "/Header", MouseOn($"Canvas/Menu/{menu}/{item}"));
        Assert.Equal(Find("Canvas/Menu").GetComponent<CanvasMenuManager>().hover, Find($"Canvas/Menu/{menu}/{item}").GetComponent<UnityEngine.UI.Image>().color); // the item, drawn over the bars, takes the pointer
        // The extra frame lets the chosen action run before the test looks at its result.
        Run($"click \"Canvas/Menu/{menu}/{item}\"", "frames 1");
    }

    [Fact]
    public void OpensThePrefsPathWithALockedHeaderAndARowPerSlideThenGoLoadsATypedPath()
    {
        string path = Xml();
        // The "?ID=1" query after the path still opens the file.
        Open(path + "?ID=1");
        Assert.Equal(3, Rows);
        Assert.Equal("Author", Cell("Header", "AUTHOR"));
        // Rows stack 30 units apart.
        Assert.Equal(Find("Canvas/Sheet/Rows/Header/AUTHOR").transform.position + new Vector3(0, -30), Find("Canvas/Sheet/Rows/Row1/AUTHOR").transform.position);
        // Neighbouring columns sit 120 units apart.
        Assert.Equal(120, Find("Canvas/Sheet/Rows/Row1/EMAIL").transform.position.x - Find("Canvas/Sheet/Rows/Row1/AUTHOR").transform.position.x);
        // The header's cells cannot be edited, and its action buttons are hidden.
        Assert.False(Find("Canvas/Sheet/Rows/Header/TICKS/Value").GetComponent<TMP_InputField>().interactable);
        Assert.False(Find("Canvas/Sheet/Rows/Header/ACTION/Actions").activeSelf);
        Assert.Equal("2", Find("Canvas/Sheet/Rows/Row2/ACTION/Actions/Number").GetComponent<TMP_Text>().text);
        Assert.Equal(new[] { "Rome", "Paris" }, new[] { Cell("Row1", "TITLE"), Cell("Row2", "TITLE") });
        string other = File("o.xml", $"<timeline><prefs /><slides>{S("Cairo", 1)}</slides></timeline>");
        // Typing a path and pressing Go loads that file and stores the path in the pref.
        Run("type Canvas/Nav/Path " + other, "press Canvas/Nav/Go", "frames 1");
        Assert.Equal(2, Rows);
        Assert.Equal("Cairo", Cell("Row1", "TITLE"));
        Assert.Equal(other, PlayerPrefs.GetString("path"));
        // A path with no file behind it leaves the loaded sheet as it was.
        Run("type Canvas/Nav/Path /no/such.xml", "press Canvas/Nav/Go", "frames 1");
        Assert.Equal(2, Rows);
    }

    [Fact]
    public void EditedCellsAreSavedDatesAsTicksAndPlacesLookedUp()
    {
        string path = Xml();
        Open(path);
        // Each edit is written to the file as it is typed. Date text in TICKS is parsed and stored
        // as ticks, both in the cell and in the file.
        Run("type Canvas/Sheet/Rows/Row1/TITLE/Value Milan", "type Canvas/Sheet/Rows/Row1/TICKS/Value \"1 Jan 1990\"");
        Assert.Equal(new[] { "Milan", "Paris" }, Titles(path));
        Assert.Equal(new DateTime(1990, 1, 1).Ticks.ToString(), Cell("Row1", "TICKS"));
        Assert.Equal(new DateTime(1990, 1, 1).Ticks.ToString(), Nodes(path, "//when/ticks")[0]);
        // Typing a place name into a location cell looks the place up. The three frames give the
        // result time to fill the where title, latitude, longitude and zoom, and to set the map's
        // zoom.
        Run("type Canvas/Sheet/Rows/Row2/ZOOM/Value Paris", "frames 3");
        Assert.Equal("Paris, France", Cell("Row2", "WHERE"));
        Assert.Equal(new[] { "Paris, France", "48.856613", "2.352222", "12" }, Nodes(path, "//slide[2]/where/*"));
        Assert.Equal(12, Find("Canvas/Map/OnlineMaps").GetComponent<OnlineMaps>().zoom);
        Run("type Canvas/Sheet/Rows/Row1/LATITUDE/Value Atlantis", "frames 3"); // no such place: the other cells stay
        // An unknown place empties the where title, keeps the typed text in latitude, and leaves
        // longitude and zoom unchanged.
        Assert.Equal(new[] { "", "Atlantis", "2", "5" }, Nodes(path, "//slide[1]/where/*"));
    }

    [Fact]
    public void DeleteAndDuplicateRewriteTheFileAndReload()
    {
        string path = Xml();
        Open(path);
        Run("click Canvas/Sheet/Rows/Row1/ACTION/Actions/Delete");
        // Each action rewrites the file and reloads the grid, so row counts and cells follow at
        // once.
        Assert.Equal(new[] { "Paris" }, Titles(path));
        Assert.Equal(2, Rows);
        Run("click Canvas/Sheet/Rows/Row1/ACTION/Actions/Duplicate");
        Assert.Equal(new[] { "Paris", "Paris" }, Titles(path));
        Assert.Equal("Paris", Cell("Row2", "TITLE"));
    }

    [Fact]
    public void FileMenuNewSheetNewRowCleanAndOrder()
    {
        // The Downloads folder is removed so that New Sheet has to create it.
        if (Directory.Exists("/Users/sampleuser/Downloads")) Directory.Delete("/Users/sampleuser/Downloads", true); // no folder yet
        Open("");
        Choose("File", "New Sheet");
        // New Sheet writes an UNTITLED.xml with one slide and puts that path into the path field.
        const string untitled = "/Users/sampleuser/Downloads/UNTITLED.xml";
        Assert.Single(Titles(untitled));
        Assert.Equal(untitled, Find("Canvas/Nav/Path").GetComponent<TMP_InputField>().text);
        Assert.Equal(2, Rows);
        string path = Xml();
        Run("type Canvas/Nav/Path " + path, "press Canvas/Nav/Go");
        // New Row appends a slide with an empty title to the loaded file.
        Choose("File", "New Row");
        Assert.Equal(new[] { "Rome", "Paris", "" }, Titles(path));
        Assert.Equal(4, Rows);
        Choose("File", "Clean");
        // Clean drops the unknown <x/> from how.
        Assert.Empty(Nodes(path, "//how/x"));
        Choose("File", "Order");
        // Order sorts the slides by ticks, so Paris comes before Rome and the new row, with no
        // title, stays last.
        Assert.Equal(new[] { "Paris", "Rome", "" }, Titles(path));
        Assert.Equal("Paris", Cell("Row1", "TITLE"));
    }

    [Fact]
    public void CleanGivesASlideTheFieldsItLacks()
    {
        // The first slide has only what and when, so Clean must add the parts it lacks.
        string path = File("t.xml", $"<timeline><prefs /><slides><slide><what><title>Bare</title></what><when><ticks>1</ticks></when></slide>{S("Rome", 2)}</slides></timeline>");
        Open(path);
        Choose("File", "Clean");
        Assert.Equal(new[] { "Bare", "Rome" }, Titles(path));
        // Bare gets an empty where title, latitude 0, longitude 0 and zoom 5. Rome keeps its own
        // where values.
        Assert.Equal(new[] { "", "0", "0", "5", "", "1", "2", "5" }, Nodes(path, "//where/*"));
        Assert.Equal("1", Nodes(path, "//when/ticks")[0]);
    }

    [Fact]
    public void WindowMenuHandsThePathOverAndReloadAndExit()
    {
        string path = Xml();
        Open(path + "?ID=1");
        Choose("Window", "Sheets");
        // Window/Sheets reloads with the path stripped of its query, both in the pref and in the
        // field.
        Assert.Equal(path, PlayerPrefs.GetString("path"));
        Assert.Equal(path, Find("Canvas/Nav/Path").GetComponent<TMP_InputField>().text);
        Assert.Equal(3, Rows);
        Choose("File", "Reload");
        Assert.Equal(3, Rows);
        Choose("Window", "Desktop");
        Assert.Equal("Desktop", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Open(path);
        // Exit ends the player, which P.Quit then reports.
        Choose("File", "Exit");
        Assert.True(P.Quit);
    }

    [Fact]
    public void FieldsMenuHidesAndShowsAColumn()
    {
        Open(Xml());
        // Choosing a field hides its column in the header and in every row, while other columns
        // stay. Choosing it again shows it.
        Choose("Fields", "email");
        Assert.False(Find("Canvas/Sheet/Rows/Header/EMAIL").activeSelf);
        Assert.False(Find("Canvas/Sheet/Rows/Row2/EMAIL").activeSelf);
        Assert.True(Find("Canvas/Sheet/Rows/Row2/AUTHOR").activeSelf);
        Choose("Fields", "email");
        Assert.True(Find("Canvas/Sheet/Rows/Row2/EMAIL").activeSelf);
    }

    [Fact]
    public void MapHandleResizesTheMapAndKeepsTheWidth()
    {
        Open(Xml());
        var map = (RectTransform)Find("Canvas/Map").transform;
        // The map panel's top edge sits 76 units below the canvas top.
        Assert.Equal(-76, map.offsetMax.y);
        Run("drag Canvas/Map/Resize -60 0");
        // Dragging the handle 60 to the left widens the map by 60, so it started 400 wide. The new
        // width is saved to the MapPanelWidth pref.
        Assert.Equal(460, map.sizeDelta.x);
        Assert.Equal(460, PlayerPrefs.GetInt("MapPanelWidth"));
    }
}
