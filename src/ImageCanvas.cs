/*
 * Pans or zooms a RawImage with the left mouse button: a press with Shift held zooms, a plain
 * press drags, and release ends both. Because startAt is reset after each step, each frame
 * measures only the mouse movement since the previous frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class ImageCanvas : MonoBehaviour
{
    public Vector2 dimensions;
    public bool tool_zoom;
    public float zoom = 1f;
    public RawImage background;
    public bool tool_drag;
    Vector2 startAt;



    // Start is called before the first frame update
    void Start()
    {
        zoom = 1f;
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {
            startAt = Input.mousePosition;

            // Shift is read only at the press, so letting go of it mid-gesture does not switch
            // tools.
            if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
            {
                tool_zoom = true;
            }
            else tool_drag = true; 
        }

        if(Input.GetMouseButtonUp(0))
        {
            tool_drag = false;
            tool_zoom = false;
        }
        
        if(tool_zoom == true)
        {
            
            float distX = Input.mousePosition.x - startAt.x;
            if (distX > 0 || distX < 0)
            {
                float percentOfImage = distX / background.texture.width;
                // The zoom factor for each frame comes from horizontal movement: 100 pixels right
                // on a texture 1000 pixels wide gives 1 + 0.1 × 0.02 = 1.002. Moving left gives a
                // factor below 1, which shrinks the image.
                zoom = 1f + (percentOfImage * 0.02f);
                Debug.Log("ZOOM:" + zoom);
            }
            else zoom = 1f;

            // Scaling runs every frame while zooming; a frame with no horizontal move scales by 1.
            background.GetComponent<RectTransform>().sizeDelta = new Vector2(background.GetComponent<RectTransform>().sizeDelta.x * zoom, background.GetComponent<RectTransform>().sizeDelta.y * zoom);
            startAt = Input.mousePosition;

        }

        if(tool_drag == true)
        {

            // Adds the mouse movement, in screen pixels, to the anchored position.
            background.GetComponent<RectTransform>().anchoredPosition = new Vector2(background.GetComponent<RectTransform>().anchoredPosition.x + (Input.mousePosition.x - startAt.x), background.GetComponent<RectTransform>().anchoredPosition.y + (Input.mousePosition.y - startAt.y));
            startAt = Input.mousePosition;

        }


    }
}
