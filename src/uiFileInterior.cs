/*
 * Shows one file on the carpet as a panel that can be dragged and resized. SetUrl reads the file's
 * metadata and, depending on its kind, loads an image asynchronously or puts the text into the
 * body editor. During a drag, a gray footprint copy stays in the old sibling slot. The real object
 * is lifted to the root, tinted blue and set to ignore raycasts, so the pointer can find a
 * uiDragDropO underneath; while a target is hovered, the object and the target are both tinted
 * green. Holding Shift at drag start turns the same gesture into resizing. The Wuz methods are a
 * separate clone-based drag path that uses DropReceipt to decide where the object ends up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TMPro;
using Unity.Collections.LowLevel.Unsafe;

public class uiFileInterior : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Awake fills this from the object tagged MAIN when the inspector leaves it empty.
    /// </summary>
    public uiMain main;
    public uiNode data;
    public RawImage bg;
    public float zoom = 1;
    /// <summary>
    /// Pointer position at the previous drag step; each step applies only the movement since then
    /// and then overwrites this value.
    /// </summary>
    public Vector2 startAt;
    /// <summary>
    /// OnBeginDrag sets one of these two from the modifier keys, and OnEndDrag clears both.
    /// </summary>
    public bool tool_drag;
    public bool tool_resize;
    /// <summary>
    /// True when Shift is held without Ctrl; it keeps the aspect ratio while resizing.
    /// </summary>
    public bool tool_resize_constrain;
    /// <summary>
    /// Size at the previous resize step, used as the base for the ratios in OnDrag.
    /// </summary>
    Vector2 startAtSize;
    public Texture2D texture404;
    public string fileName;
    public string fullName;
    public string fileSize;
    public string fileExtension;
    /// <summary>
    /// Byte length and three timestamps in DateTime ticks, filled only when the url is an existing
    /// file.
    /// </summary>
    public long fileBytes;
    public long fileCreationTime;
    public long fileLastAccessTime;
    public long fileLastWriteTime;
    /// <summary>
    /// Set only by the Wuz drag path, which returns the object to this parent when it ends.
    /// </summary>
    [HideInInspector] public Transform parentAfterDrag;
    public GameObject clone;
    /// <summary>
    /// Holds the copy left behind as a footprint in OnBeginDrag; this object itself takes the ghost
    /// state during the drag.
    /// </summary>
    public GameObject ghost;
    public GameObject footprint;
    public uiFileFolderCaption caption;
    public uiFileEdit body;
    /// <summary>
    /// State tints chosen by SetMatch, SetFootprint and SetGhost.
    /// </summary>
    private Color bgNorm = Color.white;
    private Color bgGhost = Color.blue;
    private Color bgFootprint = Color.gray;
    private Color bgMatch = Color.green;
    public bool match = false;
    public bool isFootprint = false;
    public bool isGhost = false;
   
    public GameObject uiAudioVisualizer;

    public Transform app;

    /// <summary>
    /// Set through DropReceipt and read by WuzOnEndDrag; both begin-drag methods reset it to false.
    /// </summary>
    public bool dropReceipt;

    /// <summary>
    /// Tints the background and any MeshRenderer material by state. The tint is green while
    /// matched; otherwise it is blue for a ghost and gray for a footprint, and white only when
    /// neither flag is set. With both flags set, the footprint gray is applied last and wins.
    /// </summary>
    public void SetMatch(bool inMatch)
    {
        match = inMatch;
        if(match)
        {
            if (bg)
            {
                bg.color = bgMatch;
            }
            if (GetComponent<MeshRenderer>())
            {
                GetComponent<MeshRenderer>().material.color = bgMatch;
            }
        }
        else
        {
            if(!isFootprint && !isGhost)
            {
             if (bg)
             {
                    bg.color = bgNorm;
             }
             if (GetComponent<MeshRenderer>())
             {
                 GetComponent<MeshRenderer>().material.color = bgNorm;
             }
               
            }
            if (isGhost)
            {
                if (bg)
                {
                    bg.color = bgGhost;
                }
                if (GetComponent<MeshRenderer>())
                {
                    GetComponent<MeshRenderer>().material.color = bgGhost;
                }
              
            }
            if (isFootprint)
            {
                if (bg)
                {
                    bg.color = bgFootprint;
                }
                if (GetComponent<MeshRenderer>())
                {
                    GetComponent<MeshRenderer>().material.color = bgFootprint;
                }
                
               
            }
        }
    }
    /// <summary>
    /// The drop target currently under the pointer, or null; OnDrag clears its highlight before it
    /// looks again.
    /// </summary>
    public uiDragDropO dragTargetO = null;
    /// <summary>
    /// Footprint mode hides the app content and stops the background and any uiDragDropO from
    /// taking pointer events, so the copy left behind stays inert until it is switched back. Needs
    /// app and bg to be assigned.
    /// </summary>
    public void SetFootprint(bool on)
    {
        isFootprint = on;

        if (isFootprint)
        {
           
 
            app.gameObject.SetActive(false);
 
            
            bg.raycastTarget = false;
            bg.color = bgFootprint;
            
            if (GetComponent<uiDragDropO>() != null)
              GetComponent<uiDragDropO>().enabled = false;
           
        }
        else
        {
           
            app.gameObject.SetActive(true);
           
            bg.raycastTarget = true;
            bg.color = bgNorm;

            if (GetComponent<uiDragDropO>() != null)
                GetComponent<uiDragDropO>().enabled = true;
        }
       
    }
    /// <summary>
    /// Ghost mode makes the background ignore raycasts, so during a drag
    /// eventData.pointerCurrentRaycast reports what lies beneath instead of this object. Unlike
    /// SetFootprint, it leaves app visible.
    /// </summary>
    public void SetGhost(bool on)
    {
        isGhost = on;

        if (isGhost)
        {

         
            bg.raycastTarget = false;
            bg.color = bgGhost;

            if (GetComponent<uiDragDropO>() != null)
                GetComponent<uiDragDropO>().enabled = false;

        }
        else
        {

         
            bg.raycastTarget = true;
            bg.color = bgNorm;

            if (GetComponent<uiDragDropO>() != null)
                GetComponent<uiDragDropO>().enabled = true;
        }
    }
    private void Awake()
    {
        if (main == null) main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        // bg comes from this same object, so its RectTransform is the one the resize code reads
        // back as this object's own.
        bg = GetComponent<RawImage>();
    }
    public void SetBody(string s1)
    {
        body.SetBody(s1);
    }
    /// <summary>
    /// The object is named after the url first, so it stays identifiable when the path is not an
    /// existing file. In that case the metadata fields keep their old values, but the kind branches
    /// still run.
    /// </summary>
    public void SetUrl(string url, Common.Kind kind)
    {
        gameObject.name = url;
          if (File.Exists(url))
          {
            UnityEngine.Debug.Log("SetUrl:" + url);
        
            FileInfo info = new FileInfo(url);
            fileName = info.Name;
            fullName = info.FullName;
            fileBytes = info.Length;
            caption.SetCaption(info.Name);
            fileSize = Common.BytesToSize(info.Length);
            fileCreationTime = info.CreationTime.Ticks;
            fileLastAccessTime = info.LastAccessTime.Ticks;
            fileLastWriteTime = info.LastWriteTime.Ticks;
            fileExtension = info.Extension.ToLower();
            gameObject.name = fileName;
          }
       
        // Only the branch matching kind runs, since kind holds a single value.
        if (kind == Common.Kind.Image)
        {
          // Image loading is asynchronous, so the texture and the new size appear one or more
          // frames later.
          StartCoroutine(GetUrlTexture(url));
        }
        if (kind == Common.Kind.Text)
        {
            // The whole file is read into memory and handed to the body editor.
            StreamReader sr = new StreamReader(url);
            string s2 = sr.ReadToEnd();
            sr.Close();
            SetBody(s2);
        }
        if (kind == Common.Kind.Xml)
        {
            StreamReader sr = new StreamReader(url);
            string s2 = sr.ReadToEnd();
            sr.Close();
            SetBody(s2);
            if(s2.Contains("<app>"))
            {
                UnityEngine.Debug.Log("I Am APP");
            }
            // A <prefab> marker adds one uiAudioVisualizer under app, and only while app has no
            // children, so reloading the same file does not add a second one.
            if (s2.Contains("<prefab>"))
            {
                if (app.childCount == 0)
                {
                    for (int i = 0; i < app.childCount; i++)
                    {
                        GameObject.Destroy(app.GetChild(i));
                    }
                    GameObject child = Instantiate(uiAudioVisualizer, app);
                    child.name = "uiAudioVisualizer";
                    child.transform.SetParent(app);
                }
               
            }

        }
    }
    /// <summary>
    /// Sizes the panel to the texture's pixel dimensions; for example, a 640x480 image gives a
    /// 640x480 panel.
    /// </summary>
    public void SetTexture(Texture2D inTexture)
    {
        bg.GetComponent<RectTransform>().sizeDelta = new Vector2(inTexture.width, inTexture.height);
        bg.texture = inTexture;
    }
    /// <summary>
    /// Builds a Uri from the path and loads it through UnityWebRequestTexture, waiting one frame
    /// before sending. Any result other than Success shows texture404 instead.
    /// </summary>
    IEnumerator GetUrlTexture(string url)
    {
        Texture2D tex = new Texture2D(2, 2);

        Uri uri = new Uri(url);
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return null;
            yield return uwr.SendWebRequest();
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                SetTexture(texture404);
            }
            else
            {
                SetTexture(DownloadHandlerTexture.GetContent(uwr));
            }
        }
        Destroy(tex);
    }
    public void Resize(int width, int height)
    {
        bg.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        dragTargetO = null;
        // The copy takes this object's sibling index, so the layout keeps a gray placeholder
        // exactly where the panel was.
        ghost = Instantiate(gameObject, transform.parent);
        ghost.transform.SetSiblingIndex(transform.GetSiblingIndex());
        // Tells the carpet which object is being dragged; OnEndDrag clears it with null.
        main.carpet.SetDragging(gameObject);
        ghost.GetComponent<uiFileInterior>().SetFootprint(true);

        // As the root's last child, the panel draws above everything else while it is dragged.
        transform.SetParent(transform.root);
        transform.SetAsLastSibling();
        ghost.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
        ghost.transform.position = transform.position;
        GetComponent<uiFileInterior>().SetGhost(true);
        dropReceipt = false;
        startAt = Input.mousePosition;
        startAtSize = bg.GetComponent<RectTransform>().sizeDelta;
    
    
        // Shift resizes, Shift with Ctrl resizes without keeping the aspect ratio, and anything
        // else moves.
        if (Input.GetKey(KeyCode.LeftShift ) || Input.GetKey(KeyCode.RightShift))
        {
            tool_resize = true;
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                tool_resize_constrain = false;
            }
            else
            {
                tool_resize_constrain = true;
            }
        }
        else
        {
            tool_drag = true;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Moves by the pointer delta since the last step; for example, a pointer going from
        // (100,100) to (110,95) shifts anchoredPosition by (10,-5).
        if (tool_drag)
        {
            bg.GetComponent<RectTransform>().anchoredPosition = new Vector3(bg.GetComponent<RectTransform>().anchoredPosition.x + (Input.mousePosition.x - startAt.x),
                                                                                bg.GetComponent<RectTransform>().anchoredPosition.y + (Input.mousePosition.y - startAt.y));
            startAt = Input.mousePosition;

            // The previous target is un-highlighted on every step, so only the target under the
            // pointer now stays green.
            if (dragTargetO) dragTargetO.SetMatch(false);
            dragTargetO = null;
            SetMatch(false);
            RaycastResult raycastResult = eventData.pointerCurrentRaycast;
            // Only a hit on an object carrying uiDragDropO counts as a target.
            if (raycastResult.gameObject && raycastResult.gameObject.GetComponent<uiDragDropO>())
            {
                SetMatch(true);
                dragTargetO = raycastResult.gameObject.GetComponent<uiDragDropO>();
              
                dragTargetO.SetMatch(true);
            }
        }
        else if (tool_resize)
        {
            // The new height divided by the previous one gives ratioY, which constrained mode
            // applies to both axes. For example, with a previous size of 200x100 and the pointer
            // rising 10, sizeY is 110 and ratioY is 1.1, so the panel becomes 220x110.
            // Unconstrained mode uses each axis's own ratio.
            float sizeX = bg.GetComponent<RectTransform>().sizeDelta.x + (Input.mousePosition.x - startAt.x);
            float ratioX = sizeX / startAtSize.x;
            float sizeY = bg.GetComponent<RectTransform>().sizeDelta.y + (Input.mousePosition.y - startAt.y);
            float ratioY = sizeY / startAtSize.y;
            if (tool_resize_constrain)
            {
                 sizeX = startAtSize.x * ratioY;
                sizeY = startAtSize.y * ratioY;
            }
            else
            {
                sizeX = startAtSize.x * ratioX;
                sizeY = startAtSize.y * ratioY;
            }
            bg.GetComponent<RectTransform>().sizeDelta = new Vector3(sizeX, sizeY);
            startAt = Input.mousePosition;
            // Reading the new size back makes the next step's ratios relative to this one.
            startAtSize = GetComponent<RectTransform>().sizeDelta;
        }
    }
    /// <summary>
    /// Clears both highlights, leaves ghost state and removes the footprint copy. It then releases
    /// the carpet's drag and puts the panel last under the carpet, so it draws above its siblings.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        SetMatch(false);
        if (dragTargetO) dragTargetO.SetMatch(false);

        GetComponent<uiFileInterior>().SetGhost(false);
        if (ghost.GetComponent<uiFileInterior>().match)
        {
            Destroy(ghost);
          
         
          
        }
        else
        {
          Destroy(ghost);
        }
        main.carpet.SetDragging(null);
        tool_drag = false;
        tool_resize = false;
        
        transform.SetParent(main.carpet.transform);
        transform.SetAsLastSibling();
    }
    /// <summary>
    /// Leaves a yellow, raycast-ignoring clone in the original parent and lifts this object, tinted
    /// blue, to the root; parentAfterDrag records where to return. Only Shift is checked here.
    /// </summary>
    public void WuzOnBeginDrag(PointerEventData eventData)
    {
        bg.color = Color.blue;
       
        clone = Instantiate(gameObject, transform.parent);
        clone.GetComponent<uiFileInterior>().bg.raycastTarget = false;
        clone.GetComponent<uiFileInterior>().bg.color = Color.yellow;
        bg.raycastTarget = false;
        bg.color = Color.blue;

       


        main.carpet.dragging = gameObject;
        parentAfterDrag = transform.parent;
        transform.SetParent(transform.root);
        transform.SetAsLastSibling();


        UnityEngine.Debug.Log("OnBeginDrag");
        dropReceipt = false;
        startAt = Input.mousePosition;
        startAtSize = bg.GetComponent<RectTransform>().sizeDelta;

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            tool_resize = true;
        }
        else
        {
            tool_drag = true;
        }
    }
    /// <summary>
    /// Moves the same way as OnDrag, but resizing scales both axes by the horizontal ratio, so the
    /// aspect ratio is always kept.
    /// </summary>
    public void WuzOnDrag(PointerEventData eventData)
    {
        if (tool_drag)
        {
            bg.GetComponent<RectTransform>().anchoredPosition = new Vector3(bg.GetComponent<RectTransform>().anchoredPosition.x + (Input.mousePosition.x - startAt.x),
                                                                                bg.GetComponent<RectTransform>().anchoredPosition.y + (Input.mousePosition.y - startAt.y));
            
           startAt = Input.mousePosition;
        }
        else if (tool_resize)
        {
            float sizeX = bg.GetComponent<RectTransform>().sizeDelta.x + ((Input.mousePosition.x - startAt.x));
            float ratioX = sizeX / startAtSize.x;

            float sizeY = bg.GetComponent<RectTransform>().sizeDelta.y + ((Input.mousePosition.y - startAt.y));
            float ratioY = sizeY / startAtSize.y;

            sizeX = startAtSize.x * ratioX;
            sizeY = startAtSize.y * ratioX;
            bg.GetComponent<RectTransform>().sizeDelta = new Vector3(sizeX, sizeY);
            startAt = Input.mousePosition;
            startAtSize = GetComponent<RectTransform>().sizeDelta;
        }

    }
    /// <summary>
    /// Returns the object to parentAfterDrag. If DropReceipt accepted the drop, the object takes
    /// the clone's anchoredPosition and the clone stays; otherwise the clone is destroyed.
    /// </summary>
    public void WuzOnEndDrag(PointerEventData eventData)
    {
        main.carpet.dragging = null;
        transform.SetParent(parentAfterDrag);
        bg.raycastTarget = true;
        bg.color = Color.white;
        if (dropReceipt)
        {
           
            UnityEngine.Debug.Log("OnEndDrag: I was dropped ");
            
            
            bg.GetComponent<RectTransform>().anchoredPosition = clone.GetComponent<RectTransform>().anchoredPosition;
        }
        else
        {
            Destroy(clone);
        }

        tool_drag = false;
        tool_resize = false;


    }
    /// <summary>
    /// Records whether a drop target accepted this object; only WuzOnEndDrag reads the flag.
    /// </summary>
    public void DropReceipt(bool accepted)
    {
        UnityEngine.Debug.Log("DropReceipt=" + accepted);
        dropReceipt = accepted;
    }

    /// <summary>
    /// Re-applies the node's own url through data.SetUrl.
    /// </summary>
    public void Reload()
    {
        UnityEngine.Debug.Log("RELOAD FODINT");
        data.SetUrl(data.url);
    }
    /// <summary>
    /// Any click focuses this panel; a double right click edits the caption, and a double click
    /// with another button edits the body.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
          main.carpet.SetFocus(gameObject);
        if (eventData.clickCount > 1)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                caption.EditCaption(true);
            }
            else
            {
                body.EditFile(true);
            }
        }
    }
}
