/*
 * On Awake, sends CanvasStylerAwake with its own GameObject up the parent chain so an ancestor can
 * register it; Refresh does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class CanvasStyleItem : MonoBehaviour
{
    public CanvasStyleManager style;
    public string type;

    private void Awake()
    {
        SendMessageUpwards("CanvasStylerAwake", gameObject);
    }

    public void Refresh()
    {
    }
}
