/*
 * Tests the slide editor in the Timeline scene on a two-slide file. Showing a slide fills the
 * What, When, Where, How and Xml forms, and an edit in any form goes into both the slide's xml
 * copy in the Xml pane and the slide preview. Open writes the file, creates a Player and sets the
 * path and EditorPanelShow prefs before it loads the scene, so each test calls it first. Other
 * tests cover the calendar's BC dates, map lookups, the sky and style panels, the colour tray,
 * saving, tabs, and reading number pairs in a comma-decimal locale.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests : SceneTest
{
    const string F = "Canvas/Editor/Forms/";
    /// <summary>
    /// When a where part is given, the title also gets scale (2, 3), so only the first slide has
    /// both a place and a scaled title; every date is 27 May of the given year at 16:00.
    /// </summary>
    static string S(string title, int year, string where = "") => $"<slide><what><title{(where == "" ? "" : " scale=\"(2, 3)\"")}>{title}</title><body>Hi</body>"
        + $"<bg/><fg/><fg2/></what><when><ticks>{new DateTime(year, 5, 27, 16, 0, 0).Ticks}</ticks></when>{where}<how><sky>stars</sky></how></slide>";
    /// <summary>
    /// Path of the timeline file that Open writes and the save tests read back.
    /// </summary>
    string Path;
    void Open(string query = "")
    {
        // Paris in 1912 at latitude 48.8, longitude 2.3 and zoom 6, then Rome in 1950 with no
        // place; the prefs set moveTimeSpeed to 0.2.
        Path = File("t.xml", "<timeline><prefs><moveTimeSpeed>0.2</moveTimeSpeed><moveTimeConstant>true</moveTimeConstant></prefs><slides>"
            + S("Paris", 1912, "<where><latitude>48.8</latitude><longitude>2.3</longitude><zoom>6</zoom></where>") + S("Rome", 1950) + "</slides></timeline>");
        P = new Player.Player(Data);
        // query is appended to the path pref; for example, ?REQUIRE=Rome shows only that slide.
        Run("pref path " + Path + query, "pref EditorPanelShow 1", "scene Timeline", "wait 1");
    }
    CanvasEditorManager Ed => Find("Canvas/Editor").GetComponent<CanvasEditorManager>();
    CanvasNavManager Nav => Find("Canvas/Navigator").GetComponent<CanvasNavManager>();
    /// <summary>
    /// Pages count from 1, so page 1 is waypoints[0].
    /// </summary>
    SlideController Slide(int page) => Nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>();
    /// <summary>
    /// Paths that do not start with Canvas are taken as relative to the Forms folder.
    /// </summary>
    string Txt(string path) => Find(path.StartsWith("Canvas") ? path : F + path).GetComponent<TMP_InputField>().text;
    string Pane => Txt("Xml/Slide");
    Color Img(string path) => Find(path).GetComponent<Image>().color;
    bool On(string path) => Find(path).activeInHierarchy;
    void Tab(string t) => Run($"click Canvas/Editor/Tabs/{t}");

    [Fact]
    public void ShowingASlideFillsFormsCalendarZoomAndPrefs()
    {
        Open();
        // Expects the title Paris, the year 1912, month 5, and zoom 6 in both the field and the
        // slider.
        Assert.Equal("Paris,1912,5,6,6", string.Join(",", Txt("What/Title"), Txt("When/Calendar/YYYY"), Txt("When/Calendar/MM"), Txt("Where/Zoom"), Ed.WhereZoomSlider.value));
        // Day buttons count from 0, so index 26 is the 27th, the slide's day, marked white.
        Assert.Equal(Color.white, Ed.CalDDButtons[26].GetComponent<Image>().color);
        // The hour dropdown's value equals the hour, 16.
        Assert.Equal(16, Ed.CalHourSelect.GetComponent<TMP_Dropdown>().value);
        // How/Default shows the file's prefs.
        Assert.Contains("<moveTimeSpeed>0.2", Txt("How/Default"));
    }

    [Fact]
    public void TypedFieldsGoIntoTheCopyAndPreview()
    {
        Open();
        Tab("What");
        // Typing in What fills the preview's two text objects and turns on the bg renderer, and
        // the copy keeps the title's scale attribute.
        Run($"type {F}What/Title Lyon", $"type {F}What/Body Bonjour", $"type {F}What/Bg {Data}/a.png");
        Assert.Equal("Lyon,Bonjour", Slide(1).textObject.GetComponent<TMP_Text>().text + "," + Slide(1).textObject2.GetComponent<TMP_Text>().text);
        Assert.True(Slide(1).bgRenderer.gameObject.activeSelf);
        Assert.Contains("<title scale=\"(2, 3)\">Lyon</title><body>Bonjour</body><bg>" + Data, Pane);
    }

    [Fact]
    public void XmlPaneAppliesToFormsAndFormats()
    {
        Open("?REQUIRE=Rome"); // one obelisk: slide 2 of the file is page 1
        // Rome is replaced with Milan and the double quotes with single ones, so the xml fits in
        // the quoted argument; applying it fills the forms.
        Run($"type {F}Xml/Slide \"{Pane.Replace("Rome", "Milan").Replace("\"", "'")}\"");
        Assert.Equal("Milan", Txt("What/Title"));
        Run($"press {F}What/bodyStyle", "slide Canvas/CaptionStyle/Box/Style/sliderFontMax 50");
        // The body style button opens the caption style box, whose font maximum slider sets the
        // preview body's fontSizeMax.
        Assert.True(On("Canvas/CaptionStyle/Box") && Slide(1).textObject2.GetComponent<TMP_Text>().fontSizeMax == 50);
        Run($"press {F}Xml/Format");
        // Format indents the copy by two spaces.
        Assert.Contains("\n  <what>", Pane);
        Run("press Canvas/Editor/Save", "wait 1"); // the reload opens the saved slide, now unfiltered
        // The reload no longer has the filter, so Rome is the file's second slide and page 2
        // opens.
        Assert.True(Nav.PAGE == 2 && Slide(2).isOpen);
    }

    [Fact]
    public void CalendarSetsDateAndTimeKeepingBC()
    {
        Open();
        Tab("When");
        // BC on, January and year 500; then the third day button, index 2; then hour 5 and minute
        // 7.
        Run($"press {F}When/Calendar/BCOn", $"press {F}When/Calendar/Months/Jan", $"type {F}When/Calendar/YYYY 500");
        P.Click(Ed.CalDDButtons[2]);
        Run($"pick {F}When/Calendar/Hour 5", $"pick {F}When/Calendar/Minute 7");
        // A BC date is stored as the negated ticks of the same date.
        long ticks = -new DateTime(500, 1, 3, 5, 7, 0).Ticks;
        Assert.True(Txt("When/Ticks") == ticks.ToString() && Pane.Contains($"<ticks>{ticks}</ticks>") && Txt("When/Local").Contains(" BC "));
        Assert.Equal(Color.white, Img(F + "When/Calendar/BCOn"));
        // Typed ticks set the calendar back to 1999 and month 3.
        Run($"type {F}When/Ticks {new DateTime(1999, 3, 4).Ticks}");
        Assert.Equal("1999,3", Txt("When/Calendar/YYYY") + "," + Txt("When/Calendar/MM"));
        // Local text typed as yyyy-MM-dd HH:mm sets the hour dropdown to 9.
        Run($"type {F}When/Local \"2001-07-08 09:10\"");
        Assert.Equal(9, Ed.CalHourSelect.GetComponent<TMP_Dropdown>().value);
        Run($"press {F}When/Now");
        Assert.Equal(DateTime.Now.Year.ToString(), Txt("When/Calendar/YYYY"));
    }

    [Fact]
    public void AnUndatedSlideFillsTheFormAndATypedZoomIsTheSliders()
    {
        Open();
        // A slide without a when part still fills the title and the zoom.
        Run($"type {F}Xml/Slide \"<slide><what><title>Undated</title></what><where><zoom>4</zoom></where></slide>\"");
        Assert.Equal("Undated,4", Txt("What/Title") + "," + Txt("Where/Zoom"));
        // Ticks that are not a number still let the rest apply: zoom 3.
        Run($"type {F}Xml/Slide \"<slide><what><title>S</title></what><when><ticks>soon</ticks></when><where><zoom>3</zoom></where></slide>\"");
        Assert.Equal("3", Txt("Where/Zoom"));
        Tab("Where");
        Run($"type {F}Where/Zoom 7.4");
        // A typed 7.4 rounds to slider value 7, which is written back as 7 in both the field and
        // the copy.
        Assert.True(Ed.WhereZoomSlider.value == 7 && Txt("Where/Zoom") == "7" && Pane.Contains("<zoom>7</zoom>"));
    }

    [Fact]
    public void WhereLooksUpUsesTheMapAndKeepsZoomInStep()
    {
        Open();
        Tab("Where");
        // A name lookup moves the map and writes its latitude, longitude and zoom into the copy;
        // FindName does the reverse, from typed coordinates to a place title.
        Run($"type {F}Where/Lookup Rome", "frames 2");
        Assert.StartsWith("Rome, Metropolitan", Txt("Where/Title"));
        Assert.True(Vector2.Distance(new Vector2(12.4964f, 41.9028f), OnlineMaps.instance.position) < 0.001f);
        // The pattern allows more digits after the fourth decimal.
        Assert.Matches("<latitude>41.9027[0-9]*</latitude><longitude>12.4963[0-9]*</longitude><zoom>" + OnlineMaps.instance.zoom, Pane);
        Run($"type {F}Where/Latitude 51.5", $"type {F}Where/Longitude -0.12", $"press {F}Where/FindName", "frames 2");
        Assert.Equal("London, UK", Txt("Where/Title"));
        Run($"slide {F}Where/ZoomSlider 9", $"click {F}Where/ZoomSlider"); // the release ends the slide
        Assert.True(Txt("Where/Zoom") == "9" && Pane.Contains("<zoom>9</zoom>"));
        OnlineMaps.instance.zoom = 11;
        OnlineMaps.instance.position = new Vector2(2.5f, 51.5f);
        // UseMap copies the map's centre, y to latitude and x to longitude, together with its
        // zoom.
        Run($"press {F}Where/UseMap");
        Assert.Equal("51.5,11", Txt("Where/Latitude") + "," + Ed.WhereZoomSlider.value);
        Assert.Contains("<latitude>51.5</latitude><longitude>2.5</longitude><zoom>11</zoom>", Pane); // the copy takes the map's place too
    }

    [Fact]
    public void SkyDropdownSetsHowSky()
    {
        Open();
        Material sky = Find("Sky").GetComponent<CanvasSkyController>().skyMaterial;
        // Clearing _Tex first shows that the pick loads a new cubemap.
        sky.SetTexture("_Tex", null);
        // Option 2 of the sky dropdown writes clouds.
        Run($"pick {F}How/SkyPick 2");
        Assert.True(Txt("How/Sky") == "clouds" && Pane.Contains("<sky>clouds</sky>"));
        Assert.IsType<Cubemap>(sky.GetTexture("_Tex"));
    }

    [Fact]
    public void StylePanelsOpenWithTheValuesAndWriteAndPreview()
    {
        Open();
        const string T = "Canvas/TitleStyle/Box/Style/";
        Run($"press {F}What/titleStyle");
        // The title style panel opens with the file's scale, shown to two decimals.
        Assert.True(On(T + "sliderScaleX") && Txt(T + "valScale") == "(2.00, 3.00)");
        Run($"type {T}valScale \"(4, 5)\"", $"type {T}valColor \"(0, 1, 0, 1)\"");
        Assert.Contains("scale=\"(4, 5)\"", Pane); // both typed values
        // The preview's size follows the typed scale of (4, 5), and its colour the typed green.
        Assert.True(Vector2.Distance(new Vector2(76.8f, 54f), Slide(1).textObject.GetComponent<RectTransform>().sizeDelta) < 0.01f);
        Assert.Equal(Color.green, Slide(1).textObject.GetComponent<TMP_Text>().color);
        Run($"press {T}Reset", $"press {T}Save");
        // Reset and then Save write scale (1, 1) and close the panel.
        Assert.True(Pane.Contains("scale=\"(1, 1)\"") && !On(T + "Save"));
        // The bg style slider moves the preview's background.
        Run($"press {F}What/bgStyle", "slide Canvas/BgStyle/Box/Style/sliderPositionY 2");
        Assert.Equal(2, Slide(1).bgRenderer.transform.localPosition.y);
        // fg2Style opens FgStyle for the second foreground, whose G slider sets its emission
        // green.
        Run($"press {F}What/fg2Style", "slide Canvas/FgStyle/Box/Style/sliderColor2G 1");
        Assert.Equal(1, Slide(1).fg2Renderer.sharedMaterial.GetColor("_EmissionColor").g);
        Run($"press {F}How/skyStyle", "press Canvas/SkyStyle/Box/Style/Reset", "slide Canvas/SkyStyle/Box/Style/sliderRotation 90");
        Material sky = Find("Sky").GetComponent<CanvasSkyController>().skyMaterial;
        // The sky Reset gives a half-grey tint and exposure 1, and the rotation slider's 90 goes
        // both to the material and into the sky element's attributes.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), sky.GetColor("_Tint"));
        Assert.Equal("1,90", sky.GetFloat("_Exposure") + "," + sky.GetInt("_Rotation"));
        Assert.Matches("<sky [^>]*exposure=\"1\"[^>]*rotation=\"90\">stars</sky>", Pane);
    }

    [Fact]
    public void SkyStyleCancelPutsTheOpenedValuesBack()
    {
        Open();
        const string K = "Canvas/SkyStyle/Box/Style/";
        Run($"press {F}How/skyStyle", $"press {K}Reset", $"press {K}Save"); // the panel now opens on exposure 1, rotation 0
        Run($"press {F}How/skyStyle", $"slide {K}sliderExposure 3", $"slide {K}sliderRotation 90", $"press {K}Cancel");
        Material sky = Find("Sky").GetComponent<CanvasSkyController>().skyMaterial;
        // Cancel puts back exposure 1 and rotation 0 on the material and in the copy, and closes
        // the panel.
        Assert.Equal("1,0", sky.GetFloat("_Exposure") + "," + sky.GetInt("_Rotation"));
        Assert.Matches("<sky [^>]*exposure=\"1\"[^>]*rotation=\"0\">", Pane);
        Assert.False(On(K + "Cancel"));
    }

    [Fact]
    public void SaveDeleteDuplicateAndNewRewriteTheFileAndReload()
    {
        Open();
        // Space pages to slide 2, Rome, which has no place.
        Run("key Space", "wait 1");
        Tab("What");
        Run($"type {F}What/Title Milan", $"press Canvas/Editor/Save", "wait 1");
        string file = System.IO.File.ReadAllText(Path);
        // Saving adds a who element with numeric created and modified values.
        Assert.Matches("<title>Milan</title>.*<who>.*<created>[0-9]+</created><modified>[0-9]+</modified>", file);
        Assert.DoesNotContain("<latitude />", file); // no place: the file still loads
        Assert.DoesNotMatch("<title>Milan</title>.*<zoom>", file); // nor a zoom
        Assert.True(Nav.PAGE == 2 && Slide(2).title == "Milan" && Slide(2).isOpen);
        // Duplicate and then New give four slides.
        Run("press Canvas/Editor/Duplicate", "wait 1", "press Canvas/Editor/New", "wait 1");
        Assert.Equal(4, Nav.waypoints.Count);
        Run("press Canvas/Editor/Delete", "wait 1");
        // Delete removes the shown slide, so one Milan is left in the file.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(System.IO.File.ReadAllText(Path), "Milan")); // the shown copy went
    }

    [Fact]
    public void TabsShowOneFormAndMarkItsButton()
    {
        Open();
        Assert.True(On(F + "Xml") && !On(F + "When"));
        Tab("When");
        // Only the chosen form is active, and the tab colours come from CanvasStyleManager.
        Assert.Equal("When", string.Join(",", Find("Canvas/Editor/Forms").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        var style = Find("Canvas").GetComponent<CanvasStyleManager>();
        Assert.True(style.menBgActive == Img("Canvas/Editor/Tabs/When") && style.menBgNormal == Img("Canvas/Editor/Tabs/Xml"));
    }

    [Fact]
    public void PressingAFieldPausesSpacePaging()
    {
        Open();
        // Clicking into a field pauses, so Space does not page: the editor stays on page 1 with
        // Paused shown.
        Run($"click {F}Xml/Slide", "key Space", "wait 1");
        Assert.True(Nav.PAGE == 1 && On("Canvas/Paused"));
    }

    [Fact]
    public void LegacyPanelsReadTheirPairsBackInACommaLocale()
    {
        Open();
        const string B = "Canvas/BodyStyle/Box/Style/", X = "Canvas/FgStyleXXX/Box/Style/";
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The value is set while the current culture is de-DE and its field text is typed back in;
        // the pair must still read as 1.5 and 0, and the body's 2,3 as 2 and 3, and the finally
        // restores the culture for other tests.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { Find(X + "slider1").GetComponent<Slider>().value = 1.5f; }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Run($"type {X}val1 \"{Txt(X + "val1")}\"", $"type {B}val1 \"2,3\"");
        Assert.Equal("1.5,0|2,3", Find(X + "slider1").GetComponent<Slider>().value + "," + Find(X + "slider2").GetComponent<Slider>().value
            + "|" + Find(B + "slider1").GetComponent<Slider>().value + "," + Find(B + "slider2").GetComponent<Slider>().value);
    }

    [Fact]
    public void ColourTrayPicksAndLegacyPanelsKeepInStep()
    {
        Open();
        const string C = "Canvas/ColorTray/Box/";
        Run($"type {C}Panel/Hex #FF0000");
        Assert.Equal(Color.red, Find(C + "Panel/Swatch").GetComponent<RawImage>().color);
        // Dragging on the palette picks a colour, writes its RGB into Hex and closes the palette.
        Run($"drag {C}Palette 55 0");
        Color picked = Find(C + "Panel/Swatch").GetComponent<RawImage>().color;
        Assert.Equal(192 / 274f, picked.r, 2); // pixel 192 of 275 from the left
        Assert.True(Txt(C + "Panel/Hex") == "#" + ColorUtility.ToHtmlStringRGB(picked) && !On(C + "Palette"));
        const string B = "Canvas/BodyStyle/Box/Style/", X = "Canvas/FgStyleXXX/Box/Style/";
        Run($"slide {B}slider2 2", $"type {B}val6 \"(1, 0, 1, 1)\"", "slide Canvas/TransformStyle/Box/Style/slider4 2");
        // Each control updates its paired text: the body's val1 holds the slider pair 0,2, val6
        // holds the colour in RGBA form, and the transform's val4 holds its slider value.
        Assert.Equal("0,2|RGBA(1.000, 0.000, 1.000, 1.000)|2", Txt(B + "val1") + "|" + Txt(B + "val6") + "|" + Txt("Canvas/TransformStyle/Box/Style/val4"));
        Run($"press {X}Reset", $"type {X}val1 \"3,2,1\"");
        // After Reset, the typed 3,2,1 is written as a two-decimal scale, followed by the position
        // and translate values.
        Assert.Contains("<fg scale=\"(3.00, 2.00, 1.00)\" position=\"(0.00, 0.00, 0.00)\" translate=\"(0.00, 0.00, -1.00)\"", Pane);
        Assert.Equal(3 * 1.92f, Slide(1).fgRenderer.transform.localScale.x, 3);
    }
}
