// Scene "Desktop": the menu bar with its drop-downs, the window list, the side and bottom panels and their resize handles.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The bar's drop-downs are built first, in columns 0 to 6, then the three panels.
        /// main.DesktopMenu gets the Windows drop-down's uiMenu, whose itemPrefab is a parentless
        /// Window item.
        /// </summary>
        static partial void DesktopMenus(uiMain main, GameObject canvas)
        {
            // Anchor stretches the bar across the canvas's top edge with a top-centre pivot, so
            // the 0 width passed here makes it exactly as wide as the canvas.
            GameObject bar = UI("Menus", canvas.transform, 0, 34, typeof(Image), typeof(uiMenus));
            Anchor(bar, 0, 1, 1, 1, 0.5f, 1);
            GameObject view = DropDown("View", bar, 0, typeof(uiMenuView));
            // Each View item has action Toggle and its own panel name as value; for example, the
            // Left item is ("Left", "Toggle", "Left"). The item's name is also its label.
            foreach (string panel in new[] { "Menus", "Go", "Left", "Right", "Bottom" }) MenuItem(panel, view, "Toggle", panel);
            GameObject edit = DropDown("Edit", bar, 1, typeof(uiMenuEdit));
            // Edit items use their name as the action, with an empty value.
            foreach (string action in new[] { "Delete", "Open", "NewFile", "NewFolder" }) MenuItem(action, edit, action, "");
            GameObject scene = DropDown("Scene", bar, 2, typeof(uiMenuScene));
            // With a null menu, MenuItem makes a parentless item whose menu field is null. That
            // item is used as the scene entry prefab, so Quit is the only item under Scene at
            // build time.
            scene.GetComponent<uiMenuScene>().sceneMenuPrefab = Prefab(MenuItem("Scene", null, "LoadScene", ""));
            MenuItem("Quit", scene, "Quit", "");
            MenuItem("Sheet", DropDown("Sheets", bar, 3, typeof(uiMenuSheets)), "Open", "Sheets");
            MenuItem("Slide", DropDown("Slides", bar, 4, typeof(uiMenuSlides)), "New", "Slide");
            MenuItem("Layer", DropDown("Pixels", bar, 5, typeof(uiMenuPixels)), "New", "Layer");
            // No handler type is passed, so the Windows drop-down has only uiMenu and its layout
            // group.
            GameObject windows = DropDown("Windows", bar, 6);
            windows.GetComponent<uiMenu>().itemPrefab = Prefab(MenuItem("Window", null, "Select", ""));
            main.DesktopMenu = windows.GetComponent<uiMenu>();

            // The panels: each holds its content and the handle on its inner edge that resizes it. The
            // bottom one comes first, so its size is restored before the side handles fit their panels.
            GameObject bottom = Panel("Bottom", canvas, typeof(uiPanelBottom), 0, 0, 1, 0, 0.5f, 0, 0, 100);
            // Find gets the stretched Content child that Panel creates.
            bottom.GetComponent<uiPanelBottom>().content = bottom.transform.Find("Content");
            GameObject yb = Handle(bottom);
            // The handle straddles the panel's top edge with a centre pivot. Setting sizeDelta
            // after Anchor replaces Handle's 6×0 size with 0×6, so it spans the panel's width and
            // is 6 high.
            Anchor(yb, 0, 1, 1, 1, 0.5f, 0.5f).sizeDelta = new Vector2(0, 6);
            yb.GetComponent<uiResize>().panelYB = (RectTransform)bottom.transform;
            // The left panel hugs the left edge with a left-middle pivot and stretches vertically:
            // 100 wide, full height.
            GameObject left = Panel("Left", canvas, typeof(uiPanelLeft), 0, 0, 0, 1, 0, 0.5f, 100, 0);
            left.GetComponent<uiPanelLeft>().content = left.transform.Find("Content");
            // This handle sits on the left panel's right edge and stretches vertically; Handle's
            // 6×0 size makes it 6 wide and full height.
            Anchor(Handle(left), 1, 0, 1, 1, 0.5f, 0.5f).GetComponent<uiResize>().panelXL = (RectTransform)left.transform;
            GameObject right = Panel("Right", canvas, typeof(uiPanelRight), 1, 0, 1, 1, 1, 0.5f, 100, 0);
            right.GetComponent<uiPanelRight>().content = right.transform.Find("Content");
            // The right panel's handle mirrors the left one and sits on the panel's left (inner)
            // edge.
            Anchor(Handle(right), 0, 0, 0, 1, 0.5f, 0.5f).GetComponent<uiResize>().panelXR = (RectTransform)right.transform;
        }

        /// <summary>
        /// Sets anchors and pivot, then zeroes anchoredPosition so the pivot lands exactly on the
        /// anchor point. It returns the RectTransform so callers can chain a size. The cast throws
        /// if the object has a plain Transform.
        /// </summary>
        static RectTransform Anchor(GameObject go, float x0, float y0, float x1, float y1, float px, float py)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = new Vector2(x0, y0); rt.anchorMax = new Vector2(x1, y1); rt.pivot = new Vector2(px, py);
            rt.anchoredPosition = Vector2.zero;
            return rt;
        }

        /// <summary>A drop-down on the bar: uiMenu and its handler on the root, child 0 the header; its items line up under it.</summary>
        static GameObject DropDown(string name, GameObject bar, int column, params Type[] handler)
        {
            // x = -900 + 130 × column, so column 6 lands at -120. Each drop-down is 120 wide,
            // which leaves 10 px between neighbours.
            GameObject menu = At(UI(name, bar.transform, 120, 34, typeof(uiMenu), typeof(VerticalLayoutGroup)), -900 + 130 * column, 0);
            // handler is a params array, so a call with no types adds nothing here.
            foreach (Type t in handler) menu.AddComponent(t);
            // The header is the first child created, so it is child 0. Its label is the
            // drop-down's name.
            Text("Text", UI("Header", menu.transform, 120, 34, typeof(Image)).transform, name, 120, 34);
            return menu;
        }

        /// <summary>An item: its Image, uiMenuItem, child 0 the checkbox, child 1 the label, under the menu's other items.</summary>
        static GameObject MenuItem(string name, GameObject menu, string action, string value)
        {
            Transform parent = menu != null ? menu.transform : null;
            // Arguments run left to right, so childCount already counts both the header and the
            // new item: the first item gets y = -34 × 2 = -68. An item with no parent gets -34.
            GameObject item = At(UI(name, parent, 200, 34, typeof(Image), typeof(uiMenuItem)), 40, parent != null ? -34 * parent.childCount : -34);
            var mi = item.GetComponent<uiMenuItem>();
            mi.menu = menu != null ? menu.GetComponent<uiMenu>() : null;
            mi.action = action; mi.value = value;
            // The checkbox is 20×20 at x -85. It starts fully transparent, so it only shows once
            // something gives it a colour.
            mi.checkbox = At(UI("Check", item.transform, 20, 20, typeof(RawImage)), -85, 0).GetComponent<RawImage>();
            mi.checkbox.color = Color.clear;
            // The label is created after the checkbox, so it is child 1.
            Text("Text", item.transform, name, 160, 34);
            return item;
        }

        /// <summary>
        /// On a stretched axis, a size of 0 means the panel matches the canvas; on the other axis,
        /// the size is the thickness. For example, Bottom uses anchors x 0..1 at y 0 with size (0,
        /// 100): full width, 100 high.
        /// </summary>
        static GameObject Panel(string name, GameObject canvas, Type kind, float x0, float y0, float x1, float y1, float px, float py, float w, float h)
        {
            GameObject panel = UI(name, canvas.transform, 0, 0, typeof(Image), kind);
            Anchor(panel, x0, y0, x1, y1, px, py).sizeDelta = new Vector2(w, h);
            // Content fills the panel; each panel's script gets it through Find("Content").
            Stretch(UI("Content", panel.transform, 0, 0));
            return panel;
        }

        /// <summary>
        /// The handle is 6 wide and 0 high; callers anchor it to the panel's inner edge.
        /// </summary>
        static GameObject Handle(GameObject panel) => UI("Resize", panel.transform, 6, 0, typeof(Image), typeof(uiResize));
    }
}
