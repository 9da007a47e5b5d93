/*
 * Holds the shared menu colors and the menu_focus flag, and lays out the menu bar at one height.
 * SetHeight applies the height and colors down three levels of children, then asks whichever of
 * the nav, map, HUD and editor panels are assigned to resize.
 */
using TMPro;
using UnityEngine;

public class CanvasMenuManager : MonoBehaviour
{
    public bool menu_focus;

    public CanvasHudManager hud;
    public CanvasNavManager nav;
    public CanvasMapManager map;
    public CanvasEditorManager edi;

    public Color hover;
	public Color normal;
	public Color active;
	public Color background;
	public Color text_color1;

	public Color btnTextNormal;
	public Color btnBgNormal;

	public Color btnTextHover;
	public Color btnBgHover;

	public Color btnTextActive;
	public Color btnBgActive;

	public Color inpTextNormal;
	public Color inpBgNormal;

	public Color inpTextHover;
	public Color inpBgHover;

	public Color inpTextActive;
	public Color inpBgActive;

    public FollowTerrain followTer;

    public int height = 42;
    public int font_size = 24;

	/// <summary>
	/// Applies the stored height each time the object is enabled.
	/// </summary>
	private void OnEnable()
    {
        SetHeight(height);
    }

    public void SetHeight(int hght)
    {
        height = hght;

		GetComponent<UnityEngine.UI.Image>().color = background;
		GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, height);
        // Every child and grandchild needs a RectTransform and every grandchild an Image for these
        // lookups; only great-grandchildren with a TMP_Text get the font size and color.
        foreach(Transform child in transform)
        {
        	child.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(child.gameObject.GetComponent<RectTransform>().sizeDelta.x, height);
			foreach(Transform child2 in child)
			{
				child2.gameObject.GetComponent<UnityEngine.UI.Image>().color = normal;
				child2.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(child2.gameObject.GetComponent<RectTransform>().sizeDelta.x, height);
				foreach(Transform child3 in child2)
				{
					child3.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(child3.gameObject.GetComponent<RectTransform>().sizeDelta.x, height);
					if(child3.gameObject.GetComponent<TMP_Text>())
					{
						child3.gameObject.GetComponent<TMP_Text>().fontSize = font_size;
						child3.gameObject.GetComponent<TMP_Text>().color = text_color1;
					}
				}
			}
		}
        // nav resizes before map, whose Resize reads the nav and menu heights.
        if(nav != null)
            nav.Resize();

        if(map != null)
            map.Resize();

        if(hud != null)
            hud.Resize();

        if(edi != null)
            edi.Resize();
	}
	
	public void Resize()
	{
		SetHeight(height);
	}

	/// <summary>
	/// Empty receiver for the message CanvasMenuBtnController sends upwards on release.
	/// </summary>
	public void CanvasMenuSelected(GameObject who)
	{
	}
}
