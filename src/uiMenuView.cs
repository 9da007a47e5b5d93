/*
 * Drives a view-toggle menu in which each child uiMenuItem with action "Toggle" names one of five
 * panels held on uiMain: Menus, Go, Left, Right or Bottom. Refresh keeps the menu in step with
 * those panels. It removes items whose panel reference on main is null and shows a white or clear
 * checkbox for panels that are active or inactive. uiMenuSelected flips the chosen panel's active
 * state, asks main to refit the resizers, then calls Refresh so the checkboxes match. Both rely on
 * main, which Awake fills from the object tagged "MAIN" when no reference was set in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class uiMenuView : MonoBehaviour
{
    /// <summary>
    /// Shared hub holding the panel references this menu reads and toggles; assigned in the
    /// Inspector or found in Awake.
    /// </summary>
    public uiMain main;
    private void Awake()
    {
        // The tag lookup runs only when nothing was assigned, so an Inspector reference takes
        // precedence.
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
    }

    // Start is called before the first frame update
    public void Start()
    {
        // Refresh runs in Start rather than Awake so that the left, right and bottom panels, which
        // store themselves on main in their own Awake, are already registered when it checks them
        // for null.
        Refresh();
    }

    /// <summary>
    /// Five blocks, one per panel, follow the same pattern; an item is affected only when its value
    /// exactly matches "Menus", "Go", "Left", "Right" or "Bottom", case included.
    /// </summary>
    public void Refresh()
    {
        // A panel that never registered on main has no place in the menu, so its toggle items are
        // removed rather than shown unchecked.
        if (main.menus == null)
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Menus")
                {
                    // Destroy is deferred until the end of the frame, so childCount and the child
                    // indices stay stable while the loop keeps scanning.
                    Destroy(transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Menus")
                {
                    // activeSelf reads the panel's own flag, so a panel switched on under a hidden
                    // parent still shows as checked.
                    if (main.menus.gameObject.activeSelf)
                    {
                        // The checkbox itself is never disabled; white shows the tick and
                        // Color.clear hides it without changing the layout.
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.white;
                    }
                    else
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.clear;
                    }
                }
            }
        }

        // Same remove-or-update handling as for Menus, here for the Go panel.
        if (main.go == null)
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Go")
                {
                    Destroy(transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Go")
                {
                    if (main.go.gameObject.activeSelf)
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.white;
                    }
                    else
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.clear;
                    }
                }
            }
        }

        if (main.left == null)
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Left")
                {
                    Destroy(transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Left")
                {
                    if (main.left.gameObject.activeSelf)
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.white;
                    }
                    else
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.clear;
                    }
                }
            }
        }

        if (main.right == null)
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Right")
                {
                    Destroy(transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Right")
                {
                    if (main.right.gameObject.activeSelf)
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.white;
                    }
                    else
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.clear;
                    }
                }
            }
        }

        // Hiding the bottom panel frees space under the side panels, because uiResize.Refresh only
        // counts it while it is active and enabled.
        if (main.bottom == null)
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Bottom")
                {
                    Destroy(transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            for (int i=0; i< transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<uiMenuItem>()!=null && transform.GetChild(i).GetComponent<uiMenuItem>().action == "Toggle" && transform.GetChild(i).GetComponent<uiMenuItem>().value == "Bottom")
                {
                    if (main.bottom.gameObject.activeSelf)
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.white;
                    }
                    else
                    {
                        transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.clear;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called with the picked menu item; who must carry a uiMenuItem, whose action and value
    /// strings select what happens. Only "Toggle" is handled, and any other action or an unknown
    /// value does nothing.
    /// </summary>
    public void uiMenuSelected(GameObject who)
    {
        string action = who.GetComponent<uiMenuItem>().action;
        string value = who.GetComponent<uiMenuItem>().value;
        Debug.Log("uiMenuView " + action + "=" + value);

        if (action == "Toggle")
        {
            if (value == "Menus")
            {
                // A null panel reference means Refresh has already removed this item, so the click
                // is ignored.
                if (main.menus != null)
                {
                    if (main.menus.gameObject.activeSelf)
                    {
                        main.menus.gameObject.SetActive(false);
                        // Only the Menus branch notifies main when hiding, passing this view;
                        // showing the panel again makes no matching call.
                        main.HideMenus(GetComponent<uiMenuView>());
                    }
                    else
                    {
                        main.menus.gameObject.SetActive(true);
                    }
                    // Passing null asks main to refresh every registered uiResize, so the side
                    // panels re-fit the space the toggled panel freed or took; Refresh then moves
                    // the checkbox to the new state.
                    main.RefreshAllResizers(null);
                    Refresh();
                }
                // Each branch returns once its value has matched, so a single click flips at most
                // one panel.
                return;
            }
            if (value == "Go")
            {
                if (main.go != null)
                {
                    if (main.go.gameObject.activeSelf)
                    {
                        main.go.gameObject.SetActive(false);
                    }
                    else
                    {
                        main.go.gameObject.SetActive(true);
                    }
                    main.RefreshAllResizers(null);
                    Refresh();
                }
                return;            
            }
            if (value == "Left")
            {
                if (main.left != null)
                {
                    if (main.left.gameObject.activeSelf)
                    {
                        main.left.gameObject.SetActive(false);
                    }
                    else
                    {
                        main.left.gameObject.SetActive(true);
                    }
                    main.RefreshAllResizers(null);
                    Refresh();
                }
                return;
            }
            if (value == "Right")
            {
                if (main.right != null)
                {
                    if (main.right.gameObject.activeSelf)
                    {
                        main.right.gameObject.SetActive(false);
                    }
                    else
                    {
                        main.right.gameObject.SetActive(true);
                    }
                    main.RefreshAllResizers(null);
                    Refresh();
                }
                return;
            }
            if (value == "Bottom")
            {
                if (main.bottom != null)
                {
                    if (main.bottom.gameObject.activeSelf)
                    {
                        main.bottom.gameObject.SetActive(false);
                    }
                    else
                    {
                        main.bottom.gameObject.SetActive(true);
                    }
                    main.RefreshAllResizers(null);
                    Refresh();
                }
                return;            
            }
        }
    }    
}
