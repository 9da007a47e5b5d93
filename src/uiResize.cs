/*
 * Implements a drag handle that resizes any of the bottom, left and right panels assigned to it,
 * and keeps the side panels fitted between the top bars and the bottom panel. Start applies sizes
 * saved in PlayerPrefs. Pressing the handle starts the ResizePanel coroutine, which follows the
 * mouse each frame until release. Each step saves the new size, calls Refresh and asks main to
 * refresh its resizers. Awake registers the handle with main, so menu toggles can trigger Refresh
 * as well.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class uiResize : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public uiMain main;
    bool resize = false;
    public float startX;
    public float startY;
    public float startWidth;
    public float startHeight;
    /// <summary>
    /// Smallest panel size in pixels; Start replaces this default with main.style.height.
    /// </summary>
    public int sizeMin = 34;

    public RectTransform panelYB;
    public RectTransform panelXL;
    public RectTransform panelXR;

    public RectTransform bg;

    void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }

        main.RegisterResizer(GetComponent<uiResize>());
    }

    // Start is called before the first frame update
    void Start()
    {
        sizeMin = main.style.height;

        GetComponent<Image>().color = Color.clear;

        // Seeds 100 pixels for any size never saved, so the reads below always find a value.
        if (!PlayerPrefs.HasKey("uiYBHeight"))
        {
            PlayerPrefs.SetInt("uiYBHeight", 100);
        }

        if (!PlayerPrefs.HasKey("uiXLWidth"))
        {
            PlayerPrefs.SetInt("uiXLWidth", 100);
        }

        if (!PlayerPrefs.HasKey("uiXRWidth"))
        {
            PlayerPrefs.SetInt("uiXRWidth", 100);
        }

        if (panelYB != null)
        {
            panelYB.sizeDelta = new Vector2(panelYB.sizeDelta.x, PlayerPrefs.GetInt("uiYBHeight"));
        }

        if (panelXL != null)
        {
            panelXL.sizeDelta = new Vector2(PlayerPrefs.GetInt("uiXLWidth"), panelXL.sizeDelta.y);
        }

        if (panelXR != null)
        {
            panelXR.sizeDelta = new Vector2(PlayerPrefs.GetInt("uiXRWidth"), panelXR.sizeDelta.y);
        }

        Refresh();

    }


    public void OnPointerDown(PointerEventData eventData)
    {
        // Records the press point and the current size; each drag step measures from these, not
        // from the previous frame.
        resize = true;
        startX = eventData.position.x;
        startY = eventData.position.y;
        if (panelYB != null)
        {
             startHeight = panelYB.sizeDelta.y;
        }
        if (panelXL != null)
        {
             startWidth = panelXL.sizeDelta.x;
        }
        if (panelXR != null)
        {
             startWidth = panelXR.sizeDelta.x;
        }

        StartCoroutine(ResizePanel());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Clearing the flag ends the coroutine's loop at its next check.
        resize = false;
    }


    public IEnumerator ResizePanel()
    {
        yield return null;
        while (resize)
        {
            //get the mouse position and add the dragging difference
            yield return null;

            if (panelYB != null)
            {
                // Dragging down increases delta, so the bottom panel shrinks. A start height of 100
                // and a 30 pixel drag down give 70, never below sizeMin.
                float delta = startY - Input.mousePosition.y;
                float size = startHeight - delta;
                size = Mathf.Max(size, sizeMin);
                panelYB.sizeDelta = new Vector2(panelYB.sizeDelta.x, size);
                PlayerPrefs.SetInt("uiYBHeight", (int)(size));
            }
            if (panelXL != null)
            {
                // Dragging right makes delta negative and widens the left panel: 100 wide and 20
                // pixels right gives 120.
                float delta = (startX - Input.mousePosition.x);
                float size = startWidth - delta;
                size = Mathf.Max(size, sizeMin);
                panelXL.sizeDelta = new Vector2(size, panelXL.sizeDelta.y);
                PlayerPrefs.SetInt("uiXLWidth", (int)(size));
            }
            if (panelXR != null)
            {
                // The sign is reversed for the right panel, so dragging left widens it: 100 wide
                // and 20 pixels left gives 120.
                float delta = (Input.mousePosition.x - startX);
                float size = startWidth - delta;
                size = Mathf.Max(size, sizeMin);
                panelXR.sizeDelta = new Vector2(size, panelXR.sizeDelta.y);
                PlayerPrefs.SetInt("uiXRWidth", (int)(size));
            }

            Refresh();
            // The Refresh above refits this handle's own panels first; main then receives this
            // handle in the call that refreshes its registered resizers.
            main.RefreshAllResizers(GetComponent<uiResize>());
        }
    }

    /// <summary>
    /// Sets each assigned side panel's vertical offsets so it sits below the active top bars and
    /// above the active bottom panel; inactive or unregistered panels take no room. With menus 30,
    /// go 40 and bottom 100 high, offsetMax.y becomes -70 and offsetMin.y becomes 100.
    /// </summary>
    public void Refresh()
    {
        if (panelXL != null)
        {
            float yMax = 0.0f;
            float yMin = 0.0f;

            if (main.menus != null && main.menus.isActiveAndEnabled)
            {
                yMax += main.menus.GetComponent<RectTransform>().sizeDelta.y;
            }

            if (main.go != null && main.go.isActiveAndEnabled)
            {
                yMax += main.go.GetComponent<RectTransform>().sizeDelta.y;
            }

            if (main.bottom != null && main.bottom.isActiveAndEnabled)
            {
                yMin += main.bottom.GetComponent<RectTransform>().sizeDelta.y;
            }

            panelXL.GetComponent<RectTransform>().offsetMax = new Vector2(panelXL.GetComponent<RectTransform>().offsetMax.x, -yMax);
            panelXL.GetComponent<RectTransform>().offsetMin = new Vector2(panelXL.GetComponent<RectTransform>().offsetMin.x, yMin);
        }

        if (panelXR != null)
        {
            float yMax = 0.0f;
            float yMin = 0.0f;

            if (main.menus != null && main.menus.isActiveAndEnabled)
            {
                yMax += main.menus.GetComponent<RectTransform>().sizeDelta.y;
            }

            if (main.go != null && main.go.isActiveAndEnabled)
            {
                yMax += main.go.GetComponent<RectTransform>().sizeDelta.y;
            }

            if (main.bottom != null && main.bottom.isActiveAndEnabled)
            {
                yMin += main.bottom.GetComponent<RectTransform>().sizeDelta.y;
            }

            panelXR.GetComponent<RectTransform>().offsetMax = new Vector2(panelXR.GetComponent<RectTransform>().offsetMax.x, -yMax);
            panelXR.GetComponent<RectTransform>().offsetMin = new Vector2(panelXR.GetComponent<RectTransform>().offsetMin.x, yMin);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // A half-transparent white tint, alpha 128 of 255, marks the handle while the pointer is
        // over it.
        GetComponent<Image>().color = new Color32(255, 255, 255, 128);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Color.clear hides the handle again; only its color changes, and the Image component
        // itself stays enabled.
        GetComponent<Image>().color = Color.clear;
    }
}
