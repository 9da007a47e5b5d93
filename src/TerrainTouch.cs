/*
 * Moves this object to the point where a ray from the main camera through the mouse meets
 * goTerrain's collider: during a drag, on the frame the right button goes down, and every frame
 * while dragFlag is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TerrainTouch : MonoBehaviour, IDragHandler
{
    public GameObject goTerrain;
    public uiMain main;
    public bool dragFlag;

    private void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }

    }

    public void OnDrag(PointerEventData eventData)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Only goTerrain's collider is tested, so other objects can't block the ray; a miss leaves
        // the position as it was.
        if (goTerrain.GetComponent<Collider>().Raycast(ray, out hit, float.PositiveInfinity))
        {
            transform.position = hit.point;
        }
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(1) || dragFlag)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (goTerrain.GetComponent<Collider>().Raycast(ray, out hit, float.PositiveInfinity))
            {
                transform.position = hit.point;
            }
        }
    }

}
