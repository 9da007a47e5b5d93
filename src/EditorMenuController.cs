/*
 * Remembers which menu button was last released, as reported through SelectMenuItem.
 */
using UnityEngine;

public class EditorMenuController : MonoBehaviour
{

    public GameObject selected;

    public void SelectMenuItem(GameObject who)
    {
        selected = who;

    }
}
