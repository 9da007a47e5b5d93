// Scene "Desktop": the go bar, the address field, the file-browser windows and the slide spawner.
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static partial void DesktopNav(uiMain main, GameObject canvas)
        {
            // The window manager: the file-browser windows are its children.
            GameObject windows = UI("Windows", canvas.transform, 0, 0, typeof(CanvasWindowManager));
            Stretch(windows);
            var manager = windows.GetComponent<CanvasWindowManager>();
            manager.windowPrefab = WindowPrefab();

            // The slides spawn in the 3D world behind the camera dolly (the world's own, or a plain one).
            var desktop = new GameObject("Slides").AddComponent<Desktop>();
            desktop.dolly = Object.FindObjectOfType<DollyController>();
            if (desktop.dolly == null)
            {
                desktop.dolly = new GameObject("Dolly").AddComponent<DollyController>();
                desktop.dolly.main = main;
            }
            desktop.dolly.windowManager = manager;
            GameObject slide = GameObject.CreatePrimitive(PrimitiveType.Quad);
            slide.name = "Slide";
            desktop.slidePrefab = Prefab(slide);

            // The go bar under the menu bar (uiResize fits the side panels under both): a path field (Enter goes) and the Go button.
            GameObject bar = UI("GoBar", canvas.transform, 0, 34, typeof(Image), typeof(CanvasStyleManager), typeof(NavManager));
            Edge(bar, 0, 1, 1, 1, -68, -34);
            var nav = bar.GetComponent<NavManager>();
            nav.style = bar.GetComponent<CanvasStyleManager>();
            nav.windowManager = manager;
            nav.desktop = desktop;
            nav.path = Input("Path", bar.transform, 600, 30);
            On(nav.path.onSelect, nav, "OnSelect");
            On(nav.path.onDeselect, nav, "OnDeselect");
            Button go = At(Button("Go", bar.transform, "Go", 60, 30).gameObject, 340, 0).GetComponent<Button>();
            On(go.onClick, nav, "GoBtn");
            nav.goBtn = go.gameObject;
            main.go = nav;

            // The address field, under the go bar: ending an edit opens a window.
            GameObject location = At(UI("Location", canvas.transform, 600, 30, typeof(CanvasLocationController)), 0, Screen.height / 2f - 83);
            var loc = location.GetComponent<CanvasLocationController>();
            loc.windowManager = manager;
            loc.addr = Input("Addr", location.transform, 600, 30);
            On(loc.addr.onEndEdit, loc, "OnEndEdit");
            On(loc.addr.onValueChanged, loc, "OnValueChanged");

            // A target that window items can be dragged to.
            GameObject target = At(UI("DropTarget", canvas.transform, 100, 100, typeof(Image), typeof(CanvasWindowDragTarget)), Screen.width / 2f - 60, 0);
            target.GetComponent<Image>().color = new Color(1, 1, 1, 0.1f);
            target.GetComponent<CanvasWindowDragTarget>().screen = target.GetComponent<Image>();

            // The generic thumbnail of files that are not pictures (CanvasWindowController.PreviewFile).
            string icon = Path.Combine(Application.streamingAssetsPath, "icons", "f.png");
            if (!File.Exists(icon))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(icon));
                File.WriteAllBytes(icon, new Texture2D(64, 64).EncodeToPNG());
            }
        }

        /// <summary>Anchors a UI object between (x0,y0) and (x1,y1) of its parent, inset by the offsets.</summary>
        static RectTransform Edge(GameObject go, float x0, float y0, float x1, float y1, float bottom = 0, float top = 0)
        {
            var rt = Stretch(go);
            rt.anchorMin = new Vector2(x0, y0); rt.anchorMax = new Vector2(x1, y1);
            rt.offsetMin = new Vector2(0, bottom); rt.offsetMax = new Vector2(0, top);
            return rt;
        }

        /// <summary>Pins a UI object by its (x, y) corner to the same corner of its parent.</summary>
        static void Corner(GameObject go, float x, float y)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(x, y);
            rt.anchoredPosition = Vector2.zero;
        }

        /// <summary>The file-browser window: title bar, content (thumbnail, item grid, details tray), focus overlay, status bar.</summary>
        static GameObject WindowPrefab()
        {
            GameObject window = UI("Window", null, 430, 430, typeof(Image), typeof(CanvasWindowController));
            var w = window.GetComponent<CanvasWindowController>();
            w.iconSize = new Vector2(100, 100);
            w.iconPadding = 10;

            GameObject controls = UI("Controls", window.transform, 412, 30, typeof(Image), typeof(CanvasWindowFocusController));
            Corner(controls, 0, 1);
            w.controls = controls;
            Set(w, "Name", At(Text("Name", controls.transform, "", 200, 30).gameObject, -100, 0).GetComponent<TMP_Text>());
            string[] buttons = { "Back", "Prev", "Next", "Details" };
            string[] methods = { "GoBack", "PrevInList", "NextInList", "ShowDetails" };
            for (int i = 0; i < buttons.Length; i++)
            {
                Button b = Button(buttons[i], controls.transform, buttons[i], 40, 30);
                At(b.gameObject, 20 + 40 * i, 0);
                if (i == 0) On(b.onClick, w, methods[i], -1); else On(b.onClick, w, methods[i]);
            }
            Button close = Button("Close", controls.transform, "x", 30, 30);
            At(close.gameObject, 190, 0);
            close.gameObject.AddComponent<CanvasWindowBtnController>();
            On(close.onClick, w, "CloseWindow");

            GameObject content = UI("Content", window.transform, 0, 0, typeof(Image), typeof(CanvasWindowFocusController));
            Edge(content, 0, 0, 1, 1, 20, -30);
            w.content = content;
            // The details tray: first sibling is behind the rest, last is shown on top.
            GameObject tray = UI("DetailsTray", content.transform, 0, 0, typeof(Image), typeof(Button));
            Stretch(tray);
            On(tray.GetComponent<Button>().onClick, w, "HideDetails");
            w.DetailsTray = tray;
            w.DetailsIconFile = UI("IconFile", tray.transform, 64, 64, typeof(Image));
            w.DetailsIconFolder = UI("IconFolder", tray.transform, 64, 64, typeof(Image));
            w.DetailsIconImg = UI("IconImg", tray.transform, 64, 64, typeof(Image));
            w.DetailsIcon404 = UI("Icon404", tray.transform, 64, 64, typeof(Image));
            w.DetailsFullName = Row("FullName", tray.transform);
            w.DetailsDimensions = Row("Dimensions", tray.transform);
            w.DetailsCreationTime = Row("Created", tray.transform);
            w.DetailsExtension = Row("Extension", tray.transform);
            w.DetailsIsReadOnly = Row("ReadOnly", tray.transform);
            w.DetailsLastAccessTime = Row("Accessed", tray.transform);
            w.DetailsLastWriteTime = Row("Modified", tray.transform);

            GameObject thumb = UI("Thumb", content.transform, 0, 0);
            Stretch(thumb);
            GameObject thumbnail = UI("Thumbnail", thumb.transform, 100, 100, typeof(RawImage), typeof(Button));
            On(thumbnail.GetComponent<Button>().onClick, w, "FullscreenThumbnailClick");
            thumbnail.SetActive(false);
            Set(w, "Thumbnail", thumbnail.GetComponent<RawImage>());

            GameObject scroll = UI("ScrollView", content.transform, 0, 0, typeof(Image), typeof(ScrollRect));
            Stretch(scroll);
            var rect = scroll.GetComponent<ScrollRect>();
            rect.viewport = Stretch(UI("Viewport", scroll.transform, 0, 0, typeof(Image)));
            rect.viewport.pivot = new Vector2(0, 1);
            rect.content = Edge(UI("List", rect.viewport, 0, 0, typeof(VerticalLayoutGroup)), 0, 1, 0, 1);
            rect.content.pivot = new Vector2(0, 1);
            w.ScrollView = scroll;
            // Items scrolled into view load their thumbnails.
            On(rect.onValueChanged, w, "ScrollValueChanged");
            w.ScrollViewCol = w.ScrollViewRow = Prefab(UI("Row", null, 400, 100, typeof(HorizontalLayoutGroup)));
            GameObject item = UI("Item", null, 100, 100, typeof(RawImage), typeof(CanvasWindowItemController));
            var it = item.GetComponent<CanvasWindowItemController>();
            it.icon = item.GetComponent<RawImage>();
            it.caption = Text("Caption", item.transform, "", 100, 20);
            it.fileTexture = new Texture2D(64, 64) { name = "file" };
            it.folderTexture = new Texture2D(64, 64) { name = "folder" };
            w.ScrollViewItem = Prefab(item);
            w.ConsoleText = Text("Console", content.transform, "", 400, 30);

            // The overlay that dims the windows without focus; a press on it focuses its window.
            GameObject focus = UI("Focus", window.transform, 0, 0, typeof(Image), typeof(CanvasWindowFocusController));
            Stretch(focus);
            focus.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            w.focus = focus;
            foreach (var f in window.GetComponentsInChildren<CanvasWindowFocusController>(true)) f.manager = window;

            // The status bar along the bottom: the size, or a folder's item count.
            w.resizer = UI("Resizer", window.transform, 430, 20, typeof(Image));
            Corner(w.resizer, 0, 0);
            w.DetailsSize = Row("Size", w.resizer.transform);
            return Prefab(window);
        }

        /// <summary>A details row: the row object (shown or hidden by the window) holding its value text.</summary>
        static TMP_Text Row(string name, Transform parent) => Text("Text", UI(name, parent, 300, 20).transform, "", 300, 20);
    }
}
