// Scene "Timeline": a timeline file as obelisks on a terrain, with HUD, map, sky, menu bar, editor and panels (DESIGN.md "Scenes").
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static void Timeline()
        {
            if (Resources.Loader != (Func<string, Type, UnityEngine.Object>)BlankArt) { s_Shipped = Resources.Loader; Resources.Loader = BlankArt; }
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var terrain = new GameObject("Terrain").AddComponent<Terrain>();
            terrain.gameObject.AddComponent<TerrainCollider>();
            terrain.terrainData.heightmapResolution = 513; // SetHudCursor reads the terrain's z range from it
            var hills = new float[513, 513];
            for (int y = 0; y < 513; y++) for (int x = 0; x < 513; x++) hills[y, x] = 0.02f + 0.01f * Mathf.Sin(x * 0.05f) * Mathf.Cos(y * 0.07f);
            terrain.terrainData.SetHeights(0, 0, hills);

            var dolly = new GameObject("Dolly") { tag = "MainCamera" };
            dolly.AddComponent<Camera>();
            var follow = dolly.AddComponent<FollowTerrain>();
            follow.myTerra = terrain;
            follow.controlPosition = follow.controlZoom = true;
            var cube = new GameObject("PauseCube");
            cube.transform.SetParent(dolly.transform, false);
            cube.transform.localPosition = new Vector3(0, 0, 2);
            cube.transform.localScale = new Vector3(4, 3, 0.1f);
            cube.AddComponent<BoxCollider>();
            var pause = cube.AddComponent<PauseCube>();
            pause.followTer = follow;

            Transform waypoints = new GameObject("Waypoints").transform;
            Transform worldGrid = new GameObject("WorldGrid").transform;
            var sky = new GameObject("Sky").AddComponent<CanvasSkyController>();
            sky.skyMaterial = new Material(Shader.Find("Skybox/Cubemap"));

            GameObject canvas = Canvas();
            var style = canvas.AddComponent<CanvasStyleManager>();
            style.btnBgNormal = new Color(0.2f, 0.2f, 0.3f); style.btnTextNormal = Color.white;
            style.inpBgNormal = Color.white; style.inpTextNormal = Color.black;
            style.labBgNormal = new Color(0.1f, 0.1f, 0.2f); style.labTextNormal = Color.gray;
            style.menBgActive = new Color(0.3f, 0.3f, 0.4f);

            GameObject menuBar = Bar("Menu", canvas.transform, 42, 0);
            menuBar.AddComponent<Image>();
            var menu = menuBar.AddComponent<CanvasMenuManager>();
            menu.normal = new Color(0.15f, 0.15f, 0.2f); menu.hover = new Color(0.3f, 0.3f, 0.5f); menu.active = new Color(0.5f, 0.5f, 0.8f);
            menu.background = Color.black; menu.text_color1 = Color.white;
            menu.followTer = follow;
            GameObject view = Menu(menu, "View", 0, "Editor", "Map", "Hud", "Console", "Address");
            GameObject window = Menu(menu, "Window", 120, "New", "Desktop", "Sheets", "Reload", "Resize", "Tour", "Exit");
            GameObject wayMenu = Menu(menu, "Waypoints", 240, "Tour", "Arial");
            GameObject markers = Menu(menu, "Markers", 360);
            // Their handlers start before the nav loads (Start runs in the order components were made):
            // the View menu sizes the panels first and the Markers menu clears its tray first.
            var viewMenu = view.AddComponent<cmViewMenu>();
            var windowMenu = window.AddComponent<cmWindowMenu>();
            var waypointMenu = wayMenu.AddComponent<cmWaypointMenu>();
            var markerMenu = markers.AddComponent<cmMarkerMenu>();

            GameObject navBar = Bar("Nav", canvas.transform, 34, -34);
            navBar.AddComponent<Image>();
            var nav = navBar.AddComponent<CanvasNavManager>();
            GameObject prev = StyledButton("Prev", navBar.transform, "<");
            TMP_InputField path = Input("Path", navBar.transform, 800, 34);
            path.placeholder = Text("Placeholder", path.transform, "path or url", 800, 34);
            path.gameObject.AddComponent<CanvasStyleItem>();
            At(path.gameObject, -200, 0);
            GameObject go = At(StyledButton("Go", navBar.transform, "Go"), 300, 0);
            GameObject next = At(StyledButton("Next", navBar.transform, ">"), 450, 0);
            At(prev, -700, 0);
            On(path.onSelect, nav, "OnSelect");
            On(path.onDeselect, nav, "OnDeselect");
            On(go.GetComponent<Button>().onClick, nav, "GoBtn");
            On(prev.GetComponent<Button>().onClick, nav, "onPrvClick");
            On(next.GetComponent<Button>().onClick, nav, "onNxtClick");

            var editor = Panel<CanvasEditorManager>("Editor", canvas.transform, new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 0.5f), 400);
            var map = Panel<CanvasMapManager>("Map", canvas.transform, new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 0.5f), 400);
            var hud = Panel<CanvasHudManager>("Hud", canvas.transform, Vector2.zero, new Vector2(1, 0), new Vector2(0.5f, 0), 60);
            var console = Panel<CanvasConsoleManager>("Console", canvas.transform, Vector2.zero, new Vector2(1, 0), new Vector2(0.5f, 0), 100);
            GameObject paused = UI("Paused", canvas.transform, 120, 30, typeof(Image));
            paused.SetActive(false);
            var resizeBg = (RectTransform)UI("ResizeBg", canvas.transform, 0, 0, typeof(Image)).transform;
            var windows = UI("Windows", canvas.transform, 0, 0).AddComponent<CanvasWindowManager>();

            // The map: the OnlineMaps image with its control and markers, and its left-edge handle.
            GameObject mapImage = UI("OnlineMaps", map.transform, 400, 400, typeof(RawImage), typeof(OnlineMaps), typeof(OnlineMapsControlBase), typeof(OnlineMapsMarkerManager));
            map.followTer = follow; map.onlineMaps = mapImage; map.mapImage = mapImage; map.map = mapImage.GetComponent<OnlineMaps>();
            map.menu = (RectTransform)menuBar.transform; map.nav = (RectTransform)navBar.transform; map.hud = (RectTransform)hud.transform;
            var mapHandle = Handle<cmResizeMap>(map.transform, new Vector2(0, 0), new Vector2(0, 1));
            mapHandle.manager = menu; mapHandle.map = map; mapHandle.editor = editor; mapHandle.panelX = (RectTransform)map.transform; mapHandle.bg = resizeBg; mapHandle.mapImage = mapImage;
            map.mapResizer = mapHandle;

            // The HUD: histogram, date grid lines, the "you are here" cursor and its top-edge handle.
            Stretch(UI("Histogram", hud.transform, 0, 0, typeof(RawImage)));
            nav.hudRawImage = hud.transform.Find("Histogram").GetComponent<RawImage>();
            hud.gridTray = Stretch(UI("Grid", hud.transform, 0, 0)).transform;
            GameObject line = UI("GridLine", null, 2, 60, typeof(Image));
            ((RectTransform)line.transform).anchorMin = ((RectTransform)line.transform).anchorMax = new Vector2(0, 0.5f); // placed from the left edge
            Text("Text", UI("Label", line.transform, 80, 20).transform, "", 80, 20);
            hud.GridLine = Prefab(line);
            GameObject here = UI("YouAreHere", hud.transform, 2, 60, typeof(Image));
            hud.YouAreHereRectTransform = (RectTransform)here.transform;
            hud.YouAreHereRectTransform.anchorMin = hud.YouAreHereRectTransform.anchorMax = new Vector2(0, 0.5f);
            hud.YouAreHereText = Text("Text", UI("Flag", here.transform, 300, 24, typeof(Image)).transform, "", 300, 24);
            hud.nav = nav; hud.followTer = follow;
            var hudHandle = Handle<cmResizeHud>(hud.transform, new Vector2(0, 1), new Vector2(1, 1));
            hudHandle.manager = menu; hudHandle.map = map; hudHandle.editor = editor; hudHandle.nav = nav; hudHandle.panelY = (RectTransform)hud.transform; hudHandle.bg = resizeBg; hudHandle.sizeMin = 17;
            hud.hudResizer = hudHandle;

            var consoleHandle = Handle<cmResizeConsole>(console.transform, new Vector2(0, 1), new Vector2(1, 1));
            consoleHandle.manager = menu; consoleHandle.map = map; consoleHandle.editor = editor; consoleHandle.nav = nav; consoleHandle.panelY = (RectTransform)console.transform; consoleHandle.bg = resizeBg; consoleHandle.sizeMin = 17;

            TimelineEditor(editor, nav, menu, style, (RectTransform)menuBar.transform, (RectTransform)navBar.transform, (RectTransform)hud.transform, map, resizeBg, follow);

            // The menus' handlers, on the drop-downs their items report to.
            viewMenu.style = style; viewMenu.EditorPanel = editor.gameObject; viewMenu.MapPanel = map.gameObject; viewMenu.HudPanel = hud.gameObject;
            viewMenu.NavPanel = navBar; viewMenu.MenuPanel = menuBar; viewMenu.ConsolePanel = console.gameObject;
            viewMenu.EditorPanelMenu = view.transform.Find("Editor").gameObject; viewMenu.MapPanelMenu = view.transform.Find("Map").gameObject;
            viewMenu.HudPanelMenu = view.transform.Find("Hud").gameObject; viewMenu.ConsolePanelMenu = view.transform.Find("Console").gameObject;
            view.transform.Find("Address/Check").GetComponent<Image>().color = Color.white;
            windowMenu.nav = nav; waypointMenu.nav = nav;
            markerMenu.markerTray = markers.transform;
            markerMenu.canvasMenuItemPrefab = Prefab(MenuItem(null, null, "M"));
            menu.hud = hud; menu.nav = nav; menu.map = map; menu.edi = editor;

            nav.sky = sky; nav.path = path; nav.inputText = path.textComponent; nav.goBtn = go;
            nav.menu = menu; nav.style = style; nav.hud = hud; nav.editor = editor; nav.map = map; nav.markerMenu = markerMenu;
            nav.myTerra = terrain; nav.waypoints_transform = waypoints; nav.dolly = dolly; nav.followTer = follow;
            nav.windowManager = windows; nav.WaypointsMenuTourCheck = wayMenu.transform.Find("Tour/Check").GetComponent<Image>();
            nav.skyBoxMaterial = sky.skyMaterial; nav.WorldGridTray = worldGrid;
            nav.obelisk = ObeliskPrefab();
            GameObject marker = new GameObject("WorldGridMarker");
            var distance = marker.AddComponent<ObeliskDistanceMarker>();
            distance.label = Text("Label", marker.transform, "", 200, 40);
            nav.WorldGridPrefab = Prefab(marker);
            pause.nav = nav;
            follow.hud = hud; follow.map = map; follow.nav = nav; follow.edi = editor; follow.PausedObject = paused;
        }

        /// <summary>Resources.Load: what the player ships, else blank placeholder art (the skies' cubemaps, textures).</summary>
        static UnityEngine.Object BlankArt(string name, Type t) => s_Shipped?.Invoke(name, t)
            ?? (t == typeof(Texture2D) ? new Texture2D(4, 4) : t.IsAssignableFrom(typeof(Cubemap)) ? new Cubemap(4, TextureFormat.RGBA32, false) : null);
        static Func<string, Type, UnityEngine.Object> s_Shipped;

        /// <summary>A bar across the top of the screen.</summary>
        static GameObject Bar(string name, Transform parent, float height, float y)
        {
            GameObject bar = UI(name, parent, 0, height);
            var rt = (RectTransform)bar.transform;
            rt.anchorMin = new Vector2(0, 1); rt.anchorMax = Vector2.one; rt.pivot = new Vector2(0.5f, 1); rt.anchoredPosition = new Vector2(0, y);
            return bar;
        }

        static T Panel<T>(string name, Transform parent, Vector2 min, Vector2 max, Vector2 pivot, float size) where T : Component
        {
            GameObject panel = UI(name, parent, 0, 0, typeof(Image));
            var rt = (RectTransform)panel.transform;
            rt.anchorMin = min; rt.anchorMax = max; rt.pivot = pivot;
            rt.sizeDelta = min.x == max.x ? new Vector2(size, 0) : new Vector2(0, size);
            return panel.AddComponent<T>();
        }

        /// <summary>A resize handle along one edge of its panel.</summary>
        static T Handle<T>(Transform panel, Vector2 min, Vector2 max) where T : Component
        {
            GameObject h = UI("Resize", panel, 21, 21, typeof(Image));
            var rt = (RectTransform)h.transform;
            rt.anchorMin = min; rt.anchorMax = max; rt.sizeDelta = min.x == max.x ? new Vector2(21, 0) : new Vector2(0, 21);
            return h.AddComponent<T>();
        }

        /// <summary>A button styled by CanvasStyleManager: its label is a legacy Text.</summary>
        static GameObject StyledButton(string name, Transform parent, string label)
        {
            GameObject b = UI(name, parent, 100, 34, typeof(Image), typeof(Button));
            UI("Text", b.transform, 100, 34, typeof(Text)).GetComponent<Text>().text = label;
            b.AddComponent<CanvasStyleItem>();
            return b;
        }

        /// <summary>A drop-down: child 0 the header, then one item per name.</summary>
        static GameObject Menu(CanvasMenuManager manager, string name, float x, params string[] items)
        {
            GameObject m = At(UI(name, manager.transform, 120, 42), x - Screen.width / 2f + 60, 0);
            var controller = m.AddComponent<CanvasMenuController>();
            controller.manager = manager;
            Text("Text", UI("Header", m.transform, 120, 42, typeof(Image)).transform, name, 120, 42);
            for (int i = 0; i < items.Length; i++) At(MenuItem(controller, m.transform, items[i]), 60, -42 * (i + 1));
            return m;
        }

        static GameObject MenuItem(CanvasMenuController controller, Transform parent, string name)
        {
            GameObject item = UI(name, parent, 240, 42, typeof(Image), typeof(CanvasMenuBtnController));
            item.GetComponent<CanvasMenuBtnController>().canvasMenuController = controller;
            Text("Text", item.transform, name, 200, 42);
            UI("Check", item.transform, 20, 20, typeof(Image)).GetComponent<Image>().color = Color.clear;
            return item;
        }

        /// <summary>The obelisk a slide stands on: the slide's layers, light, media and progress bar, and its inscription.</summary>
        static GameObject ObeliskPrefab()
        {
            var mat = new Material(Shader.Find("Standard"));
            GameObject Part(string name, Transform parent, bool renderer = true)
            {
                var p = new GameObject(name);
                p.transform.SetParent(parent, false);
                if (renderer) p.AddComponent<MeshRenderer>().sharedMaterial = mat;
                return p;
            }
            GameObject root = Part("Obelisk", null);
            var obelisk = root.AddComponent<Obelisk>();
            GameObject slider = Part("Slider", root.transform, false);
            obelisk.Slider = slider;
            var slide = slider.AddComponent<SlideController>();
            slide.pLight = Part("Light", slider.transform, false).AddComponent<Light>();
            slide.aSource = Part("Audio", slider.transform, false).AddComponent<AudioSource>();
            GameObject video = Part("Video", slider.transform, false);
            slide.vPlayer = video.AddComponent<UnityEngine.Video.VideoPlayer>();
            slide.vPlayer.targetTexture = new RenderTexture(16, 9, 0);
            Part("Mp3", video.transform).SetActive(false);
            slide.Rainmaker = Part("Rainmaker", slider.transform, false);
            slide.Rainmaker.AddComponent<Rainmaker>().enabled = false;
            slide.ShadowTray = Part("ShadowTray", slider.transform, false);
            slide.bgRenderer = Part("Bg", slider.transform).GetComponent<Renderer>();
            slide.fgRenderer = Part("Fg", slider.transform).GetComponent<Renderer>();
            slide.fg2Renderer = Part("Fg2", slider.transform).GetComponent<Renderer>();
            slide.textObject = UI("Title", slider.transform, 192, 108, typeof(TextMeshPro));
            slide.caption = Part("Caption", slider.transform, false);
            slide.captionPlane = Part("Plane", slide.caption.transform);
            slide.textObject2 = UI("Text", slide.caption.transform, 192, 108, typeof(TextMeshPro));
            GameObject progress = Part("Progress", slider.transform, false);
            slide.progressRenderer = Part("Bar", progress.transform).GetComponent<Renderer>();

            GameObject inscription = Part("Inscription", root.transform, false);
            obelisk.inscription = inscription;
            var year = inscription.AddComponent<ObeliskYear>();
            year.year_material = mat;
            year.destinationTransform = Part("Year", inscription.transform, false).transform;
            year.shadowTray = Part("Shadow", inscription.transform, false).transform;
            // Glyphs 0-9, A-Z, space, backslash, slash, colon, comma (blank art).
            string glyphs = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ \\/:,";
            year.numbers = new GameObject[glyphs.Length];
            for (int i = 0; i < glyphs.Length; i++)
            {
                GameObject g = Part("glyph " + glyphs[i], null);
                g.transform.localScale = new Vector3(0.8f, 1, 0.2f);
                year.numbers[i] = Prefab(g);
            }
            return Prefab(root);
        }
    }
}

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The editor panel with the fields it fills when a slide is shown (its own jobs: the editor issue).</summary>
        static void TimelineEditor(CanvasEditorManager editor, CanvasNavManager nav, CanvasMenuManager menu, CanvasStyleManager style,
            RectTransform menuBar, RectTransform navBar, RectTransform hud, CanvasMapManager map, RectTransform resizeBg, FollowTerrain follow)
        {
            editor.nav = nav; editor.manager = menu; editor.path = nav.path;
            editor.menuRectTransform = menuBar; editor.navRectTransform = navBar; editor.hud = hud;
            editor.map = map.map; editor.followTer = follow;
            var handle = Handle<cmResizeEditor>(editor.transform, new Vector2(1, 0), new Vector2(1, 1));
            handle.manager = menu; handle.editor = editor; handle.map = map; handle.panelX = (RectTransform)editor.transform; handle.bg = resizeBg;
            editor.editorResizer = handle;
            Transform e = editor.transform;

            // Styled items of each kind: a label, the forms' background, the tab bar.
            GameObject label = UI("Title", e, 400, 34, typeof(Image), typeof(CanvasStyleItem));
            Text("Text", label.transform, "Slide", 400, 34);
            GameObject tabs = UI("Tabs", e, 400, 42, typeof(Image), typeof(HorizontalLayoutGroup));
            foreach (string tab in new[] { "Xml", "Who", "What", "When", "Where", "How" }) Button(tab, tabs.transform, tab, 60, 42);
            tabs.AddComponent<CanvasStyleItem>();
            editor.formsMenu = tabs;
            GameObject forms = UI("Forms", e, 400, 900, typeof(Image));
            Transform Form(string name) => UI(name, forms.transform, 400, 900).transform;
            Transform xml = Form("Xml"), who = Form("Who"), what = Form("What"), when = Form("When"), where = Form("Where"), how = Form("How");
            forms.AddComponent<CanvasStyleItem>();
            forms.AddComponent<FormButtonEvent>().nav = nav; // pressing the editor pauses the keys' flight and paging

            editor.XmlSlideInput = Input("Slide", xml, 400, 800);
            editor.WhoTitleInput = Input("Title", who); editor.WhoEmailInput = Input("Email", who);
            editor.WhoCreatedInput = Input("Created", who); editor.WhoModifiedInput = Input("Modified", who);
            editor.WhatTitleInput = Input("Title", what); editor.WhatBodyInput = Input("Body", what);
            editor.WhatBgInput = Input("Bg", what); editor.WhatFgInput = Input("Fg", what); editor.WhatFg2Input = Input("Fg2", what);
            editor.WhenTitleInput = Input("Title", when); editor.WhenTicksInput = Input("Ticks", when); editor.WhenLocalInput = Input("Local", when);
            editor.WhereTitleInput = Input("Title", where); editor.WhereLookupInput = Input("Lookup", where);
            editor.WhereLatitudeInput = Input("Latitude", where); editor.WhereLongitudeInput = Input("Longitude", where);
            editor.WhereZoomInput = Input("Zoom", where);
            editor.WhereZoomSlider = UI("ZoomSlider", where, 200, 20, typeof(Slider)).GetComponent<Slider>();
            editor.WhereZoomSlider.minValue = 1; editor.WhereZoomSlider.maxValue = 20;
            editor.HowSkyInput = Input("Sky", how); editor.HowCustomInput = Input("Custom", how); editor.HowDefaultInput = Input("Default", how);
            var skyField = editor.HowSkyInput.gameObject.AddComponent<FormInputFieldManager>();
            skyField.editor = editor; skyField.xmlAddress = "how/sky";
            On(editor.HowSkyInput.onEndEdit, skyField, "OnEndEdit");
            editor.SaveButton = Button("Save", e, "Save").gameObject;

            // The calendar: the date fields, BC/AD, time drop-downs, month and day buttons and six week rows.
            Transform cal = UI("Calendar", when, 400, 400).transform;
            editor.CalBCInput = Input("BC", cal).gameObject; editor.CalYYYYInput = Input("YYYY", cal).gameObject;
            editor.CalMMInput = Input("MM", cal).gameObject; editor.CalDDInput = Input("DD", cal).gameObject;
            editor.CalBCButtonOn = Button("BCOn", cal, "BC").gameObject; editor.CalBCButtonOff = Button("BCOff", cal, "AD").gameObject;
            GameObject Select(string name, int n)
            {
                var d = UI(name, cal, 60, 30, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
                for (int i = 0; i < n; i++) d.options.Add(new TMP_Dropdown.OptionData(i.ToString("00")));
                return d.gameObject;
            }
            editor.CalHourSelect = Select("Hour", 24); editor.CalMinuteSelect = Select("Minute", 60); editor.CalSecondSelect = Select("Second", 60);
            Transform months = UI("Months", cal, 400, 60).transform;
            foreach (string m in "Jan,Feb,Mar,Apr,May,Jun,Jul,Aug,Sep,Oct,Nov,Dec".Split(',')) editor.CalMMButtons.Add(Button(m, months, m, 30, 30).gameObject);
            editor.CalGridHolder = UI("Days", cal, 0, 0);
            for (int d = 1; d <= 31; d++) editor.CalDDButtons.Add(Button(d.ToString(), editor.CalGridHolder.transform, d.ToString(), 30, 30).gameObject);
            editor.CalGrid = UI("Grid", cal, 210, 180, typeof(VerticalLayoutGroup));
            for (int w = 0; w < 6; w++) UI("Week" + w, editor.CalGrid.transform, 210, 30, typeof(HorizontalLayoutGroup));
            editor.CalGridSpace = Prefab(UI("Space", null, 30, 30));
        }
    }
}
