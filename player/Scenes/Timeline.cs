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
        /// <summary>
        /// Builds the Timeline scene in one pass. It sets up art loading and the event system, then
        /// the terrain and camera dolly, and then the canvas with its style, menus, nav bar and
        /// panels. The map, HUD, console and editor follow, and last come the references that the
        /// nav manager, menus and FollowTerrain hold to each other.
        /// </summary>
        static void Timeline()
        {
            // Resources.Loader is pointed at BlankArt, and the loader it replaces is kept in
            // s_Shipped. The check stops a second Timeline build from storing BlankArt itself as
            // the shipped loader, which would make BlankArt call itself without end.
            if (Resources.Loader != (Func<string, Type, UnityEngine.Object>)BlankArt) { s_Shipped = Resources.Loader; Resources.Loader = BlankArt; }
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var terrain = new GameObject("Terrain").AddComponent<Terrain>();
            terrain.gameObject.AddComponent<TerrainCollider>();
            terrain.terrainData.heightmapResolution = 513; // SetHudCursor reads the terrain's z range from it
            // The height array covers the whole 513 by 513 heightmap, written from corner (0, 0).
            var hills = new float[513, 513];
            // Heights are fractions of the terrain's height: 0.02 plus a ripple of at most 0.01,
            // so every sample lies between 0.01 and 0.03. At x 0 the sine is 0 and the height is
            // exactly 0.02.
            for (int y = 0; y < 513; y++) for (int x = 0; x < 513; x++) hills[y, x] = 0.02f + 0.01f * Mathf.Sin(x * 0.05f) * Mathf.Cos(y * 0.07f);
            terrain.terrainData.SetHeights(0, 0, hills);

            // Here the dolly itself carries the Camera and the MainCamera tag, so Camera.main
            // finds the dolly.
            var dolly = new GameObject("Dolly") { tag = "MainCamera" };
            dolly.AddComponent<Camera>();
            var follow = dolly.AddComponent<FollowTerrain>();
            follow.myTerra = terrain;
            follow.controlPosition = follow.controlZoom = true;
            // PauseCube is a 4 by 3 by 0.1 box collider held 2 units in front of the camera. It
            // gets no renderer, so raycasts can hit it but it is never drawn.
            var cube = new GameObject("PauseCube");
            cube.transform.SetParent(dolly.transform, false);
            cube.transform.localPosition = new Vector3(0, 0, 2);
            cube.transform.localScale = new Vector3(4, 3, 0.1f);
            cube.AddComponent<BoxCollider>();
            var pause = cube.AddComponent<PauseCube>();
            pause.followTer = follow;

            // These are empty parents, handed to the nav manager below as the trays for waypoints
            // and world grid markers.
            Transform waypoints = new GameObject("Waypoints").transform;
            Transform worldGrid = new GameObject("WorldGrid").transform;
            var sky = new GameObject("Sky").AddComponent<CanvasSkyController>();
            // The nav manager later gets this same material instance as skyBoxMaterial.
            sky.skyMaterial = new Material(Shader.Find("Skybox/Cubemap"));

            GameObject canvas = Canvas();
            // The style manager sits on the canvas itself and holds the button, input, label and
            // active-menu colours; the tab colours are added to it in EditorJobs.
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
            // The headers at 0, 120, 240 and 360 sit side by side, 120 wide each. Markers is made
            // with no items and is given to cmMarkerMenu below as its tray, together with an item
            // template.
            GameObject view = Menu(menu, "View", 0, "Editor", "Map", "Hud", "Console", "Address");
            GameObject window = Menu(menu, "Window", 120, "New", "Desktop", "Sheets", "Reload", "Resize", "Tour", "Exit");
            GameObject wayMenu = Menu(menu, "Waypoints", 240, "Tour", "Arial");
            GameObject markers = Menu(menu, "Markers", 360);
            // Their handlers start before the nav loads (Start runs in the order components were made):
            // the View menu sizes the panels first and the Markers menu clears its tray first.
            var viewMenu = view.AddComponent<cmViewMenu>();
            // Each handler sits on the drop-down whose items it serves and gets its references
            // once the nav manager exists.
            var windowMenu = window.AddComponent<cmWindowMenu>();
            var waypointMenu = wayMenu.AddComponent<cmWaypointMenu>();
            var markerMenu = markers.AddComponent<cmMarkerMenu>();

            GameObject navBar = Bar("Nav", canvas.transform, 34, -42);
            navBar.AddComponent<Image>();
            // The nav manager beside its bar, which View > Address hides: it pages and loads with the bar hidden.
            var nav = UI("Navigator", canvas.transform, 0, 0).AddComponent<CanvasNavManager>();
            // Prev is made first but placed last, at -700. That is left of the 800-wide path at
            // -200, with Go at 300 and Next at 450.
            GameObject prev = StyledButton("Prev", navBar.transform, "<");
            TMP_InputField path = Input("Path", navBar.transform, 800, 34);
            // TMP_InputField shows the placeholder text while the field is empty.
            path.placeholder = Text("Placeholder", path.transform, "path or url", 800, 34);
            path.gameObject.AddComponent<CanvasStyleItem>();
            At(path.gameObject, -200, 0);
            GameObject go = At(StyledButton("Go", navBar.transform, "Go"), 300, 0);
            GameObject next = At(StyledButton("Next", navBar.transform, ">"), 450, 0);
            At(prev, -700, 0);
            // All five nav bar handlers go to the manager on Navigator and are named by string
            // literals, which the compiler does not check.
            On(path.onSelect, nav, "OnSelect");
            On(path.onDeselect, nav, "OnDeselect");
            On(go.GetComponent<Button>().onClick, nav, "GoBtn");
            On(prev.GetComponent<Button>().onClick, nav, "onPrvClick");
            On(next.GetComponent<Button>().onClick, nav, "onNxtClick");

            // Panel's size is a width when both anchors share an x, as for the editor and map, 400
            // each at the left and right edges. Otherwise it is a height, as for the HUD at 60 and
            // the console at 100, both along the bottom.
            var editor = Panel<CanvasEditorManager>("Editor", canvas.transform, new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 0.5f), 400);
            var map = Panel<CanvasMapManager>("Map", canvas.transform, new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 0.5f), 400);
            var hud = Panel<CanvasHudManager>("Hud", canvas.transform, Vector2.zero, new Vector2(1, 0), new Vector2(0.5f, 0), 60);
            var console = Panel<CanvasConsoleManager>("Console", canvas.transform, Vector2.zero, new Vector2(1, 0), new Vector2(0.5f, 0), 100);
            // The paused label starts hidden and is handed to FollowTerrain as PausedObject below.
            GameObject paused = UI("Paused", canvas.transform, 120, 30, typeof(Image));
            paused.SetActive(false);
            // A single ResizeBg under the canvas is shared by all four resize handles: map, HUD,
            // console and editor.
            var resizeBg = (RectTransform)UI("ResizeBg", canvas.transform, 0, 0, typeof(Image)).transform;
            var windows = UI("Windows", canvas.transform, 0, 0).AddComponent<CanvasWindowManager>();

            // The map: the OnlineMaps image with its control and markers, and its left-edge handle.
            GameObject mapImage = UI("OnlineMaps", map.transform, 400, 400, typeof(RawImage), typeof(OnlineMaps), typeof(OnlineMapsControlBase), typeof(OnlineMapsMarkerManager));
            // onlineMaps and mapImage are the same GameObject, and map is its OnlineMaps
            // component.
            map.followTer = follow; map.onlineMaps = mapImage; map.mapImage = mapImage; map.map = mapImage.GetComponent<OnlineMaps>();
            map.menu = (RectTransform)menuBar.transform; map.nav = (RectTransform)navBar.transform; map.hud = (RectTransform)hud.transform;
            // The map's handle runs along the panel's left edge, the edge facing the screen's
            // centre.
            var mapHandle = Handle<cmResizeMap>(map.transform, new Vector2(0, 0), new Vector2(0, 1));
            mapHandle.manager = menu; mapHandle.map = map; mapHandle.editor = editor; mapHandle.panelX = (RectTransform)map.transform; mapHandle.bg = resizeBg; mapHandle.mapImage = mapImage;
            map.mapResizer = mapHandle;

            // The HUD: histogram, date grid lines, the "you are here" cursor and its top-edge handle.
            Stretch(UI("Histogram", hud.transform, 0, 0, typeof(RawImage)));
            // Find returns the Histogram made on the line above, the only child of that name under
            // the HUD at this point.
            nav.hudRawImage = hud.transform.Find("Histogram").GetComponent<RawImage>();
            hud.gridTray = Stretch(UI("Grid", hud.transform, 0, 0)).transform;
            // The grid line template has no parent. It is 2 wide and 60 high, gets an 80 by 20
            // label child, and is then turned into the HUD's GridLine prefab.
            GameObject line = UI("GridLine", null, 2, 60, typeof(Image));
            ((RectTransform)line.transform).anchorMin = ((RectTransform)line.transform).anchorMax = new Vector2(0, 0.5f); // placed from the left edge
            Text("Text", UI("Label", line.transform, 80, 20).transform, "", 80, 20);
            hud.GridLine = Prefab(line);
            // The cursor is a 2-wide line like the grid lines, anchored the same way at the HUD's
            // left middle, with a 300-wide flag carrying its text.
            GameObject here = UI("YouAreHere", hud.transform, 2, 60, typeof(Image));
            hud.YouAreHereRectTransform = (RectTransform)here.transform;
            hud.YouAreHereRectTransform.anchorMin = hud.YouAreHereRectTransform.anchorMax = new Vector2(0, 0.5f);
            hud.YouAreHereText = Text("Text", UI("Flag", here.transform, 300, 24, typeof(Image)).transform, "", 300, 24);
            hud.nav = nav; hud.followTer = follow;
            // Anchors from (0,1) to (1,1) lay the handle along the HUD's top edge; because their x
            // values differ, Handle gives it a height of 21 across the full width.
            var hudHandle = Handle<cmResizeHud>(hud.transform, new Vector2(0, 1), new Vector2(1, 1));
            hudHandle.manager = menu; hudHandle.map = map; hudHandle.editor = editor; hudHandle.nav = nav; hudHandle.panelY = (RectTransform)hud.transform; hudHandle.bg = resizeBg; hudHandle.sizeMin = 17;
            hud.hudResizer = hudHandle;

            var consoleHandle = Handle<cmResizeConsole>(console.transform, new Vector2(0, 1), new Vector2(1, 1));
            // The console's handle gets the same wiring and the same sizeMin of 17 as the HUD's.
            consoleHandle.manager = menu; consoleHandle.map = map; consoleHandle.editor = editor; consoleHandle.nav = nav; consoleHandle.panelY = (RectTransform)console.transform; consoleHandle.bg = resizeBg; consoleHandle.sizeMin = 17;

            // TimelineEditor builds the editor panel's contents and hands on to EditorJobs, before
            // the menu handlers and nav manager are wired below.
            TimelineEditor(editor, nav, menu, style, (RectTransform)menuBar.transform, (RectTransform)navBar.transform, (RectTransform)hud.transform, map, resizeBg, follow);

            // The menus' handlers, on the drop-downs their items report to.
            viewMenu.style = style; viewMenu.EditorPanel = editor.gameObject; viewMenu.MapPanel = map.gameObject; viewMenu.HudPanel = hud.gameObject;
            viewMenu.NavPanel = navBar; viewMenu.MenuPanel = menuBar; viewMenu.ConsolePanel = console.gameObject;
            // Each panel is paired with its View menu item, looked up by the names passed to Menu
            // above. A renamed item would make Find return null and this line throw.
            viewMenu.EditorPanelMenu = view.transform.Find("Editor").gameObject; viewMenu.MapPanelMenu = view.transform.Find("Map").gameObject;
            viewMenu.HudPanelMenu = view.transform.Find("Hud").gameObject; viewMenu.ConsolePanelMenu = view.transform.Find("Console").gameObject;
            // MenuItem makes every Check clear. Address's is the only one turned white, so it is
            // the only View item shown ticked at start.
            view.transform.Find("Address/Check").GetComponent<Image>().color = Color.white;
            windowMenu.nav = nav; waypointMenu.nav = nav;
            markerMenu.markerTray = markers.transform;
            // Unlike the items built by Menu, the marker item template has neither a controller
            // nor a parent.
            markerMenu.canvasMenuItemPrefab = Prefab(MenuItem(null, null, "M"));
            menu.hud = hud; menu.nav = nav; menu.map = map; menu.edi = editor;

            // The nav manager is wired last, once every object it refers to exists.
            nav.sky = sky; nav.path = path; nav.inputText = path.textComponent; nav.goBtn = go;
            nav.menu = menu; nav.style = style; nav.hud = hud; nav.editor = editor; nav.map = map; nav.markerMenu = markerMenu;
            nav.myTerra = terrain; nav.waypoints_transform = waypoints; nav.dolly = dolly; nav.followTer = follow;
            nav.windowManager = windows; nav.WaypointsMenuTourCheck = wayMenu.transform.Find("Tour/Check").GetComponent<Image>();
            nav.skyBoxMaterial = sky.skyMaterial; nav.WorldGridTray = worldGrid;
            nav.obelisk = ObeliskPrefab();
            // The grid marker template is an empty object with a distance label, turned into the
            // nav manager's WorldGridPrefab.
            GameObject marker = new GameObject("WorldGridMarker");
            var distance = marker.AddComponent<ObeliskDistanceMarker>();
            distance.label = Text("Label", marker.transform, "", 200, 40);
            nav.WorldGridPrefab = Prefab(marker);
            pause.nav = nav;
            // FollowTerrain gets the HUD, map, nav manager, editor and hidden paused label, so it
            // and the nav manager point at each other.
            follow.hud = hud; follow.map = map; follow.nav = nav; follow.edi = editor; follow.PausedObject = paused;
            // uGUI draws later siblings on top: the menu bar comes last, so an open drop-down covers the bars and panels under it.
            menuBar.transform.SetAsLastSibling();
        }

        /// <summary>Resources.Load: what the player ships, else blank placeholder art (the skies' cubemaps, textures).</summary>
        static UnityEngine.Object BlankArt(string name, Type t) => s_Shipped?.Invoke(name, t)
            ?? (t == typeof(Texture2D) ? new Texture2D(4, 4) : t.IsAssignableFrom(typeof(Cubemap)) ? new Cubemap(4, TextureFormat.RGBA32, false) : null);
        /// <summary>
        /// Holds the loader that was in place before the first Timeline build, or null until then.
        /// When it is null, BlankArt's ?. gives null and it falls straight to blank art: a 4 by 4
        /// texture for Texture2D, and a 4-sized cubemap for any type a Cubemap is assignable to,
        /// such as Cubemap, Texture or UnityEngine.Object. Any other type gets null.
        /// </summary>
        static Func<string, Type, UnityEngine.Object> s_Shipped;

        /// <summary>A bar across the top of the screen.</summary>
        static GameObject Bar(string name, Transform parent, float height, float y)
        {
            GameObject bar = UI(name, parent, 0, height);
            var rt = (RectTransform)bar.transform;
            // Anchors from (0,1) to (1,1) stretch the bar across the parent's width. With the
            // pivot at top centre, y is how far the bar's top sits below the parent's top: 0 for
            // the menu bar and -42 for the nav bar.
            rt.anchorMin = new Vector2(0, 1); rt.anchorMax = Vector2.one; rt.pivot = new Vector2(0.5f, 1); rt.anchoredPosition = new Vector2(0, y);
            return bar;
        }

        /// <summary>
        /// Makes an Image panel on the given parent, places it by min, max and pivot, and returns
        /// the component of type T added to it.
        /// </summary>
        static T Panel<T>(string name, Transform parent, Vector2 min, Vector2 max, Vector2 pivot, float size) where T : Component
        {
            GameObject panel = UI(name, parent, 0, 0, typeof(Image));
            var rt = (RectTransform)panel.transform;
            rt.anchorMin = min; rt.anchorMax = max; rt.pivot = pivot;
            // When the anchors share an x, the panel is a vertical strip and size is its width:
            // (0,0)-(0,1) with 400 gives a 400-wide left column. Otherwise it is a horizontal
            // strip and size is its height: (0,0)-(1,0) with 60 gives a 60-high bottom band.
            rt.sizeDelta = min.x == max.x ? new Vector2(size, 0) : new Vector2(0, size);
            return panel.AddComponent<T>();
        }

        /// <summary>A resize handle along one edge of its panel.</summary>
        static T Handle<T>(Transform panel, Vector2 min, Vector2 max) where T : Component
        {
            GameObject h = UI("Resize", panel, 21, 21, typeof(Image));
            var rt = (RectTransform)h.transform;
            // This is the same test as in Panel. Equal x anchors make a 21-wide vertical handle,
            // such as the map's left edge; otherwise it is a 21-high horizontal one, such as the
            // HUD's top edge.
            rt.anchorMin = min; rt.anchorMax = max; rt.sizeDelta = min.x == max.x ? new Vector2(21, 0) : new Vector2(0, 21);
            return h.AddComponent<T>();
        }

        /// <summary>A button styled by CanvasStyleManager: its label is a legacy Text.</summary>
        static GameObject StyledButton(string name, Transform parent, string label)
        {
            GameObject b = UI(name, parent, 100, 34, typeof(Image), typeof(Button));
            // The label is a legacy Text child, not TextMeshPro, sized like the 100 by 34 button.
            UI("Text", b.transform, 100, 34, typeof(Text)).GetComponent<Text>().text = label;
            b.AddComponent<CanvasStyleItem>();
            return b;
        }

        /// <summary>A drop-down: child 0 the header, then one item per name.</summary>
        static GameObject Menu(CanvasMenuManager manager, string name, float x, params string[] items)
        {
            // The offset subtracts half the screen width and adds 60, half the 120 width. On a
            // 1920-wide screen, x 0 gives -900 and x 120 gives -780. The screen width is read
            // once, when the menu is built.
            GameObject m = At(UI(name, manager.transform, 120, 42), x - Screen.width / 2f + 60, 0);
            var controller = m.AddComponent<CanvasMenuController>();
            controller.manager = manager;
            Text("Text", UI("Header", m.transform, 120, 42, typeof(Image)).transform, name, 120, 42);
            // The header is made before the items, so it is child 0. Item i is placed 42 * (i + 1)
            // down, so the first sits right under the 42-high header.
            for (int i = 0; i < items.Length; i++) At(MenuItem(controller, m.transform, items[i]), 60, -42 * (i + 1));
            return m;
        }

        /// <summary>
        /// Makes a 240 by 42 item with a label and a Check image, reporting to the given
        /// controller. Both controller and parent may be null, as for the marker template.
        /// </summary>
        static GameObject MenuItem(CanvasMenuController controller, Transform parent, string name)
        {
            GameObject item = UI(name, parent, 240, 42, typeof(Image), typeof(CanvasMenuBtnController));
            item.GetComponent<CanvasMenuBtnController>().canvasMenuController = controller;
            Text("Text", item.transform, name, 200, 42);
            // Every check starts fully transparent, so no item shows a tick until its colour is
            // changed.
            UI("Check", item.transform, 20, 20, typeof(Image)).GetComponent<Image>().color = Color.clear;
            return item;
        }

        /// <summary>The obelisk a slide stands on: the slide's layers, light, media and progress bar, and its inscription.</summary>
        static GameObject ObeliskPrefab()
        {
            // One Standard material is shared by every renderer Part adds and by the year
            // inscription, so a change to it shows on all of them.
            var mat = new Material(Shader.Find("Standard"));
            // Part makes a named child of parent and, unless renderer is false, adds a
            // MeshRenderer using the shared material.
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
            // The video draws into a 16 by 9 pixel render texture with no depth buffer.
            slide.vPlayer.targetTexture = new RenderTexture(16, 9, 0);
            // The Mp3 child under Video starts inactive.
            Part("Mp3", video.transform).SetActive(false);
            slide.Rainmaker = Part("Rainmaker", slider.transform, false);
            // Rainmaker's component starts disabled.
            slide.Rainmaker.AddComponent<Rainmaker>().enabled = false;
            slide.ShadowTray = Part("ShadowTray", slider.transform, false);
            slide.bgRenderer = Part("Bg", slider.transform).GetComponent<Renderer>();
            slide.fgRenderer = Part("Fg", slider.transform).GetComponent<Renderer>();
            slide.fg2Renderer = Part("Fg2", slider.transform).GetComponent<Renderer>();
            // TextMeshPro is the world-space text component, so Title and the caption's Text are
            // drawn in the 3D scene, not on a canvas.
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
            // There is one template per character of glyphs, in string order, so numbers[i] is the
            // glyph for glyphs[i]: index 0 is '0', 10 is 'A' and 36 is the space.
            year.numbers = new GameObject[glyphs.Length];
            for (int i = 0; i < glyphs.Length; i++)
            {
                GameObject g = Part("glyph " + glyphs[i], null);
                // Every glyph gets the same scale, 0.8 by 1 by 0.2.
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
        /// <summary>The editor panel with the fields it fills when a slide is shown.</summary>
        static void TimelineEditor(CanvasEditorManager editor, CanvasNavManager nav, CanvasMenuManager menu, CanvasStyleManager style,
            RectTransform menuBar, RectTransform navBar, RectTransform hud, CanvasMapManager map, RectTransform resizeBg, FollowTerrain follow)
        {
            editor.nav = nav; editor.manager = menu; editor.path = navBar.Find("Path").GetComponent<TMP_InputField>(); // the nav bar's address field
            editor.menuRectTransform = menuBar; editor.navRectTransform = navBar; editor.hud = hud;
            editor.map = map.map; editor.followTer = follow;
            // The editor's handle lies on the panel's right edge, the edge facing the screen's
            // centre, 21 wide and at full height.
            var handle = Handle<cmResizeEditor>(editor.transform, new Vector2(1, 0), new Vector2(1, 1));
            handle.manager = menu; handle.editor = editor; handle.map = map; handle.panelX = (RectTransform)editor.transform; handle.bg = resizeBg;
            editor.editorResizer = handle;
            Transform e = editor.transform;

            // Styled items of each kind: a label, the forms' background, the tab bar.
            GameObject label = UI("Title", e, 400, 34, typeof(Image), typeof(CanvasStyleItem));
            Text("Text", label.transform, "Slide", 400, 34);
            GameObject tabs = UI("Tabs", e, 400, 42, typeof(Image), typeof(HorizontalLayoutGroup));
            // There are six tab buttons of 60 each, 360 in all, inside the 400-wide tab bar. Both
            // EditorJobs and the tab wiring find them by these names.
            foreach (string tab in new[] { "Xml", "Who", "What", "When", "Where", "How" }) Button(tab, tabs.transform, tab, 60, 42);
            tabs.AddComponent<CanvasStyleItem>();
            editor.formsMenu = tabs;
            GameObject forms = UI("Forms", e, 400, 900, typeof(Image));
            // Each form is a 400 by 900 child of Forms named after its tab. EditorJobs finds them
            // by these names, so a tab and its form must keep the same name.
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
            // The zoom slider runs from 1 to 20; EditorJobs makes it whole-number.
            editor.WhereZoomSlider = UI("ZoomSlider", where, 200, 20, typeof(Slider)).GetComponent<Slider>();
            editor.WhereZoomSlider.minValue = 1; editor.WhereZoomSlider.maxValue = 20;
            editor.HowSkyInput = Input("Sky", how); editor.HowCustomInput = Input("Custom", how); editor.HowDefaultInput = Input("Default", how);
            // The Sky field's manager is made here rather than through Field, so EditorJobs only
            // pauses it.
            var skyField = editor.HowSkyInput.gameObject.AddComponent<FormInputFieldManager>();
            skyField.editor = editor; skyField.xmlAddress = "how/sky";
            On(editor.HowSkyInput.onEndEdit, skyField, "OnEndEdit");
            editor.SaveButton = Button("Save", e, "Save").gameObject;

            // The calendar: the date fields, BC/AD, time drop-downs, month and day buttons and six week rows.
            Transform cal = UI("Calendar", when, 400, 400).transform;
            // The calendar parts are kept as GameObjects; EditorJobs gets their input fields again
            // with GetComponent when it wires them.
            editor.CalBCInput = Input("BC", cal).gameObject; editor.CalYYYYInput = Input("YYYY", cal).gameObject;
            editor.CalMMInput = Input("MM", cal).gameObject; editor.CalDDInput = Input("DD", cal).gameObject;
            editor.CalBCButtonOn = Button("BCOn", cal, "BC").gameObject; editor.CalBCButtonOff = Button("BCOff", cal, "AD").gameObject;
            GameObject Select(string name, int n)
            {
                var d = UI(name, cal, 60, 30, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
                // The options are two-digit labels: Hour lists 00 to 23, Minute and Second 00 to
                // 59, so an option's index equals its value, e.g. index 5 is "05".
                for (int i = 0; i < n; i++) d.options.Add(new TMP_Dropdown.OptionData(i.ToString("00")));
                return d.gameObject;
            }
            editor.CalHourSelect = Select("Hour", 24); editor.CalMinuteSelect = Select("Minute", 60); editor.CalSecondSelect = Select("Second", 60);
            Transform months = UI("Months", cal, 400, 60).transform;
            // The buttons are added in calendar order, so CalMMButtons[0] is Jan and
            // CalMMButtons[11] is Dec.
            foreach (string m in "Jan,Feb,Mar,Apr,May,Jun,Jul,Aug,Sep,Oct,Nov,Dec".Split(',')) editor.CalMMButtons.Add(Button(m, months, m, 30, 30).gameObject);
            editor.CalGridHolder = UI("Days", cal, 0, 0);
            // All 31 day buttons are made under CalGridHolder. The six Week rows of CalGrid start
            // empty, and Space is the blank cell template.
            for (int d = 1; d <= 31; d++) editor.CalDDButtons.Add(Button(d.ToString(), editor.CalGridHolder.transform, d.ToString(), 30, 30).gameObject);
            editor.CalGrid = UI("Grid", cal, 210, 180, typeof(VerticalLayoutGroup));
            // Six rows cover any month, since 31 days that start on the last day of a week reach
            // into a sixth week.
            for (int w = 0; w < 6; w++) UI("Week" + w, editor.CalGrid.transform, 210, 30, typeof(HorizontalLayoutGroup));
            editor.CalGridSpace = Prefab(UI("Space", null, 30, 30));
            EditorJobs(editor, nav, style, forms.transform, tabs.transform);
        }

        /// <summary>The editor's wiring: form fields, calendar, Where and How tools, tabs, slide buttons, style panels, legacy panels.</summary>
        static void EditorJobs(CanvasEditorManager editor, CanvasNavManager nav, CanvasStyleManager style, Transform forms, Transform tabs)
        {
            // The editor panel's parent is the canvas, where Panel made it, and the style panels
            // and colour tray below are put on it.
            Transform e = editor.transform, canvas = e.parent;
            // These are the names Form gave the children of Forms in TimelineEditor.
            Transform xml = forms.Find("Xml"), what = forms.Find("What"), when = forms.Find("When"), where = forms.Find("Where"), how = forms.Find("How");
            // Pressing a field pauses the keys (its own pointer-down handler stops the press reaching Forms).
            void Pause(Component c) => c.gameObject.AddComponent<FormButtonEvent>().nav = nav;
            // Field binds one input to an XML address. Its FormInputFieldManager gets the address
            // and asXml and receives onEndEdit, and the field also pauses the keys when pressed.
            void Field(TMP_InputField f, string address, bool asXml = false)
            {
                var m = f.gameObject.AddComponent<FormInputFieldManager>();
                m.editor = editor; m.xmlAddress = address; m.asXml = asXml;
                On(f.onEndEdit, m, "OnEndEdit");
                Pause(f);
            }
            // Do makes a button labelled with its own name, whose click calls the editor method
            // named by method, with arg when one is given. A null arg picks the call without an
            // argument, so no button here can pass null.
            void Do(string name, Transform parent, string method, object arg = null)
            {
                Button b = Button(name, parent, name);
                if (arg == null) On(b.onClick, editor, method); else On(b.onClick, editor, method, arg);
            }

            // The Xml form's field is bound to the address slide, and its Format button calls
            // XMLFormatSubmit.
            Field(editor.XmlSlideInput, "slide");
            Do("Format", xml, "XMLFormatSubmit");
            Field(editor.WhoTitleInput, "who/title"); Field(editor.WhoEmailInput, "who/email");
            // Created and Modified are read-only and get no Field, so they have no manager and no
            // pause.
            editor.WhoCreatedInput.readOnly = editor.WhoModifiedInput.readOnly = true;
            // Title and body report twice: onValueChanged goes to the preview on every change, and
            // onEndEdit goes to the field manager once editing ends.
            Field(editor.WhatTitleInput, "what/title"); On(editor.WhatTitleInput.onValueChanged, editor, "PreviewTitle");
            Field(editor.WhatBodyInput, "what/body"); On(editor.WhatBodyInput.onValueChanged, editor, "PreviewBody");
            Field(editor.WhatBgInput, "what/bg"); Field(editor.WhatFgInput, "what/fg"); Field(editor.WhatFg2Input, "what/fg2");
            // Makes five buttons, titleStyle to fg2Style, each calling EditAttribute with its own
            // address; fgStyle, for example, passes what/fg.
            foreach (string a in new[] { "title", "body", "bg", "fg", "fg2" }) Do(a + "Style", what, "EditAttribute", "what/" + a);

            Field(editor.WhenTitleInput, "when/title");
            // The ticks field feeds both its manager and WhenUseTicks on the same end of an edit.
            Field(editor.WhenTicksInput, "when/ticks"); On(editor.WhenTicksInput.onEndEdit, editor, "WhenUseTicks");
            // Local has no address. Its end of edit goes only to WhenUseLocalSubmit, and it is
            // paused directly because Field is not used.
            On(editor.WhenLocalInput.onEndEdit, editor, "WhenUseLocalSubmit"); Pause(editor.WhenLocalInput);
            Do("Now", when, "WhenUseNowSubmit");
            // Both buttons share one handler and are told apart by the true or false they pass.
            On(editor.CalBCButtonOn.GetComponent<Button>().onClick, editor, "WhenCalBCSubmit", true);
            On(editor.CalBCButtonOff.GetComponent<Button>().onClick, editor, "WhenCalBCSubmit", false);
            // The year field passes its own GameObject, as do the month and day buttons and the
            // three drop-downs, so each handler can tell which control called.
            On(editor.CalYYYYInput.GetComponent<TMP_InputField>().onEndEdit, editor, "WhenCalYYYY", editor.CalYYYYInput);
            // Pause takes any Component, here the field's transform, because CalYYYYInput is kept
            // as a GameObject.
            Pause(editor.CalYYYYInput.transform);
            foreach (GameObject m in editor.CalMMButtons) On(m.GetComponent<Button>().onClick, editor, "WhenCalMonthSubmit", m);
            foreach (GameObject d in editor.CalDDButtons) On(d.GetComponent<Button>().onClick, editor, "WhenCalDaySubmit", d);
            On(editor.CalHourSelect.GetComponent<TMP_Dropdown>().onValueChanged, editor, "WhenCalHour", editor.CalHourSelect);
            On(editor.CalMinuteSelect.GetComponent<TMP_Dropdown>().onValueChanged, editor, "WhenCalMinute", editor.CalMinuteSelect);
            On(editor.CalSecondSelect.GetComponent<TMP_Dropdown>().onValueChanged, editor, "WhenCalSecond", editor.CalSecondSelect);

            Field(editor.WhereTitleInput, "where/title");
            On(editor.WhereLookupInput.onEndEdit, editor, "WhereLookupEdited"); Pause(editor.WhereLookupInput);
            Field(editor.WhereLatitudeInput, "where/latitude"); On(editor.WhereLatitudeInput.onEndEdit, editor, "WhereLatitudeEdited");
            Field(editor.WhereLongitudeInput, "where/longitude"); On(editor.WhereLongitudeInput.onEndEdit, editor, "WhereLongitudeEdited");
            // The slider moves in whole steps between the 1 and 20 set in TimelineEditor.
            editor.WhereZoomSlider.wholeNumbers = true;
            // The zoom field and slider share one FormSliderManager on the field, which gets the
            // address where/zoom. It receives the field's end of edit and the slider's release,
            // while every slider change also goes straight to WhereZoomEdited.
            var zoom = editor.WhereZoomInput.gameObject.AddComponent<FormSliderManager>();
            zoom.editor = editor; zoom.slider = editor.WhereZoomSlider; zoom.xmlAddress = "where/zoom";
            On(editor.WhereZoomInput.onEndEdit, zoom, "OnEndEdit"); Pause(editor.WhereZoomInput);
            On(editor.WhereZoomSlider.onValueChanged, editor, "WhereZoomEdited");
            Trigger(editor.WhereZoomSlider.gameObject, EventTriggerType.PointerUp, zoom, "OnEndSlide"); // the end of a slide: its release
            Do("UseMap", where, "WhereUseMapSubmit"); Do("FindName", where, "WhereFindNameSubmit");

            // Sky already has its manager from TimelineEditor and Default has none, so both are
            // only paused here.
            Pause(editor.HowSkyInput); Pause(editor.HowDefaultInput);
            // Custom is the only field bound with asXml true.
            Field(editor.HowCustomInput, "how/custom", true);
            var sky = UI("SkyPick", how, 160, 30, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            // The sky choices are added in this order, so option 0 is default and option 4 is
            // night.
            sky.AddOptions(new System.Collections.Generic.List<string> { "default", "stars", "clouds", "sunset", "night" });
            On(sky.onValueChanged, editor, "HowSky", sky.gameObject);
            Do("skyStyle", how, "EditAttribute", "how/sky");

            On(editor.SaveButton.GetComponent<Button>().onClick, editor, "SaveSlide");
            // Delete, Duplicate and New sit on the editor panel itself, not on any form.
            Do("Delete", e, "DeleteSlide"); Do("Duplicate", e, "DuplicateSlide"); Do("New", e, "NewSlide");

            // The tab bar: its buttons report to the controller and (SendMessageUpwards) to cmEditorMenu,
            // made after them so that its Start (choosing Xml) runs after theirs (normal colours).
            style.menBgNormal = new Color(0.15f, 0.15f, 0.2f); style.menTextNormal = Color.gray; style.menBgHover = new Color(0.25f, 0.25f, 0.3f);
            style.menTextHover = style.menTextActive = Color.white;
            var tabController = tabs.gameObject.AddComponent<EditorMenuController>();
            // Every child of the tab bar is one of the six tab buttons, and each gets the shared
            // controller and the style manager.
            foreach (Transform t in tabs) { var b = t.gameObject.AddComponent<EditorMenuBtnController>(); b.menuController = tabController; b.style = style; }
            var tabMenu = tabs.gameObject.AddComponent<cmEditorMenu>();
            // The forms and the tab buttons are found by the names Form and the tab loop gave
            // them, so each tab pairs with the form of the same name.
            tabMenu.FormXml = xml.gameObject; tabMenu.FormWho = forms.Find("Who").gameObject; tabMenu.FormWhat = what.gameObject;
            tabMenu.FormWhen = when.gameObject; tabMenu.FormWhere = where.gameObject; tabMenu.FormHow = how.gameObject;
            tabMenu.FormXmlBtn = tabs.Find("Xml").gameObject; tabMenu.FormWhoBtn = tabs.Find("Who").gameObject; tabMenu.FormWhatBtn = tabs.Find("What").gameObject;
            tabMenu.FormWhenBtn = tabs.Find("When").gameObject; tabMenu.FormWhereBtn = tabs.Find("Where").gameObject; tabMenu.FormHowBtn = tabs.Find("How").gameObject;

            // The style panels, each two levels under the object it shows and hides.
            var title = StylePanel<CanvasTitleStyle>(canvas, "TitleStyle", false, nav);
            Sliders(title, 0, 10, "sliderScaleX", "sliderScaleY"); Sliders(title, -10, 10, "sliderPositionX", "sliderPositionY");
            // On every panel, colour channels run from 0 to 1, scale from 0 to 10 and position
            // from -10 to 10.
            Sliders(title, 0, 1, "sliderColorR", "sliderColorG", "sliderColorB", "sliderColorA");
            Fields(title, false, "valScale", "valPosition", "valColor");
            var caption = StylePanel<CanvasCaptionStyle>(canvas, "CaptionStyle", false, nav);
            Sliders(caption, 0, 10, "sliderScaleX", "sliderScaleY"); Sliders(caption, -10, 10, "sliderPositionX", "sliderPositionY");
            // The caption's font maximum slider runs from 0 to 300.
            Sliders(caption, 0, 300, "sliderFontMax");
            Sliders(caption, 0, 1, "sliderFontColorR", "sliderFontColorG", "sliderFontColorB", "sliderFontColorA",
                "sliderBackgroundColorR", "sliderBackgroundColorG", "sliderBackgroundColorB", "sliderBackgroundColorA");
            Fields(caption, false, "valScale", "valPosition", "valFontMax", "valFontColor", "valBackgroundColor");
            caption.fontColorPreview = UI("FontColorPreview", caption.transform, 30, 30, typeof(Image)).GetComponent<Image>();
            caption.backgroundColorPreview = UI("BackgroundColorPreview", caption.transform, 30, 30, typeof(Image)).GetComponent<Image>();
            var bg = StylePanel<CanvasBgStyle>(canvas, "BgStyle", false, nav);
            Sliders(bg, 0, 10, "sliderScaleX", "sliderScaleY"); Sliders(bg, -10, 10, "sliderPositionX", "sliderPositionY");
            Fields(bg, false, "valScale", "valPosition");
            var fg = StylePanel<CanvasFgStyle>(canvas, "FgStyle", false, nav);
            Sliders(fg, 0, 10, "sliderScaleX", "sliderScaleY"); Sliders(fg, -10, 10, "sliderPositionX", "sliderPositionY");
            Sliders(fg, 0, 1, "sliderColorR", "sliderColorG", "sliderColorB", "sliderColorA", "sliderColor2R", "sliderColor2G", "sliderColor2B", "sliderColor2A");
            Fields(fg, false, "valScale", "valPosition", "valColor", "valColor2");
            var skyStyle = StylePanel<CanvasSkyStyle>(canvas, "SkyStyle", false, nav);
            Sliders(skyStyle, 0, 10, "sliderScaleX", "sliderScaleY"); Sliders(skyStyle, -10, 10, "sliderPositionX", "sliderPositionY");
            Sliders(skyStyle, 0, 1, "sliderColorR", "sliderColorG", "sliderColorB", "sliderColorA");
            // Exposure runs from 0 to 8 and rotation from 0 to 360; rotation is the only slider
            // that Sliders makes whole-number.
            Sliders(skyStyle, 0, 8, "sliderExposure"); Sliders(skyStyle, 0, 360, "sliderRotation");
            Fields(skyStyle, false, "valScale", "valPosition", "valColor", "valExposure", "valRotation");
            // Each of the five panels gets Save, Cancel and Reset buttons, calling OnSaveClick,
            // OnCancelClick and OnResetClick on that panel.
            foreach (Component p in new Component[] { title, caption, bg, fg, skyStyle })
                foreach (string b in new[] { "Save", "Cancel", "Reset" }) On(Button(b, p.transform, b).onClick, p, "On" + b + "Click");
            editor.titleAttributeEditor = title; editor.captionAttributeEditor = caption; editor.bgAttributeEditor = bg;
            editor.fgAttributeEditor = fg; editor.skyAttributeEditor = skyStyle;

            // The legacy panels nothing opens, shown so that their sliders and fields can be used.
            editor.fgStyle = Picked(e, "FgPicked", editor, "what/fg"); editor.fg2Style = Picked(e, "Fg2Picked", editor, "what/fg2");
            // The legacy panels are made shown and get no nav manager, and their Fields calls also
            // report deselection.
            var fgXXX = StylePanel<CanvasFgStyleControllerXXX>(canvas, "FgStyleXXX", true, null);
            // FgStyleXXX acts on the FgPicked object made on the line above.
            fgXXX.picker = editor.fgStyle;
            Sliders(fgXXX, 0, 10, "slider1", "slider2", "slider3", "slider10"); Sliders(fgXXX, -10, 10, "slider4", "slider5", "slider6", "slider7", "slider8", "slider9");
            Fields(fgXXX, true, "val1", "val2", "val3", "val4");
            On(Button("Reset", fgXXX.transform, "Reset").onClick, fgXXX, "OnResetClick");
            On(Button("Close", fgXXX.transform, "Close").onClick, fgXXX, "OnCloseClick");
            var body = StylePanel<CanvasBodyStyleController>(canvas, "BodyStyle", true, null);
            Sliders(body, 0, 10, "slider1", "slider2"); Sliders(body, -10, 10, "slider3", "slider4", "slider14", "slider15", "slider16");
            Sliders(body, 0, 300, "slider5"); Sliders(body, 0, 10, "slider17");
            Sliders(body, 0, 1, "slider6", "slider7", "slider8", "slider9", "slider10", "slider11", "slider12", "slider13");
            Fields(body, true, "val1", "val2", "val3", "val4", "val5", "val6", "val7", "val8", "val9");
            On(Button("Reset", body.transform, "Reset").onClick, body, "OnResetClick");
            var transform = StylePanel<CanvasStyleController>(canvas, "TransformStyle", true, null);
            Sliders(transform, -10, 10, "slider1", "slider2", "slider3"); Sliders(transform, 0, 10, "slider4");
            Fields(transform, true, "val1", "val2", "val3", "val4");
            // The colour tray is built last, on the canvas beside the style panels.
            ColorTray(canvas);
        }

        /// <summary>Canvas/NAME (shown and hidden) / Box / Style carrying the panel.</summary>
        static T StylePanel<T>(Transform canvas, string name, bool shown, CanvasNavManager nav) where T : Component
        {
            // The root carries the showing and hiding, while the panel component sits two levels
            // down on Style, under Box.
            GameObject root = UI(name, canvas, 420, 640, typeof(Image));
            GameObject style = UI("Style", UI("Box", root.transform, 400, 620, typeof(Image)).transform, 400, 600);
            // The root is deactivated before the component is added, so for a hidden panel Unity
            // runs the component's Awake only when the root is first shown.
            root.SetActive(shown);
            T panel = style.AddComponent<T>();
            // Set stores nav under the panel's member of that name; the legacy panels pass null
            // and get none.
            if (nav != null) Set(panel, "nav", nav);
            return panel;
        }
        /// <summary>Sliders named as the panel's fields, reporting to its OnSlide.</summary>
        static void Sliders(Component panel, float min, float max, params string[] names)
        {
            foreach (string n in names)
            {
                var s = UI(n, panel.transform, 200, 20, typeof(Slider)).GetComponent<Slider>();
                // Only a slider named sliderRotation moves in whole steps.
                s.minValue = min; s.maxValue = max; s.wholeNumbers = n == "sliderRotation";
                // Each slider passes its own GameObject to OnSlide, so one handler serves all the
                // panel's sliders.
                On(s.onValueChanged, panel, "OnSlide", s.gameObject);
                // The slider is stored under the panel member named n, so every name passed must
                // be one of the panel's members.
                Set(panel, n, s);
            }
        }
        static void Fields(Component panel, bool deselect, params string[] names)
        {
            foreach (string n in names)
            {
                TMP_InputField f = Input(n, panel.transform);
                On(f.onEndEdit, panel, "OnEndEdit", f.gameObject);
                // Only when deselect is true, as for the legacy panels, does losing focus also
                // reach OnDeselect.
                if (deselect) On(f.onDeselect, panel, "OnDeselect", f.gameObject);
                Set(panel, n, f);
            }
        }
        static FgStylePicked Picked(Transform parent, string name, CanvasEditorManager editor, string address)
        {
            // Makes a plain object under the editor panel, with no UI parts, holding the editor
            // and the address its picks are for.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            var p = go.AddComponent<FgStylePicked>();
            p.editor = editor; p.xmlAddress = address;
            return p;
        }

        /// <summary>CanvasColorController's tray: a 275x260 palette anchored at the screen's top left, its swatch and hex field.</summary>
        static void ColorTray(Transform canvas)
        {
            GameObject tray = UI("ColorTray", canvas, 275, 260, typeof(Image));
            var rt = (RectTransform)tray.transform;
            // With anchors and pivot at the top left, anchoredPosition is an offset from that
            // corner: 420 to the right and 120 down.
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0, 1); rt.anchoredPosition = new Vector2(420, -120);
            Transform box = Stretch(UI("Box", tray.transform, 0, 0)).transform;
            GameObject pad = UI("Palette", box, 0, 0, typeof(Image));
            Stretch(pad);
            var palette = new Texture2D(275, 260);
            // Red rises from left to right and blue falls, reaching exactly 1 and 0 at x 274
            // because the divisor is 274. Green rises from bottom to top the same way, so pixel
            // (274, 0) is pure red and (0, 259) is (0, 1, 1).
            for (int y = 0; y < 260; y++) for (int x = 0; x < 275; x++) palette.SetPixel(x, y, new Color(x / 274f, y / 259f, 1 - x / 274f));
            // SetPixel changes only the CPU copy, and Apply uploads it so the picker shows the
            // gradient.
            palette.Apply();
            RawImage picker = Stretch(UI("Picker", pad.transform, 0, 0, typeof(RawImage))).GetComponent<RawImage>();
            // The picker ignores raycasts, so pointer events pass to the Palette image under it,
            // the object that carries CanvasColorController.
            picker.texture = palette; picker.raycastTarget = false;
            var colors = pad.AddComponent<CanvasColorController>();
            colors.rgbPicker = picker;
            // The swatch and hex panel sit 160 below, under the palette.
            colors.colorPanel = At(UI("Panel", box, 120, 60), 0, -160);
            colors.rgbShower = UI("Swatch", colors.colorPanel.transform, 30, 30, typeof(RawImage)).GetComponent<RawImage>();
            colors.rgbActive = Input("Hex", colors.colorPanel.transform, 90, 30);
            // The hex field reports both while typing and when an edit ends.
            On(colors.rgbActive.onEndEdit, colors, "ColorEndEdit");
            On(colors.rgbActive.onValueChanged, colors, "ColorValueChanged");
            // m_ContentText also gets the hex field, stored by member name.
            Set(colors, "m_ContentText", colors.rgbActive);
        }
    }
}
