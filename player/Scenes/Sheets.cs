// Scene "Sheets": a timeline file's slides as a table of rows, with menu bar, nav bar and map panel (DESIGN.md "Scenes").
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
        // The table's columns: SheetRow's field, its cell's name and the field's XPath in a slide.
        static readonly string[][] SheetColumns =
        {
            new[] { "author", "AUTHOR", "who/title" }, new[] { "email", "EMAIL", "who/email" },
            new[] { "created", "CREATED", "who/created" }, new[] { "modified", "MODIFIED", "who/modified" },
            new[] { "title", "TITLE", "what/title" }, new[] { "body", "BODY", "what/body" }, new[] { "ticks", "TICKS", "when/ticks" },
            new[] { "bg", "BG", "what/bg" }, new[] { "fg", "FG", "what/fg" }, new[] { "fg2", "FG2", "what/fg2" },
            new[] { "where", "WHERE", "where/title" }, new[] { "latitude", "LATITUDE", "where/latitude" },
            new[] { "longitude", "LONGITUDE", "where/longitude" }, new[] { "zoom", "ZOOM", "where/zoom" },
        };

        /// <summary>
        /// Builds the Sheets scene, the builder that Register pairs with the name "Sheets". It
        /// makes an event system and canvas first, then the scrolling table, the menu bar, the nav
        /// bar and the map panel, and last the cross-references that let the table, nav manager,
        /// menus and map reach each other.
        /// </summary>
        static void Sheets()
        {
            // uGUI delivers pointer and keyboard input to buttons and input fields only through an
            // EventSystem, so without this object no click or edit in the scene would reach its
            // handler.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject canvas = Canvas();

            // The table, left of the map and below the bars: rows under Sheet/Rows (the ScrollRect's content).
            GameObject table = UI("Sheet", canvas.transform, 0, 0, typeof(Image), typeof(ScrollRect));
            RectTransform tr = Stretch(table);
            // The 400 keeps the table clear of the map panel, which is 400 wide at the right edge.
            // The 76 keeps it under the two bars: 42 for the menu bar plus 34 for the nav bar.
            tr.offsetMax = new Vector2(-400, -76);
            // Inside Scenes the bare name Sheets means this method, so global:: is needed to reach
            // the component type of the same name.
            var sheets = table.AddComponent<global::Sheets>();
            // The rows are 15 * 120 = 1800 wide: the 120-wide action cell plus one 120-wide cell
            // for each of the 14 entries in SheetColumns. SheetRowPrefab gives each row the same
            // width.
            sheets.rows = Pin(UI("Rows", table.transform, 15 * 120, 0, typeof(VerticalLayoutGroup)), 0, 1);
            // The ScrollRect moves whatever RectTransform is its content, so pointing it at Rows
            // scrolls the whole list while the Sheet frame stays put.
            table.GetComponent<ScrollRect>().content = (RectTransform)sheets.rows;
            sheets.rowPrefab = SheetRowPrefab();
            sheets.googleAPIKey = "YOUR_GOOGLE_API_KEY";

            // The menu bar hangs from the top edge at y 0 and is 42 high, which is why the nav bar
            // below is placed at -42.
            GameObject menuBar = Bar("Menu", canvas.transform, 42, 0);
            menuBar.AddComponent<Image>();
            var menu = menuBar.AddComponent<CanvasMenuManager>();
            menu.normal = new Color(0.15f, 0.15f, 0.2f); menu.hover = new Color(0.3f, 0.3f, 0.5f); menu.active = new Color(0.5f, 0.5f, 0.8f);
            menu.background = Color.black; menu.text_color1 = Color.white;
            var sheetsMenu = menuBar.AddComponent<cmSheetsMenu>();
            // Each drop-down header is 120 wide, so the x offsets 0, 120 and 240 put File, Window
            // and Fields side by side from the left.
            Menu(menu, "File", 0, "New Sheet", "New Row", "Clean", "Order", "Reload", "Exit");
            Menu(menu, "Window", 120, "Desktop", "Timeline", "Sheets");
            // The Fields items are the first entry of every SheetColumns row, so the menu lists
            // the same 14 fields, in the same order, as the table's columns.
            GameObject fields = Menu(menu, "Fields", 240, Array.ConvertAll(SheetColumns, c => c[0]));
            fields.AddComponent<cmNodesMenu>().sheets = sheets;
            fields.AddComponent<cmFieldsMenu>();

            // The nav bar starts where the 42-high menu bar ends and is 34 high; the two together
            // give the 76 kept free above the table.
            GameObject navBar = Bar("Nav", canvas.transform, 34, -42);
            navBar.AddComponent<Image>();
            var nav = navBar.AddComponent<SheetsNavManager>();
            TMP_InputField path = At(Input("Path", navBar.transform, 800, 34).gameObject, -100, 0).GetComponent<TMP_InputField>();
            Button go = Button("Go", navBar.transform, "Go", 100, 34);
            At(go.gameObject, 400, 0);
            // The handlers are named by string literals, which the compiler does not check against
            // the methods of SheetsNavManager.
            On(path.onSelect, nav, "OnSelect");
            On(path.onDeselect, nav, "OnDeselect");
            On(go.onClick, nav, "GoBtn");
            // The nav manager and the table point at each other and share the one path field, and
            // the File menu's handler gets both, so all three act on the same address.
            nav.path = path; nav.sheets = sheets;
            sheets.path = path; sheets.nav = nav;
            sheetsMenu.sheets = sheets; sheetsMenu.nav = nav;

            // The map panel on the right, with the OnlineMaps image and the handle on its left edge.
            GameObject mapPanel = UI("Map", canvas.transform, 400, 0, typeof(Image));
            var mr = (RectTransform)mapPanel.transform;
            // Anchors from (1,0) to (1,1) pin the panel to the right edge at full height, and the
            // pivot at x 1 makes its 400 width extend leftward from that edge.
            mr.anchorMin = new Vector2(1, 0); mr.anchorMax = Vector2.one; mr.pivot = new Vector2(1, 0.5f);
            var map = mapPanel.AddComponent<SheetsMapManager>();
            GameObject mapImage = UI("OnlineMaps", mapPanel.transform, 400, 400, typeof(RawImage), typeof(OnlineMaps), typeof(OnlineMapsControlBase));
            map.mapImage = mapImage; map.menu = (RectTransform)menuBar.transform; map.nav = (RectTransform)navBar.transform;
            sheets.map = mapImage.GetComponent<OnlineMaps>();
            // The 21-wide strip is stretched by its anchors from (0,0) to (0,1) over the panel's
            // full height along its left edge.
            GameObject handle = UI("Resize", mapPanel.transform, 21, 0, typeof(Image));
            var hr = (RectTransform)handle.transform;
            hr.anchorMin = Vector2.zero; hr.anchorMax = new Vector2(0, 1);
            var resizer = handle.AddComponent<cmResizeMap>();
            resizer.manager = menu; resizer.mapSheets = map; resizer.panelX = mr; resizer.mapImage = mapImage;
            // ResizeBg is made under the canvas rather than under the map panel, so it does not
            // move with the panel.
            resizer.bg = (RectTransform)UI("ResizeBg", canvas.transform, 0, 0, typeof(Image)).transform;
            map.mapResizer = resizer;
            menuBar.transform.SetAsLastSibling(); // drawn last, so an open drop-down covers the nav bar and the map
        }

        /// <summary>A SheetRow: the action cell (number, Delete, Duplicate; then its field), then one SheetCell per column (field, then a marker), in a row.</summary>
        static GameObject SheetRowPrefab()
        {
            // The row is built with no parent, outside the canvas, and is 15 * 120 wide like Rows.
            // The HorizontalLayoutGroup lays out one 120-wide ACTION cell followed by 14 column
            // cells of 120 each, left to right.
            GameObject go = UI("SheetRow", null, 15 * 120, 30, typeof(HorizontalLayoutGroup), typeof(SheetRow));
            var row = go.GetComponent<SheetRow>();
            GameObject action = UI("ACTION", go.transform, 120, 30);
            GameObject actions = UI("Actions", action.transform, 120, 30);
            Text("Number", actions.transform, "", 30, 30);
            // Number is 30 wide. The 40-wide Delete and Duplicate buttons are placed at x 20 and
            // 60 inside the 120-wide Actions strip, and both clicks go to the row itself.
            On(At(Button("Delete", actions.transform, "-", 40, 30).gameObject, 20, 0).GetComponent<Button>().onClick, row, "DeleteBtnClick");
            On(At(Button("Duplicate", actions.transform, "+", 40, 30).gameObject, 60, 0).GetComponent<Button>().onClick, row, "DuplicateBtnClick");
            // The action field is a sibling of Actions inside ACTION, not inside Actions.
            // Selecting it reports to the row, as every column's field does.
            row.action = Input("Value", action.transform, 120, 30);
            On(row.action.onSelect, row, "OnSelect");
            for (int i = 0; i < SheetColumns.Length; i++)
            {
                // The cell object takes the upper-case second entry of its column, e.g. AUTHOR for
                // the first row of SheetColumns, so the cells follow the table's column order.
                var cell = UI(SheetColumns[i][1], go.transform, 120, 30).AddComponent<SheetCell>();
                cell.name = SheetColumns[i][2];
                cell.value = Input("Value", cell.transform, 120, 30);
                UI("More", cell.transform, 10, 30, typeof(Image));
                // Ending an edit goes to the cell while selecting goes to the row, so the row
                // hears of focus from any of its 15 fields.
                On(cell.value.onEndEdit, cell, "OnEndEdit");
                On(cell.value.onSelect, row, "OnSelect");
                // Reflection stores the field under the SheetRow member named by the column's
                // first entry, e.g. author. GetField returns null when SheetRow has no public
                // instance field of that name, and SetValue then throws, so every column in
                // SheetColumns needs a matching public field.
                typeof(SheetRow).GetField(SheetColumns[i][0]).SetValue(row, cell.value);
            }
            // The finished row becomes the template handed to the table as rowPrefab.
            return Prefab(go);
        }
    }
}
