/*
 * Lets the crop frame be moved by dragging or, with Shift held, resized freely in width and
 * height. Unlike image layers, it selects nothing in the editor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pixToolLayer : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerMoveHandler
{
    private RawImage layerImage;
    public float zoom = 1;
    public Vector2 startAt ;

    public bool tool_drag;
    public bool tool_resize;
    // Start is called before the first frame update
    void Start()
    {
       
       layerImage = GetComponent<RawImage>();
       zoom = 1;
    }

    /// <summary>
    /// Builds a texture of the given size filled with one colour, indexing j + width * i row by
    /// row.
    /// </summary>
    private Texture2D MakeCanvas(int width, int height,Color color)
    {
        Color[] tab = new Color[width * height ];
        for (int i = 0; i < height; ++i)
            for (int j = 0; j < width; ++j)
                tab[j + width * i] = color;
        Texture2D a = new Texture2D(width, height);
        a.SetPixels(tab);
        a.Apply();
        return a;
    }
   
    public void OnPointerDown(PointerEventData eventData)
    {
       startAt  = Input.mousePosition;
       
       if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
       {
           tool_resize = true;
           return;
       }

       tool_drag = true;
    }
    /// <summary>
    /// Sets the frame's size directly; pixEditor's crop reads this size as the pixel width and
    /// height.
    /// </summary>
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
            // Adds the mouse movement since the last event and then resets startAt, so each move
            // adds only its own step.
            layerImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                layerImage.GetComponent<RectTransform>().anchoredPosition.x + (Input.mousePosition.x - startAt.x),
                layerImage.GetComponent<RectTransform>().anchoredPosition.y + (Input.mousePosition.y - startAt.y));

            startAt = Input.mousePosition;
        }

        if (tool_resize)
        {
            // Width and height follow the mouse separately, with no aspect lock. A 100 x 50 frame
            // with a move of (+10,-5) becomes 110 x 45.
            layerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
                layerImage.GetComponent<RectTransform>().sizeDelta.x + (Input.mousePosition.x - startAt.x),
                layerImage.GetComponent<RectTransform>().sizeDelta.y + (Input.mousePosition.y - startAt.y));

            startAt = Input.mousePosition;
        }
    }
}
