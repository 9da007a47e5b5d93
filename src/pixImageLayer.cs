/*
 * Makes each image layer clickable and movable. A press selects the layer in the editor and starts
 * either a drag or, with Shift held, a proportional resize; later pointer moves apply it until
 * release. The editor is found through the pixLayers component on the parent, so a layer must be
 * created under that object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pixImageLayer : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerMoveHandler
{
    public pixEditor editor;
    public RawImage layerImage;
    public float zoom = 1;
    public Vector2 startAt ;

    public bool tool_drag;
    public bool tool_resize;

    Vector2 startAtSize;
    // Start is called before the first frame update
    void Start()
    {
       // Needs a parent with pixLayers. layerImage is taken from this object, so it shares this
       // object's RectTransform.
       editor = transform.parent.GetComponent<pixLayers>().editor;
       layerImage = GetComponent<RawImage>();
       zoom = 1;
    }

    public void SetTexture(Texture2D inTexture)
    {
        layerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(inTexture.width, inTexture.height);
        layerImage.texture = inTexture;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
         
        editor.SetSelected(GetComponent<pixImageLayer>());
        
       startAt  = Input.mousePosition;
       startAtSize =  layerImage.GetComponent<RectTransform>().sizeDelta;
       
       if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
       {
           tool_resize = true;
           return;
       }

       tool_drag = true;
    }
    public void Resize(int width, int height)
    {
        layerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        tool_drag = false;
        tool_resize = false;
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        if (tool_drag)
        {
            // Adds the mouse movement since the previous event, then resets startAt. Moving from
            // (100,100) to (110,95) shifts the layer by (+10,-5).
            layerImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                layerImage.GetComponent<RectTransform>().anchoredPosition.x + (Input.mousePosition.x - startAt.x),
                layerImage.GetComponent<RectTransform>().anchoredPosition.y + (Input.mousePosition.y - startAt.y));

            startAt = Input.mousePosition;
        }

        if (tool_resize)
        {
            // Only horizontal movement sets the scale, and the height follows it to keep the
            // aspect ratio. A 200 x 100 layer with the mouse moved 20 to the right gets scale 1.1
            // and becomes 220 x 110.
            float w = layerImage.GetComponent<RectTransform>().sizeDelta.x + (Input.mousePosition.x - startAt.x);
            float scale = w/startAtSize.x;
            float h = layerImage.GetComponent<RectTransform>().sizeDelta.y + (Input.mousePosition.y - startAt.y);
            
            w = startAtSize.x * scale;
            h = startAtSize.y * scale;

            layerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(w,h);
            
            startAt = Input.mousePosition;
            // The new size becomes the base for the next move, so scales build on each other
            // across events.
            startAtSize =  GetComponent<RectTransform>().sizeDelta;
        }
    }
}
