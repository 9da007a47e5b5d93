/*
 * Resizes the HUD first, then has nav redraw it, so the drawing sees the new size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasHudManager : MonoBehaviour
{
    public TMPro.TMP_Text YouAreHereText;
    public RectTransform YouAreHereRectTransform;
    public cmResizeHud hudResizer;

    public CanvasNavManager nav;

    public GameObject GridLine;
    public Transform gridTray;

    public FollowTerrain followTer;

    public void Resize()
    {
        hudResizer.Resize();
        nav.DrawHud();
    }
}
