/*
 * On a click on this object's collider, deselects the editor, but only when the click lands
 * between the editor panel's width from the left edge and the map panel's width from the right
 * edge.
 */
using UnityEngine;

public class PauseCube : MonoBehaviour
{

    public FollowTerrain followTer;
    public CanvasNavManager nav;

    public void OnMouseDown()
    {

        if (Input.mousePosition.x > nav.editor.GetComponent<RectTransform>().sizeDelta.x
            && Input.mousePosition.x < Screen.width - nav.map.GetComponent<RectTransform>().sizeDelta.x
        )
        {
            Debug.Log("PauseCube DOWN:" + Input.mousePosition.x + " and " + nav.editor.GetComponent<RectTransform>().sizeDelta.x);
            nav.OnEditorDeselect();
        }
    }

}
