/*
 * Receives menu picks sent upward by uiMenuItem and only logs each item's action and value, so no
 * pick changes any state.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UIElements;
using TMPro;

public class uiMenuPixels : MonoBehaviour
{
    // Start is called before the first frame update
    public void Start()
    {
    }

    public void uiMenuSelected(GameObject who)
    {
        var action = who.GetComponent<uiMenuItem>().action;
        var value = who.GetComponent<uiMenuItem>().value;

        Debug.Log("uiMenuLayers "+action+"="+value);
    }
}
