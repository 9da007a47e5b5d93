/*
 * Shows an image in a UI RawImage and lets the mouse pan and zoom it. On start, a layer that is
 * not a tool loads a PNG from a fixed path. Command+V runs a file handshake: it deletes that PNG,
 * writes a trigger file, waits for the trigger to vanish and the PNG to reappear, then loads it.
 * Update keeps startAt and the two tool flags across frames, and each active tool resets startAt
 * every frame, so movement is applied as per-frame deltas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;

public class ImageLayer : MonoBehaviour
{
    public RawImage layerImage;

    public Texture2D fileTexture;
    /// <summary>
    /// When true, Start skips the initial load, and Update still runs the drag and zoom tools
    /// without a texture.
    /// </summary>
    public bool isTool;
    public Vector2 dimensions;

    /// <summary>
    /// Per-frame scale factor for sizeDelta, not a total zoom level; it returns to 1 whenever the
    /// pointer is still.
    /// </summary>
    public float zoom = 1;

    public bool tool_drag;
    public bool tool_zoom;

    private Vector2 startAt;

    // Start is called before the first frame update
    void Start()
    {
        zoom = 1;

        if (!isTool)
        {
            StartCoroutine(GetLastClipboardImage());
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.V))
        {
            if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))
            {
                StartCoroutine(GetClipboardImage());
            }
        }

        // The paste check sits above this return, so Command+V still works on an empty layer.
        if (layerImage.texture == null && !isTool)
        {
            return;
        }



        if (Input.GetMouseButtonDown(0))
        {
            startAt = Input.mousePosition;

            // The tool is chosen only on the press frame, so pressing Shift in the middle of a
            // drag does not switch to zoom.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                tool_zoom = true;
            }
            else
            {
                tool_drag = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            tool_drag = false;
            tool_zoom = false;
        }

        // Zoom steps are measured on the texture's width, so a tool layer with no texture only drags.
        if (tool_zoom && layerImage.texture != null)
        {
            float distX = (Input.mousePosition.x - startAt.x);

            // Any nonzero horizontal movement this frame zooms; no movement sets zoom to 1, which
            // leaves the size unchanged.
            if (distX > 0 || distX < 0)
            {
                float percentOfImage = distX / layerImage.texture.width;

                // Example: a texture 1000 wide and a 50 px move to the right give 0.05, so zoom is
                // 1.001. A move to the left shrinks the image, and the effect compounds over
                // frames.
                zoom = 1 + (percentOfImage * 0.02f);
                Debug.Log("ZOOM:" + zoom.ToString());

            }
            else
            {
                zoom = 1;
            }

            // Multiplies the current size rather than the loaded size, so each frame builds on the
            // previous one.
            layerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
                layerImage.GetComponent<RectTransform>().sizeDelta.x * zoom,
                    layerImage.GetComponent<RectTransform>().sizeDelta.y * zoom
            );
            startAt = Input.mousePosition;
        }

        if (tool_drag)
        {
            layerImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                layerImage.GetComponent<RectTransform>().anchoredPosition.x + (Input.mousePosition.x - startAt.x),
                    layerImage.GetComponent<RectTransform>().anchoredPosition.y + (Input.mousePosition.y - startAt.y)
            );
            // Resetting the anchor makes the next frame add only the new movement, not the total
            // since the press.
            startAt = Input.mousePosition;
        }


    }

    IEnumerator GetLastClipboardImage()
    {
        // An absolute local path becomes a file URI, so the texture request reads from disk.
        Uri uri = new Uri("/Users/bramevik/AI/clipboard/clipboard.png");
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return null;
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("BB");
                layerImage.texture = DownloadHandlerTexture.GetContent(uwr);

                // Sets the RectTransform to the texture's pixel size, so the image starts at one
                // canvas unit per pixel.
                layerImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(layerImage.texture.width,
                layerImage.texture.height);


            }

        }
    }

    IEnumerator GetClipboardImage()
    {
        fileTexture = new Texture2D(2, 2);

        string url = "/Users/bramevik/AI/clipboard/clipboard.png";

        string trigger = "/Users/bramevik/AI/clipboard/trigger.txt";

        // File.Delete does not throw if the file is already absent. Removing the PNG first means
        // the later wait can only end on a freshly written file.
        System.IO.File.Delete(url);

        while (System.IO.File.Exists(url))
        {
            yield return null;
            Debug.Log("Waiting for delete");
        }


        // Nothing in this class removes this trigger file or writes the PNG. The loops below wait,
        // one frame at a time, for both to happen.
        System.IO.File.WriteAllText(trigger, "HI");

        while (System.IO.File.Exists(trigger))
        {    
            Debug.Log("Waiting for trigger to delete");    
            yield return null;
        }

        while (!System.IO.File.Exists(url))
        {
            Debug.Log("Waiting for clipboard png to be made");

            yield return null;
        }

        yield return null;
        Uri uri = new Uri(url);
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return null;
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.Success)
            {
                layerImage.texture = DownloadHandlerTexture.GetContent(uwr);

                layerImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(layerImage.texture.width,
                layerImage.texture.height);

            }

        }

        Debug.Log("HERE WE END");
    }

    /// <summary>
    /// Fills a width × height array row by row, bottom row first, in the order SetPixels expects.
    /// For example, in a 3×2 canvas pixel (2,1) is at index 2 + 3·1 = 5.
    /// </summary>
    private Texture2D MakeCanvas(int width, int height, Color color)
    {
        Color[] canvasPixels = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                canvasPixels[x + width * y] = color;
            }
        }

        Texture2D texture = new Texture2D(width, height);
        texture.SetPixels(canvasPixels);
        texture.Apply();

        return texture;
    }

}
