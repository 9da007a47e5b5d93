using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One handler for both moving and resizing a panel; the mode is fixed when the press starts, so
/// pressing Ctrl mid-drag does not switch it.
/// </summary>
public class uiFileDragDropI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IInitializePotentialDragHandler
{
    public uiMain main;
    public uiFile _file;
    public Mode mode;
    public Outline outline;
    public Shadow shadow;
    public bool match;
    public Vector2 startAt;
    public Vector2 startAtSize;

    public uiDragDropO dragTargetO;

    public enum Mode { DragDrop, Resize }

    private void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }

        _file = GetComponent<uiFile>();
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        main.desktop.SetFocus(this.gameObject);

        int clickCount = eventData.clickCount;
        Debug.Log("uiFileDragDropIclickCount=" + clickCount.ToString());

        // A right double click opens rename; any other double click plants a world flag.
        if (clickCount > 1)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                _file.EditCaption(true);
																return;
            }

            main.world.PlantFlag(_file);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (mode == Mode.DragDrop)
        {
            main.desktop.SetFocus(this.gameObject);

            shadow.enabled = true;
            GetComponent<RawImage>().raycastTarget = false;
            dragTargetO = null;
            // Movement is applied as per-frame deltas from this point rather than as an absolute
            // pointer position.
            startAt = Input.mousePosition;
        }
        if (mode == Mode.Resize)
        {
            startAt = Input.mousePosition;
            startAtSize = GetComponent<RectTransform>().sizeDelta;
        }
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (mode == Mode.DragDrop)
        {
            transform.position += new Vector3(
                Input.mousePosition.x - startAt.x,
                Input.mousePosition.y - startAt.y,
                0.0f
            );

            startAt = Input.mousePosition;

            var raycastResult = eventData.pointerCurrentRaycast;

            // Tracks the uiDragDropO under the pointer so only the current target is lit; the
            // raycast reaches it because this panel stopped being a raycast target at drag start.
            if (raycastResult.gameObject && raycastResult.gameObject.GetComponent<uiDragDropO>())
            { 
																// if a dragTargetO wasthere previously, toggle the match, and reset the pointer
                if (dragTargetO)
                {
                    dragTargetO.SetMatch(false);
                }
                dragTargetO = raycastResult.gameObject.GetComponent<uiDragDropO>();
                dragTargetO.SetMatch(true);
                GetComponent<uiFileDragDropI>().SetMatch(true);
            }
            else
            {
                if (dragTargetO)
                {
                    dragTargetO.SetMatch(false);
                }
                GetComponent<uiFileDragDropI>().SetMatch(false);
            }

            GetComponent<Shadow>().enabled = true;
        }

        if (mode == Mode.Resize)
        {
            // Example: width 200, pointer moved 20 right gives resizeX 220 and ratioX 1.1 against
            // startAtSize.
            float resizeX = GetComponent<RectTransform>().sizeDelta.x + (Input.mousePosition.x - startAt.x);
            float ratioX = resizeX / startAtSize.x; // get the ratio of resize right now over current
            float resizeY = GetComponent<RectTransform>().sizeDelta.y + (Input.mousePosition.y - startAt.y);
            float ratioY = resizeY / startAtSize.y;             
            // With Shift, both axes scale by the vertical ratio so the aspect is kept: 200x100
            // with ratioY 1.2 becomes 240x120.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) // need shift to be held down to perform freeze resize
            {
                // move the size in sync with just y, ratio moves with y (this is the freeze resize).
                resizeX = startAtSize.x * ratioY;
                resizeY = startAtSize.y * ratioY;
            }
            else
            {
                // move the size independent of eahc other, freedom in ratio
                resizeX = startAtSize.x * ratioX;
                resizeY = startAtSize.y * ratioY;
            }
            GetComponent<RectTransform>().sizeDelta = new Vector2(resizeX, resizeY);

            // reset to right now, so you can get a new ratio going next loop
            startAt = Input.mousePosition;
            startAtSize = GetComponent<RectTransform>().sizeDelta;

            // for images, fit the new size and resire the texture for min cropping
            if (GetComponent<uiFile>()._image != null)
            {
                GetComponent<uiFile>()._image.FitTexture();
            }

            // for video, ditto
            if (GetComponent<uiFile>()._video != null)
            {
                GetComponent<uiFile>()._video.FitTexture();
            }
            
            // for cam, ditto
            if (GetComponent<uiFile>()._cam != null)
            {
                GetComponent<uiFile>()._cam.FitTexture();
            }
        }
    }
    
    public void OnEndDrag(PointerEventData eventData)
    {
        if (mode == Mode.DragDrop)
        {
            GetComponent<RawImage>().raycastTarget = true;
            shadow.enabled = false;
        }
    }

    /// <summary>
    /// Green outline while over a drop target, black otherwise.
    /// </summary>
    public void SetMatch(bool inMatch)
    {
        match = inMatch;
        if (match)
        {
            outline.effectColor = Color.green;
        }
        else
        {
            outline.effectColor = Color.black;
        }
    }
    
    /// <summary>
    /// Runs on press before any drag, so Ctrl held then selects Resize for the whole gesture.
    /// </summary>
    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // bring to front draw order
        transform.SetAsLastSibling();

        // initialize the mode of drag
        // this runs when really clicks the first time, and know the full context of the state
        if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            mode = Mode.Resize;
        }
        else
        {
            mode = Mode.DragDrop;
        }
    }
}
