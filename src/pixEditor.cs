/*
 * Runs a layer-based image editor on a UI canvas. Each layer is a prefab instance under layers
 * whose RawImage holds a texture. One-shot bool flags checked in Update apply crop, delete, save,
 * scale, alpha, flip, rotate or merge to the selected layer. Images reach new layers through
 * coroutines that load a local file with UnityWebRequestTexture, after Ctrl+V or after a file
 * handshake that polls each frame until another process deletes a trigger file and writes an
 * answer. Layers call SetSelected from their pointer handlers, and the crop frame's rect supplies
 * the crop window.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System;
using System.IO;

public class pixEditor : MonoBehaviour
{
    /// <summary>
    /// This object's rect is the crop window: its sizeDelta gives crop width and height, and its
    /// anchoredPosition gives the crop origin, which is compared against the selected layer's
    /// anchoredPosition.
    /// </summary>
    public pixToolLayer crop;
    /// <summary>
    /// Parent of all layer objects. New layers are instantiated here, and merge reads its first two
    /// children in sibling order.
    /// </summary>
    public Transform layers;
    public GameObject imageLayerPrefab;
    Vector3 startAt ;
    /// <summary>
    /// Target of delete, crop, save, scale, alpha, flip and rotate, and the layer that receives a
    /// merge result. It is set by clicks on a layer and replaced by each newly created layer.
    /// </summary>
    public pixImageLayer  selectedLayer;

    /// <summary>
    /// Read by doSizeCrop as x = width, y = height, z = posX and w = posY, each truncated to int,
    /// so (120.9, 80, 10, 5) gives a 120 x 80 window at (10,5).
    /// </summary>
    public Vector4 cropSizePos;
    /// <summary>
    /// Overwritten from the selected layer's rect size before each scale, so its Inspector value is
    /// not the size that gets used.
    /// </summary>
    public Vector2 doScale = Vector2.one;
    
    /// <summary>
    /// Compared against "add", "subtract", "multiply", "divide" and "average"; any other text makes
    /// MergeTextures copy the first texture unchanged.
    /// </summary>
    public string mergeMethod = "multiply";
    /// <summary>
    /// Target file of doLayerSave. SetPathString replaces it with each loaded path, so a save after
    /// a load writes to the file that was loaded.
    /// </summary>
    public string path = "/Users/sampleuser/AI/clipboard/path.png";

    /// <summary>
    /// A channel switched off keeps the first texture's value in a merge instead of being combined.
    /// </summary>
    public bool mergeChannelR = true;
    public bool mergeChannelG = true;
    public bool mergeChannelB = true;
    public bool mergeChannelA = true;

    /// <summary>
    /// Each do flag is one-shot: Update clears it before acting, so setting it runs its action once
    /// on the next frame.
    /// </summary>
    public bool doLayerPath = false;
    public bool doLayerCrop = false;
    public bool doSizeCrop = false;
    public bool doLayerDelete = false;
    public bool doLayerSave = false;
    public bool doLayerScale = false;

    public bool doLayerAlpha = false;
    public bool doLayerFlipH = false;
    public bool doLayerFlipV = false;
    public bool doLayerRotate = false;
    public bool doLayerMerge = false;
    /// <summary>
    /// Also one-shot; it sends ACTION=STALK through the trigger file and does not wait for any
    /// answer.
    /// </summary>
    public bool stalkClipboard = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Size and position are written in the crop rect's UI units, which doLayerCrop later reads
    /// back as pixel counts and offsets.
    /// </summary>
    public void SetCrop(int width, int height, int posX, int posY)
    {
        crop.GetComponent<RectTransform>().sizeDelta = new Vector2( width,height);
        crop.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
    }
    public void SetSelected(pixImageLayer who)
    {
        selectedLayer = who;
    }
    
    /// <summary>
    /// Loads a texture from a path or URL into dstLayer and sizes its rect to the texture's pixel
    /// size, so one texture pixel maps to one UI unit. On a failed request the layer keeps whatever
    /// the prefab showed.
    /// </summary>
    IEnumerator GetUrlImage(string url,pixImageLayer dstLayer)
    {   
        
        yield return null;
        Uri uri = new Uri(url);
        
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return null;
            // The coroutine resumes only after the request finishes, so result is final when it is
            // checked.
            yield return uwr.SendWebRequest();
 
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                
            }
            else
            {
                dstLayer.layerImage.texture = DownloadHandlerTexture.GetContent(uwr);

                dstLayer.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(dstLayer.layerImage.texture.width, dstLayer.layerImage.texture.height);;
                Debug.Log("BB");
            }
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        // Ctrl+V means V pressed this frame while either Control key is held.
        if (Input.GetKeyDown(KeyCode.V))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                // The new layer is selected at once, even though its texture arrives only when the
                // clipboard coroutine finishes.
                GameObject newLayer = Instantiate(imageLayerPrefab, layers);
                StartCoroutine(GetClipboardImage(newLayer.GetComponent<pixImageLayer>()));
                selectedLayer = newLayer.GetComponent<pixImageLayer>();
            }
        }
        
        


        // The path request runs as a coroutine, and each line of its answer opens its own layer
        // through SetPathString.
        if (doLayerPath)
        {
             doLayerPath = false;
            StartCoroutine(GetPathString());
        }
        if (stalkClipboard)
        {
           stalkClipboard = false;
            System.IO.File.WriteAllText("/Users/sampleuser/AI/clipboard/trigger.in", "ACTION=STALK");
        }
        if (doSizeCrop)
        {
            doSizeCrop = false;
            SetCrop((int)cropSizePos.x, (int)cropSizePos.y, (int)cropSizePos.z, (int)cropSizePos.w);
        }
        // The Delete key and the flag share this branch; with no layer selected nothing is removed.
        if (doLayerDelete || Input.GetKeyDown(KeyCode.Delete))
        {
            doLayerDelete = false;
            if (selectedLayer != null)
                Destroy(selectedLayer.gameObject);
            selectedLayer = null;
        }
        // Crops the selected layer to the crop window and writes the result to a temp PNG. It then
        // reloads that file into a new layer at the crop frame's position, which replaces the
        // selected layer.
        if (doLayerCrop)
        {
            doLayerCrop = false;
            
            // Returning here ends the whole Update for this frame, so any later action flag set in
            // the same frame waits until the next frame.
            if (selectedLayer == null)
            {    return;
            }
           
            // The window origin is the crop frame's position relative to the layer, read as a
            // pixel offset into the texture. For example, a crop at (150,80) over a layer at
            // (100,50) gives posX 50 and posY 30.
            var b = CropTexture((Texture2D)selectedLayer.layerImage.texture,
                (int)crop.GetComponent<RectTransform>().sizeDelta.x,
                (int)crop.GetComponent<RectTransform>().sizeDelta.y,
                (int)crop.GetComponent<RectTransform>().anchoredPosition.x - (int)selectedLayer.GetComponent<RectTransform>().anchoredPosition.x ,
                (int)crop.GetComponent<RectTransform>().anchoredPosition.y - (int)selectedLayer.GetComponent<RectTransform>().anchoredPosition.y );
            
            var pngBytes = b.EncodeToPNG();
            
            File.WriteAllBytes("/Users/sampleuser/AI/clipboard/temp.png", pngBytes);
            // The cropped texture is needed only for its PNG bytes; the new layer gets its own
            // texture when the file is reloaded.
            Destroy(b);
            
            
            GameObject newLayer = Instantiate(imageLayerPrefab, layers);
            newLayer.GetComponent<RectTransform>().anchoredPosition = new Vector2((int)crop.GetComponent<RectTransform>().anchoredPosition.x,(int)crop.GetComponent<RectTransform>().anchoredPosition.y);
            // Loading is asynchronous and GetUrlImage first waits a frame, so the new layer shows
            // the prefab's default content while the old layer is already destroyed.
            StartCoroutine(GetUrlImage("/Users/sampleuser/AI/clipboard/temp.png", newLayer.GetComponent<pixImageLayer>()));
            Destroy(selectedLayer.gameObject);
            selectedLayer = newLayer.GetComponent<pixImageLayer>();
        }
        if (doLayerSave)
        {
            doLayerSave = false;
            // Encodes the selected texture as PNG and writes it to path, replacing any file
            // already there.
            var pngBytes = ((Texture2D)selectedLayer.layerImage.texture).EncodeToPNG();
            File.WriteAllBytes(path, pngBytes);
        }
        if (doLayerScale)
        {
            doLayerScale = false;
            
            var t = (Texture2D)selectedLayer.layerImage.texture;
            // The target is the on-screen rect size, which shift-drag resizing changes, so scaling
            // bakes the displayed size into real pixels. For example, a 200 x 100 texture shown at
            // 300 x 150 becomes a 300 x 150 texture.
            doScale =  new Vector2(selectedLayer.GetComponent<RectTransform>().sizeDelta.x,selectedLayer.GetComponent<RectTransform>().sizeDelta.y);
            Debug.Log(selectedLayer.transform.localScale);
            var s = Resize(t, (int)doScale.x,(int)doScale.y);
            
            selectedLayer.layerImage.texture = s;
            selectedLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(s.width,s.height);;
        }
        if (doLayerAlpha)
        {
            doLayerAlpha = false;

            var t = (Texture2D)selectedLayer.layerImage.texture;
            // Halves every pixel's alpha in place, so repeated use leaves 0.5, 0.25, then 0.125 of
            // the original. The rect size stays the same because SetTextureAlpha returns the same
            // texture.
            var s = SetTextureAlpha(t,0.5f);
            
            selectedLayer.layerImage.texture = s;
            selectedLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(s.width,s.height);;
        }
        if (doLayerFlipV)
        {
            doLayerFlipV = false;

            var t = (Texture2D)selectedLayer.layerImage.texture;
            // Passing true mirrors the image top to bottom.
            var s = FlipTexture(t,true);
            
            selectedLayer.layerImage.texture = s;
            selectedLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(s.width,s.height);;
        }
        if (doLayerFlipH)
        {
            doLayerFlipH = false;

            var t = (Texture2D)selectedLayer.layerImage.texture;
            // Passing false mirrors the image left to right.
            var s = FlipTexture(t,false);
            
            selectedLayer.layerImage.texture = s;
            selectedLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(s.width,s.height);;
        }
        if (doLayerRotate)
        {
            doLayerRotate = false;

            var t = (Texture2D)selectedLayer.layerImage.texture;
            // A transpose followed by a vertical flip turns the image a quarter turn clockwise. A
            // 4 x 2 texture becomes 2 x 4; its bottom-left pixel moves to the top-left and its
            // bottom-right pixel to the bottom-left.
            var s = FlipTexture(RotateTexture(t,true),true);
            
            selectedLayer.layerImage.texture = s;
            selectedLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(s.width,s.height);;
        }
        if (doLayerMerge)
        {
            doLayerMerge= false;
            // With fewer than two layers there is nothing to merge; the return ends Update, and no
            // branch follows this one.
            if (layers.childCount < 2)
            {
                return;
            }
            // Merges the first and second child in hierarchy order, not the selected layer. The
            // result replaces only the selected layer's texture and takes the first child's size.
            var t = (Texture2D)(layers.GetChild(0).GetComponent<pixImageLayer>().layerImage.texture);
            var s = (Texture2D)(layers.GetChild(1).GetComponent<pixImageLayer>().layerImage.texture);
            
            var o = MergeTextures(t,s, mergeMethod);
            
            selectedLayer.layerImage.texture = o;
            selectedLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(o.width,o.height);;
        }
    }
    /// <summary>
    /// Writes source pixel (w,h) to destination (h,w), a transpose, so the destination swaps width
    /// and height. On its own this mirrors the image across its diagonal rather than rotating it.
    /// </summary>
    public Texture2D RotateTexture(Texture2D inTexture,bool direction)
    {
        Texture2D dstTexture = new Texture2D(inTexture.height, inTexture.width);
        
        for (int h = 0; h < inTexture.height; h++)
        {
            for (int w = 0; w < inTexture.width; w++)
            {
                Color fg = inTexture.GetPixel(w,h);
                
                dstTexture.SetPixel(h,w,fg);
            }
        }
        dstTexture.Apply();
        return dstTexture;
        
    }
    /// <summary>
    /// Mirrors into a new texture of the same size, moving each pixel to the mirrored index. With
    /// height 4, row 0 goes to row 3 and row 1 to row 2.
    /// </summary>
    public Texture2D FlipTexture(Texture2D inTexture,bool vertical)
    {
        Texture2D dstTexture = new Texture2D(inTexture.width, inTexture.height);
        
        for (int h = 0; h < inTexture.height; h++)
        {
            for (int w = 0; w < inTexture.width; w++)
            {
                Color fg = inTexture.GetPixel(w,h);
                if (vertical)
                {
                    dstTexture.SetPixel(w,inTexture.height - 1 - h,fg);
                }
                else
                {
                    dstTexture.SetPixel(inTexture.width - 1 - w,h,fg);
                }
            }
        }
        dstTexture.Apply();
        return dstTexture;
        
    }
    /// <summary>
    /// Combines two textures pixel by pixel at the same coordinates over the first texture's size.
    /// fg comes from inTexture, bg from inTexture2, and each enabled channel is combined by the
    /// chosen method.
    /// </summary>
    public Texture2D MergeTextures(Texture2D inTexture,Texture2D inTexture2,string method)
    {
        int width = inTexture.width;
        int height = inTexture.height;
        Texture2D dstTexture = new Texture2D(inTexture.width, inTexture.height);
        
        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                Color fg = inTexture.GetPixel(w,h);
                Color bg = inTexture2.GetPixel(w,h);
                
                // The sum is capped at 1, so 0.7 + 0.6 gives 1.
                if (method == "add")
                {
                    float r = fg.r;
                    if (mergeChannelR)
                    {
                        r = Mathf.Min(1,fg.r + bg.r);
                    }
                    float g = fg.g;
                    if (mergeChannelG)
                    {
                        g = Mathf.Min(1,fg.g + bg.g);
                    }
                    float b = fg.b;
                    if (mergeChannelB)
                    {
                        b = Mathf.Min(1,fg.b + bg.b);
                    }
                    float a = fg.a;
                    if (mergeChannelA)
                    {
                        a = Mathf.Min(1,fg.a + bg.a);
                    }
                    fg = new Color(r,g,b,a);
                    
                    
                   
                    
                }
                // The difference is floored at 0, so 0.3 - 0.5 gives 0.
                if (method == "subtract")
                {
                    float r = fg.r;
                    if (mergeChannelR)
                    {
                        r = Mathf.Max(0,fg.r - bg.r);
                    }
                    float g = fg.g;
                    if (mergeChannelG)
                    {
                        g = Mathf.Max(0,fg.g - bg.g);
                    }
                    float b = fg.b;
                    if (mergeChannelB)
                    {
                        b = Mathf.Max(0,fg.b - bg.b);
                    }
                    float a = fg.a;
                    if (mergeChannelA)
                    {
                        a = Mathf.Max(0,fg.a - bg.a);
                    }
                    fg = new Color(r,g,b,a);
                }
                // For inputs between 0 and 1 the product stays in range; for example, 0.5 * 0.4
                // gives 0.2.
                if (method == "multiply")
                {
                    float r = fg.r;
                    if (mergeChannelR)
                    {
                        r = Mathf.Min(1,fg.r * bg.r);
                    }
                    float g = fg.g;
                    if (mergeChannelG)
                    {
                        g = Mathf.Min(1,fg.g * bg.g);
                    }
                    float b = fg.b;
                    if (mergeChannelB)
                    {
                        b = Mathf.Min(1,fg.b * bg.b);
                    }
                    float a = fg.a;
                    if (mergeChannelA)
                    {
                        a = Mathf.Min(1,fg.a * bg.a);
                    }
                    fg = new Color(r,g,b,a);
                }
                // The quotient is floored at 0 but not capped at 1, so 0.6 / 0.3 gives 2 before
                // the pixel is stored.
                if (method == "divide")
                {
                    float r = fg.r;
                    if (mergeChannelR)
                    {
                        r = Mathf.Max(0,fg.r / bg.r);
                    }
                    float g = fg.g;
                    if (mergeChannelG)
                    {
                        g = Mathf.Max(0,fg.g / bg.g);
                    }
                    float b = fg.b;
                    if (mergeChannelB)
                    {
                        b = Mathf.Max(0,fg.b / bg.b);
                    }
                    float a = fg.a;
                    if (mergeChannelA)
                    {
                        a = Mathf.Max(0,fg.a / bg.a);
                    }
                    fg = new Color(r,g,b,a);
                }
                // The mean of the two values; for example, (0.8 + 0.2) / 2 gives 0.5.
                if (method == "average")
                {
                    float r = fg.r;
                    if (mergeChannelR)
                    {
                        r = Mathf.Min(1,(fg.r + bg.r)/2f);
                    }
                    float g = fg.g;
                    if (mergeChannelG)
                    {
                        g = Mathf.Min(1,(fg.g + bg.g)/2f);
                    }
                    float b = fg.b;
                    if (mergeChannelB)
                    {
                        b = Mathf.Min(1,(fg.b + bg.b)/2f);
                    }
                    float a = fg.a;
                    if (mergeChannelA)
                    {
                        a = Mathf.Min(1,(fg.a + bg.a)/2f);
                    }
                    fg = new Color(r,g,b,a);
                }
                
                // If method matched none of the names, fg still holds the first texture's pixel,
                // so the output is a copy.
                dstTexture.SetPixel(w,h,fg);
            }
        }
        dstTexture.Apply();
        return dstTexture;
        
    }
    /// <summary>
    /// Scales alpha and writes the result back into inTexture itself, then returns that same
    /// object, so anything holding the texture sees the change. Alpha 0.5 on a pixel with alpha 0.8
    /// gives 0.4; colour channels stay as they were.
    /// </summary>
    public Texture2D SetTextureAlpha(Texture2D inTexture,float alpha)
    {
        int width = inTexture.width;
        int height = inTexture.height;
        
        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                Color fg = inTexture.GetPixel(w,h);
               
                fg =  new Color(fg.r,fg.g,fg.b,fg.a * alpha);
               
                inTexture.SetPixel(w,h,fg);
            }
        }
        inTexture.Apply();
        return inTexture;
        
    }
    /// <summary>
    /// GPU rescale through a RenderTexture: blit stretches to target size, ReadPixels copies from
    /// the active render target. Afterwards no render target is left active and rt is destroyed.
    /// </summary>
    public Texture2D Resize(Texture2D texture2D, int targetX, int targetY)
    {
        RenderTexture rt = new RenderTexture(targetX, targetY, 24);
        RenderTexture.active = rt;
        Graphics.Blit(texture2D, rt);
        Texture2D result = new Texture2D(targetX, targetY);
        result.ReadPixels(new Rect(0, 0, targetX, targetY), 0, 0);
        result.Apply();
        RenderTexture.active = null;
        Destroy(rt);
        return result;
    }
    /// <summary>
    /// Copies the width x height window at (posX,posY) row by row, bottom row first, matching
    /// SetPixels order. Each pixel keeps its place in the window; parts of the window outside the
    /// texture stay clear.
    /// </summary>
    public Texture2D CropTexture(Texture2D inTexture, int width, int height, int posX, int posY)
    {
        int textureWidth = inTexture.width;
        int textureHeight = inTexture.height;
        
        Color[] crop = new Color[width * height];
 
        // The loop scans the whole texture and skips pixels outside the window, so its cost grows
        // with the texture size, not the crop size.
        for (int h = 0; h < textureHeight; h++)
        {
            for (int w = 0; w < textureWidth; w++)
            {
                if (w < posX || w >= posX + width || h < posY || h >= posY + height)
                {
                    continue;
                    
                }
                // The index is window-relative, row by row from the bottom. For width 100 at
                // (10,20), texture pixel (12,21) lands at 1 * 100 + 2 = 102.
                crop[(h - posY) * width + w - posX] = inTexture.GetPixel(w, h);
            }
        }
        Texture2D result = new Texture2D(width,height);
        result.SetPixels(crop);
        result.Apply();
        return result;
    }
    
    /// <summary>
    /// Order matters here. The old clipboard PNG is deleted first so a leftover from an earlier
    /// paste cannot be taken as the new one. Then the trigger is written, and the coroutine waits
    /// for the trigger to vanish and the PNG to appear.
    /// </summary>
    IEnumerator GetClipboardImage(pixImageLayer dstLayer)
    {   Debug.Log("dstLayer=" + dstLayer);
        string url = "/Users/sampleuser/AI/clipboard/clipboard.png";
        string trigger_in = "/Users/sampleuser/AI/clipboard/trigger.in";
        
        File.Delete(url);
        // Polls once per frame; if a wait condition is never met, the coroutine keeps waiting
        // indefinitely.
        while(File.Exists(url))
        {
            yield return null;
            Debug.Log("Waiting for delete");
        }
        
        System.IO.File.WriteAllText(trigger_in, "ACTION=CLIPBOARD");
        
        while(File.Exists(trigger_in))
        {
            Debug.Log("Waiting for trigger to delete");
            yield return null;
        } 
        while(!File.Exists(url))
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
 
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                
            }
            else
            {
                dstLayer.layerImage.texture = DownloadHandlerTexture.GetContent(uwr);

                dstLayer.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(dstLayer.layerImage.texture.width, dstLayer.layerImage.texture.height);;
              
            }
        }
        Debug.Log("HERE WE END");
        
    }
    /// <summary>
    /// Asks the helper for file paths; an old trigger.out is deleted first so the one found later
    /// is the answer to this request.
    /// </summary>
    IEnumerator GetPathString()
    {
        
        string trigger_in = "/Users/sampleuser/AI/clipboard/trigger.in";
        string trigger_out = "/Users/sampleuser/AI/clipboard/trigger.out";
        
        File.Delete(trigger_out);
        System.IO.File.WriteAllText(trigger_in, "ACTION=FILE");
        
        while(File.Exists(trigger_in))
        {
            Debug.Log("Waiting for trigger to delete");
            yield return null;
        } 
        while(!File.Exists(trigger_out))
        {
            Debug.Log("Waiting for path to be recorded");
            yield return null;
        }
        
        yield return null;
        
        // Each line of the answer is a separate path and opens its own new layer, so path ends up
        // as the last line.
        StreamReader reader = new StreamReader(trigger_out); 
            while (!reader.EndOfStream)
                SetPathString(reader.ReadLine());
            reader.Close();
        
        Debug.Log("HERE WE END");
        
    }
    /// <summary>
    /// Stores the path, which also becomes the save target. It then opens a new layer, starts
    /// loading the file into it and selects it before the load finishes.
    /// </summary>
    public void SetPathString(string newPath)
    {
        path = newPath;
        
        GameObject newLayer = Instantiate(imageLayerPrefab, layers);
        StartCoroutine(GetUrlImage(path,newLayer.GetComponent<pixImageLayer>()));
        selectedLayer = newLayer.GetComponent<pixImageLayer>();
    }
    /// <summary>
    /// Fills a width x height array with one colour, indexed row by row from the bottom, and
    /// returns it as a new texture. With width 4, (j=1, i=2) lands at index 9.
    /// </summary>
    private Texture2D MakeCanvas(int width, int height, Color color)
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
}
