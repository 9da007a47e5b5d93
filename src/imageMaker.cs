/*
 * On start, makes a texture the width of the screen and the height of this RectTransform, and
 * shows a copy of it with a short red diagonal in the RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class imageMaker : MonoBehaviour
{
    public RawImage foo;
    // Start is called before the first frame update
    void Start()
    {
        DrawMap();
    }

    public void DrawMap()
    {

        // Only the size of this texture is used; DoTexture2D never reads its pixels.
        Texture2D texture = new Texture2D(Screen.width, (int)GetComponent<RectTransform>().sizeDelta.y);

        foo.texture = DoTexture2D(texture);
    }

    public Texture2D DoTexture2D(Texture2D sourceImage)
    {
        Texture2D tbuild = new Texture2D(sourceImage.width, sourceImage.height);

        // Marks pixels (1,1) through (10,10) in red, drawing a ten-pixel diagonal near the
        // bottom-left corner. Apply uploads them to the GPU.
        tbuild.SetPixel(10, 10, Color.red);
        tbuild.SetPixel(1, 1, Color.red);
        tbuild.SetPixel(2, 2, Color.red);
        tbuild.SetPixel(3, 3, Color.red);
        tbuild.SetPixel(4, 4, Color.red);
        tbuild.SetPixel(5, 5, Color.red);
        tbuild.SetPixel(6, 6, Color.red);
        tbuild.SetPixel(7, 7, Color.red);
        tbuild.SetPixel(8, 8, Color.red);
        tbuild.SetPixel(9, 9, Color.red);
        tbuild.Apply();
        return tbuild;
    }


}
