using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the object tagged "MAIN": the parts of the Desktop scene register here (or are set in
/// the scene) so the other ui classes can reach each other, and it re-fits the panel resizers.
/// </summary>
public class uiMain : MonoBehaviour
{
    public uiCarpet carpet;
    public uiDesktop desktop;
    public uiMenu DesktopMenu;
    public uiConsole console;
    public uiWorld world;
    public NavManager go;
    public uiMenus menus;
    public uiPanelLeft left;
    public uiPanelRight right;
    public uiPanelBottom bottom;
    public uiStyle style;
    public uiLogin login;

    // True while a text body is being edited (uiFileEdit selects and leaves its field).
    public bool editMode = false;

    // Made at construction: uiResize.Awake may register before this Awake runs.
    private List<uiResize> resizers = new List<uiResize>();

    public void SetEditMode(bool on)
    {
        editMode = on;
    }

    /// <summary>
    /// Called when the menu bar is hidden: closes the drop-down of the calling view and every
    /// drop-down on the bar, and drops the menus' focus, so the bar comes back closed.
    /// </summary>
    public void HideMenus(uiMenuView view)
    {
        uiMenu.menu_focus = false;
        if (view != null && view.GetComponent<uiMenu>() != null) view.GetComponent<uiMenu>().HideMenu();
        if (menus != null)
        {
            foreach (uiMenu m in menus.GetComponentsInChildren<uiMenu>(true))
            {
                m.HideMenu();
            }
        }
    }

    public void RegisterResizer(uiResize r)
    {
        if (r != null && !resizers.Contains(r)) resizers.Add(r);
    }

    // Refreshes every registered resizer but except (null refreshes all).
    public void RefreshAllResizers(uiResize except)
    {
        foreach (uiResize r in resizers)
        {
            if (r != null && r != except) r.Refresh();
        }
    }
}
