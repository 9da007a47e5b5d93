/*
 * Loads the Timeline scene from generated timeline XML and checks how waypoints are built and
 * paged, how tours run, and the slide media, HUD, map, sky, menus, panels and styles. Prefs starts
 * a fresh player and sets PlayerPrefs, including the file path and panel flags, before any scene
 * loads. Open then loads the scene and waits a second. Slides are reached through the navigator's
 * waypoints list, where each Obelisk holds a Slider with a SlideController, so Slide(n) is 1-based
 * like the navigator's PAGE. The Fast prefs keep glides short and constant, so most steps wait
 * only one second.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimelineTests : SceneTest
{
    /// <summary>
    /// Prefs giving a move time of 0.2 with constant timing, which the tests' one-second waits rely
    /// on.
    /// </summary>
    const string Fast = "<moveTimeSpeed>0.2</moveTimeSpeed><moveTimeConstant>true</moveTimeConstant>";
    /// <summary>
    /// Ticks at the first day of the given month.
    /// </summary>
    static long Y(int y, int m = 1) => new DateTime(y, m, 1).Ticks;
    /// <summary>
    /// Latitude is lng + 40 and zoom is (int)lng + 3. The default 2 gives (42, 2) at zoom 5, and
    /// Rome's 12 gives (52, 12) at zoom 15, which the HUD and map tests check.
    /// </summary>
    static string S(string title, long ticks, float lng = 2, string how = "", string bg = "") =>
        $"<slide><what><title>{title}</title><body/><bg>{bg}</bg><fg/><fg2/></what><when><ticks>{ticks}</ticks></when>"
        + $"<where><latitude>{lng + 40}</latitude><longitude>{lng}</longitude><zoom>{(int)lng + 3}</zoom></where><how>{how}</how></slide>";
    /// <summary>
    /// Three slides in date order. Rome's how sets a foreground shader and a heavy rainmaker.
    /// </summary>
    string Three(string prefs = Fast) => Xml(prefs, S("Paris", Y(1912, 5)), S("Rome", Y(1950), 12, "<fg_shader>Unlit/Color</fg_shader><rainmaker>heavy</rainmaker>"), S("Athens", Y(1987, 6), 23));
    string Xml(string prefs, params string[] slides) => File("t.xml", $"<timeline><prefs>{prefs}</prefs><slides>{string.Concat(slides)}</slides></timeline>");

    // The scene as a user reaches it after earlier runs left these PlayerPrefs.
    void Open(string path, params string[] prefs)
    {
        Prefs(path, prefs);
        Run("scene Timeline", "wait 1");
    }
    void Prefs(string path, params string[] prefs)
    {
        P = new Player.Player(Data);
        // The caller's prefs are set first and the path and three panel flags after, so a caller
        // cannot turn those three panels off.
        foreach (string p in prefs.Concat(new[] { "path " + path, "HudPanelShow 1", "MapPanelShow 1", "ConsolePanelShow 1" })) Run("pref " + p);
    }
    CanvasNavManager Nav => Find("Canvas/Navigator").GetComponent<CanvasNavManager>();
    SlideController Slide(int page) => Nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>();
    Transform Dolly => Find("Dolly").transform;
    bool Shown(int page) => Slide(page).isOpen;
    bool On(string path) => Find("Canvas/" + path).activeSelf;
    string Txt(string path) => Find("Canvas/" + path).GetComponent<TMP_Text>().text;
    /// <summary>
    /// The check mark is white when the item is on and clear when it is off.
    /// </summary>
    Color Check(string item) => Find("Canvas/Menu/" + item + "/Check").GetComponent<Image>().color;
    RectTransform R(string path) => (RectTransform)Find("Canvas/" + path).transform;
    /// <summary>
    /// Unlike the Sheets test's Choose, this clicks the item without first moving the pointer onto
    /// it.
    /// </summary>
    void Choose(string menu, string item) => Run($"click Canvas/Menu/{menu}/Header", $"click Canvas/Menu/{menu}/{item}");

    [Fact]
    public void LoadsThePrefsPathWithItsQuery()
    {
        // REQUIRE=keep keeps only the slides whose how has <keep/>. PAGE=2 opens the second of
        // those that remain.
        string path = Xml(Fast, S("A", Y(1912), 2, "<keep/>"), S("B", Y(1950)), S("C", Y(1987), 23, "<keep/>")) + "?REQUIRE=keep&PAGE=2";
        Prefs(path);
        P.Load("Timeline"); // started directly, as `player -- Timeline`
        Run("wait 1");
        // Waypoint names start with s_ and the slide's index in the file, so the kept slides are
        // 000 and 002.
        Assert.Equal("s_000_,s_002_", string.Join(",", Nav.waypoints.Select(w => w.name.Substring(0, 6))));
        ObeliskYear year = Nav.waypoints[1].GetComponent<Obelisk>().inscription.GetComponent<ObeliskYear>();
        Assert.Equal(3, year.destinationTransform.childCount); // III
        Vector3 o = Nav.waypoints[0].transform.position;
        // The ground 8 units from the first waypoint is at the waypoint's height.
        Assert.Equal(o.y, Find("Terrain").GetComponent<Terrain>().SampleHeight(o + new Vector3(8, 0, 8)), 4); // flattened
        Assert.Equal(Screen.width, Nav.hudRawImage.texture.width);
        Assert.True(R("Hud/Grid").childCount > 0 && Find("WorldGrid").transform.childCount > 0);
        // One map marker per kept slide.
        Assert.Equal(2, OnlineMapsMarkerManager.instance.items.Count);
        Assert.True(Shown(2) && Vector3.Distance(Dolly.position, Nav.waypoints[1].transform.position) < 10);
        // The stored path keeps its query.
        Assert.Equal(path, PlayerPrefs.GetString("path"));
    }

    [Fact]
    public void UnreadableTicksCountAsZero()
    {
        // The second slide's ticks become "soon", which cannot be read, yet all three waypoints
        // are still made.
        Open(Xml(Fast, S("A", Y(1950)), S("B", Y(1960)).Replace(Y(1960).ToString(), "soon"), S("C", Y(1970))));
        Assert.Equal(3, Nav.waypoints.Count);
        Assert.True(Shown(1) && R("Hud/Grid").childCount > 0);
    }

    [Fact]
    public void PageZeroOpensTheLastSlide()
    {
        // PAGE=0 stands for the last slide.
        Open(Three() + "?PAGE=0");
        Assert.True(Nav.PAGE == 3 && Shown(3));
    }

    [Fact]
    public void TypedPathLoadsWithEnterOrGo()
    {
        Open("");
        // Enter in the path field loads the text it holds. Below, Go does the same.
        Run("click Canvas/Nav/Path", $"set Canvas/Nav/Path TMP_InputField.text {Three()}", "key Return", "wait 1");
        Assert.Equal(3, Nav.waypoints.Count);
        Run($"type Canvas/Nav/Path {Xml("", S("One", Y(2000)))}", "press Canvas/Nav/Go", "frames 2");
        Assert.Single(Nav.waypoints);
    }

    [Fact]
    public void PagingWrapsAndOpensTheSlideOnArrival()
    {
        Open(Three());
        Assert.True(Shown(1));
        Assert.Equal(Color.white, Slide(1).pLight.color);
        Run("key Space", "wait 1");
        // The opened slide moves its foreground toward the viewer.
        Assert.True(Shown(2) && !Shown(1) && Slide(2).fgRenderer.transform.localPosition.z < -0.3f);
        // Prev goes from 2 back to 1, and Shift+Space from 1 wraps round to 3.
        Run("press Canvas/Nav/Prev", "key LeftShift+Space", "wait 1");
        Assert.True(Nav.PAGE == 3 && Shown(3));
        // Next from 3 wraps to 1.
        Run("press Canvas/Nav/Next", "wait 1");
        Assert.Equal(1, Nav.PAGE);
    }

    [Fact]
    public void VideoSlidePlaysWithItsProgressBar()
    {
        var mp4 = new byte[116]; // a one-second video: moov/mvhd with timescale 1000, duration 1000
        mp4[3] = 116; mp4[11] = 108; mp4[30] = mp4[34] = 3; mp4[31] = mp4[35] = 232;
        "moov"u8.CopyTo(mp4.AsSpan(4)); "mvhd"u8.CopyTo(mp4.AsSpan(12));
        string video = Path.Combine(Data, "v.mp4");
        System.IO.File.WriteAllBytes(video, mp4);
        // The video is set as the first slide's bg, and the tour pauses one second on each slide.
        Open(Xml(Fast + "<tour>true<pause>1</pause></tour>", S("Film", Y(1950), 2, "", video), S("B", Y(1960))));
        Run("wait 0.3");
        Assert.True(Slide(1).progressRenderer.transform.parent.gameObject.activeSelf);
        Assert.InRange(Slide(1).progress, 0.1f, 0.9f);
        Run("wait 1");
        // After 1.3 s the one-second video has ended.
        Assert.True(Slide(1).isFinished);
        for (int i = 0; i < 600 && !Shown(1); i++) Run("frames 1"); // the tour's second lap plays the video again
        Run("wait 0.8");
        Assert.False(Slide(1).isFinished);
        // The replayed video has started again from its beginning.
        Assert.InRange(Slide(1).progress, 0.1f, 0.9f);
    }

    [Fact]
    public void TourPlaysAnMp3ByRelativePathAndPassesAMissingOne()
    {
        string mp3 = Path.Combine(Data, "a.mp3");
        System.IO.File.WriteAllBytes(mp3, ViewsTests.Mp3());
        // The first slide's audio file does not exist. The second is given relative to the current
        // directory.
        Open(Xml(Fast + "<tour>true<pause>1</pause></tour>", S("A", Y(1950), 2, "", Path.Combine(Data, "gone.mp3")), S("B", Y(1960), 2, "", Path.GetRelativePath(Environment.CurrentDirectory, mp3))));
        Run("wait 2");
        // After two seconds the tour has moved past the missing file to slide 2, whose audio is
        // playing.
        Assert.True(Shown(2) && Slide(2).aSource.isPlaying);
    }

    [Fact]
    public void ForegroundsSetOnTheOpenSlideShow()
    {
        string png = Path.Combine(Data, "f.png");
        System.IO.File.WriteAllBytes(png, new Texture2D(4, 2).EncodeToPNG());
        Open(Three(), "EditorPanelShow 1");
        // The same 4x2 PNG is typed into both foreground fields of the What form.
        Run("click Canvas/Editor/Tabs/What", $"type Canvas/Editor/Forms/What/Fg {png}", $"type Canvas/Editor/Forms/What/Fg2 {png}", "frames 3");
        Assert.True(Shown(1) && Slide(1).fgRenderer.enabled && Slide(1).fg2Renderer.enabled);
        Assert.Equal(4, Slide(1).fg2Renderer.material.GetTexture("_MainTex").width);
    }

    [Fact]
    public void ZeroGlideTimeJumpsToTheSlide()
    {
        // With a move time of zero, one frame reaches the next slide.
        Open(Three("<moveTimeSpeed>0</moveTimeSpeed><moveTimeConstant>true</moveTimeConstant>"));
        Run("key Space", "frames 1");
        Assert.Equal(Nav.waypoints[1].transform.position.z, Dolly.position.z);
        Assert.DoesNotContain(Log, l => l.Contains("NaN"));
    }

    [Fact]
    public void HudCursorAndMapFollowTheDolly()
    {
        Open(Three());
        Assert.Equal("Slide 1 of 3 - 1912CE", Txt("Hud/YouAreHere/Flag/Text"));
        // Only the open slide's 2D map marker is enabled.
        Assert.Equal("True,False,False", string.Join(",", Enumerable.Range(1, 3).Select(i => Slide(i).omMarker2d.enabled)));
        Run("key Space", "wait 1");
        Assert.StartsWith("Slide 2 of 3 - 19", Txt("Hud/YouAreHere/Flag/Text"));
        // Rome's slide lies at longitude 12, latitude 52, and the map centres on it.
        Assert.True(Vector2.Distance(new Vector2(12, 52), OnlineMaps.instance.position) < 0.01f);
        Assert.Equal(15, OnlineMaps.instance.zoom); // Rome's, on arrival
    }

    [Fact]
    public void TourWaitsEachSlidesPauseLapAfterLap()
    {
        Open(Xml(Fast + "<tour>true<pause>1</pause></tour>", S("A", Y(1950)), S("B", Y(1960))));
        Assert.Equal(Color.white, Check("Waypoints/Tour"));
        Run("wait 6");
        Assert.InRange(Nav.ShownCnt, 4, 7); // a slide about every 1.2 s, also after the first lap
        while (!Shown(Nav.PAGE)) Run("frames 1");
        int shown = Nav.ShownCnt;
        Run("key Space", "frames 2"); // during the pause: one slide on
        Assert.Equal(shown + 1, Nav.ShownCnt);
    }

    [Fact]
    public void ArrowsFlyUnlessTheNavFieldIsInUseAndTheViewClickResumes()
    {
        Open(Three(), "EditorPanelShow 1");
        // Holding the right arrow flies the dolly sideways, and Shift during that turns its yaw.
        Run("hold RightArrow", "frames 30", "hold LeftShift", "frames 10", "release LeftShift", "release RightArrow");
        float yaw = Dolly.localEulerAngles.y, x = Dolly.position.x;
        Assert.True(x > 5);
        Run("wait 2");
        // Over two seconds the yaw eases down by at least a degree but has not yet reached zero.
        Assert.InRange(Dolly.localEulerAngles.y, 0.1f, yaw - 1); // easing upright
        // While the path field has focus, the arrows do not fly. The view shows Paused instead.
        Run("click Canvas/Nav/Path", "hold RightArrow", "frames 10", "release RightArrow");
        Assert.True(On("Paused") && Dolly.position.x <= x);
        Run("click Dolly/PauseCube");
        Assert.False(On("Paused"));
        // Clicking into the editor's forms pauses the view again.
        Run("click Canvas/Editor/Forms");
        Assert.True(On("Paused"));
    }

    [Fact]
    public void ClickedMapPointIsKept()
    {
        Open(Three());
        Vector2 centre = OnlineMaps.instance.position;
        Run("click Canvas/Map/OnlineMaps");
        // The clicked map point is saved to the CoordsX and CoordsY prefs.
        Assert.True(Vector2.Distance(centre, new Vector2(PlayerPrefs.GetFloat("CoordsX"), PlayerPrefs.GetFloat("CoordsY"))) < 0.01f);
        Run("scene Arial");
        // Another scene's map opens centred on the saved point.
        Assert.True(Vector2.Distance(centre, Find("Canvas/Map").GetComponent<OnlineMaps>().position) < 0.01f);
    }

    [Fact]
    public void SkyLoadsTheResourceAndTheTypedSky()
    {
        Open(Three(), "EditorPanelShow 1");
        Material sky = Find("Sky").GetComponent<CanvasSkyController>().skyMaterial;
        // go loads the sky resource into _Tex.
        Run("set Sky CanvasSkyController.go true");
        Assert.NotNull(sky.GetTexture("_Tex"));
        sky.SetTexture("_Tex", null);
        // Typing a sky name in the How form loads it as a Cubemap.
        Run("click Canvas/Editor/Tabs/How", "type Canvas/Editor/Forms/How/Sky stars");
        Assert.IsType<Cubemap>(sky.GetTexture("_Tex"));
    }

    [Fact]
    public void FogSkyboxShadersAndRainmakerOverrides()
    {
        // The prefs turn on fog with a given colour, use the sky material as skybox, and set a bg
        // shader for every slide.
        Open(Three(Fast + "<RenderSettings><skyBox/><fog color=\"(0.5,0.5,0.5,1)\"/></RenderSettings><bg_shader>Unlit/Texture</bg_shader>"));
        Assert.True(RenderSettings.fog && RenderSettings.fogColor == new Color(0.5f, 0.5f, 0.5f, 1));
        Assert.Same(Find("Sky").GetComponent<CanvasSkyController>().skyMaterial, RenderSettings.skybox);
        Assert.Equal("Unlit/Texture", Slide(1).bgRenderer.sharedMaterial.shader.name);
        // Rome's own fg_shader overrides the default.
        Assert.Equal("Unlit/Color", Slide(2).fgRenderer.sharedMaterial.shader.name);
        var rain = Slide(2).Rainmaker.GetComponent<Rainmaker>();
        Run("key Space", "wait 1");
        // Arriving at Rome turns its rainmaker on in the heavy style. Leaving for Athens turns it
        // off.
        Assert.True(rain.enabled && rain.style == "heavy");
        Run("key Space", "wait 1");
        Assert.False(rain.enabled);
    }

    [Fact]
    public void DateLabelsFadeNearTheDolly()
    {
        Open(Three());
        var alphas = Find("WorldGrid").GetComponentsInChildren<ObeliskDistanceMarker>().Select(m => m.label.color.a).ToList();
        // Labels near the dolly are faded, while others stay fully opaque.
        Assert.True(alphas.Contains(1) && alphas.Any(a => a < 1));
    }

    [Fact]
    public void MenusOpenOnPressFollowThePointerAndCloseOnChoice()
    {
        Open(Three());
        Assert.False(On("Menu/View/Editor"));
        Run("click Canvas/Menu/View/Header");
        Assert.True(On("Menu/View/Editor"));
        // Skips the header and moves over each item in turn. Each hovered item must take the hover
        // colour.
        foreach (Transform item in Find("Canvas/Menu/View").transform.Cast<Transform>().Skip(1))
        {
            Run(MouseOn("Canvas/Menu/View/" + item.name)); // down the drop-down, drawn over the nav bar and panels
            Assert.Equal(Find("Canvas/Menu").GetComponent<CanvasMenuManager>().hover, item.GetComponent<Image>().color);
        }
        Run(MouseOn("Canvas/Menu/View/Header"), MouseOn("Canvas/Menu/Window/Header"));
        // Moving from one header to another opens the other menu and closes the first.
        Assert.True(On("Menu/Window/Tour") && !On("Menu/View/Editor"));
        Run(MouseOn("Canvas/Menu/Window/Tour"), "click Canvas/Menu/Window/Tour");
        // Choosing an item runs it and closes its menu.
        Assert.True(Nav.autoTour && !On("Menu/Window/Tour"));
    }

    [Fact]
    public void ViewMenuShowsAndHidesPanels()
    {
        Open(Three(), "EditorPanelWidth 500");
        Assert.False(On("Editor"));
        Choose("View", "Editor");
        // Showing the editor applies its saved width and saves the shown flag.
        Assert.True(On("Editor") && R("Editor").sizeDelta.x == 500 && PlayerPrefs.GetInt("EditorPanelShow") == 1);
        Choose("View", "Hud");
        Assert.False(On("Hud"));
        Choose("View", "Address");
        Assert.False(On("Nav"));
        // With Address hidden, its check mark turns clear.
        Assert.Equal(Color.clear, Check("View/Address"));
        Run("key Space", "wait 1"); // the nav manager still pages with its bar hidden
        Assert.True(Nav.PAGE == 2 && Shown(2));
    }

    [Fact]
    public void WindowAndWaypointsMenus()
    {
        Open(Three());
        Choose("Waypoints", "Tour");
        Assert.True(Nav.autoTour && Check("Waypoints/Tour") == Color.white);
        Run("wait 4");
        // Tour is on when chosen, and four seconds cover two moves, from slide 1 to slide 3.
        Assert.Equal(3, Nav.PAGE); // on at once, then after slide 2's pause
        Choose("Window", "Tour");
        // Window/Tour switches the tour off again.
        Assert.Equal(Color.clear, Check("Waypoints/Tour"));
        Choose("View", "Address"); // New loads through the nav manager, also with its bar hidden
        Choose("Window", "New");
        Run("wait 1");
        Assert.True(Nav.waypoints.Count == 1 && Shown(1));
        Choose("Window", "Desktop");
        Assert.Equal("Desktop", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The path pref now ends with the new timeline file in Downloads.
        Assert.EndsWith("/Users/bramevik/Downloads/NEWTIMELINE.xml", PlayerPrefs.GetString("path"));
    }

    [Fact]
    public void MarkersMenuListsSlidesAndBoldsTheChosenOne()
    {
        Open(Three());
        Run("click Canvas/Menu/Markers/Header");
        // Marker items are numbered from 0, so M_1 is the second slide, Rome.
        Assert.EndsWith(" - Rome", Txt("Menu/Markers/M_1/Text"));
        Run("click Canvas/Menu/Markers/M_1");
        // Only the chosen marker's text is bold.
        Assert.Equal("Normal,Bold,Normal", string.Join(",", Find("Canvas/Menu/Markers").GetComponentsInChildren<TMP_Text>(true).Skip(1).Select(t => t.fontStyle)));
    }

    [Fact]
    public void HandlesResizePanelsAndKeepTheSizes()
    {
        Open(Three(), "EditorPanelShow 1");
        float console = R("Console").sizeDelta.y, hud = R("Hud").sizeDelta.y, map = R("Map").sizeDelta.x;
        Run("drag Canvas/Console/Resize 0 50", "drag Canvas/Hud/Resize 0 40", "drag Canvas/Map/Resize -60 0", "drag Canvas/Editor/Resize 30 0");
        // Dragging the console handle up 50 grows its height by 50, which is also saved to the
        // pref.
        Assert.Equal(console + 50, PlayerPrefs.GetInt("ConsolePanelHeight"));
        Assert.Equal(console + 50, R("Console").sizeDelta.y);
        // The HUD texture is rebuilt at the new HUD height.
        Assert.Equal(hud + 40, Nav.hudRawImage.texture.height);
        Assert.Equal(hud + 40, R("Map").offsetMin.y); // the map re-laid out above the HUD
        // A 60-unit drag left widens the map by 60.
        Assert.Equal(map + 60, PlayerPrefs.GetInt("MapPanelWidth"));
        Assert.Equal(R("Editor").sizeDelta.x, PlayerPrefs.GetInt("EditorPanelWidth"));
    }

    [Fact]
    public void StylesItemsByKindAndRefreshRestyles()
    {
        Open(Three());
        // Style items in hierarchy order, each tagged with its kind.
        Assert.Equal("button,input,button,button,label,trayH,bg", string.Join(",", Find("Canvas").GetComponentsInChildren<CanvasStyleItem>(true).Select(i => i.type)));
        Assert.Equal(Find("Canvas").GetComponent<CanvasStyleManager>().btnBgNormal, Find("Canvas/Nav/Go").GetComponent<Image>().color);
        // Changing a style colour and setting refresh restyles items that are already drawn.
        Run("set Canvas CanvasStyleManager.btnBgNormal (1,0,0)", "set Canvas CanvasStyleManager.refresh true");
        Assert.Equal(Color.red, Find("Canvas/Nav/Go").GetComponent<Image>().color);
    }

    [Theory]
    [InlineData(47, "tic")]
    [InlineData(500_000_000, "")] // 50 s: no unit fits
    public void ShortTimelinesLoad(long range, string units)
    {
        Open(Xml(Fast, S("A", Y(2000)), S("B", Y(2000) + range)));
        Assert.Equal(2, Nav.waypoints.Count);
        Assert.Equal(units, Nav.units);
    }

    [Fact]
    public void DecadeRangeRoundsOutToWholeDecades()
    {
        Open(Xml(Fast, S("A", Y(1903)), S("B", Y(1987))));
        // A range from 1903 to 1987 is widened to whole decades, 1900 to 1990, in "dec" units.
        Assert.Equal("dec 1900 1990", $"{Nav.units} {new DateTime(Nav.timeline_from).Year} {new DateTime(Nav.timeline_till).Year}");
    }
}
