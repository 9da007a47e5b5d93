/*
 * Holds the editor reference that each child layer reads in its Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pixLayers : MonoBehaviour
{
    public pixEditor editor;
}
