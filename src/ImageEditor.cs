using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageEditor : MonoBehaviour
{

    private IEnumerator TakeScreenshotAndShow()
    {
        // Screen capture must wait until rendering for the frame has finished, or the captured
        // texture is incomplete.
        yield return new WaitForEndOfFrame();
        Texture2D texture = ScreenCapture.CaptureScreenshotAsTexture();
        texture.Apply();
        // The crop rect comes from the crop image's RectTransform: sizeDelta gives height then
        // width (note the order), anchoredPosition gives the lower-left corner in pixels.
        Texture2D croppedTexture = CropTexture(texture,
            (int)crop.GetComponent<RectTransform>().sizeDelta.y, (int)crop.GetComponent<RectTransform>().sizeDelta.x,
            (int)crop.GetComponent<RectTransform>().anchoredPosition.x, (int)crop.GetComponent<RectTransform>().anchoredPosition.y);
        Destroy(texture);
        crop.texture = croppedTexture;
    }
    [SerializeField] private Image whereToShowScreenshot;
    public RawImage crop;
    public bool takeIt;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (takeIt)
        {
            // One-shot flag, cleared before starting the coroutine so each set yields one capture.
            takeIt = false;
            StartCoroutine(TakeScreenshotAndShow());
        }
    }

    /// <summary>
    /// Copies the rect row by row from the bottom row up. Example: a 100x50 rect at (10,20) takes
    /// columns 10..109 of rows 20..69, 5000 pixels, each in its place. Entries the source can't fill
    /// stay at default (0,0,0,0).
    /// </summary>
    public Texture2D CropTexture(Texture2D inTexture, int height, int width, int posX, int posY)
    {

        int textureWidth = inTexture.width;
        int textureHeight = inTexture.height;
        Color[] c = new Color[width * height];

        for (int h = 0; h < textureHeight; h++)
        {
            for (int w = 0; w < textureWidth; w++)
            {
                if (w >= posX && w < posX + width && h >= posY && h < posY + height)
                {
                    c[(h - posY) * width + w - posX] = inTexture.GetPixel(w, h);
                }
            }

        }
        Texture2D tex = new Texture2D(width, height);
        tex.SetPixels(c);
        tex.Apply();
        return tex;
    }

}
