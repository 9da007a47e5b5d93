using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;

using System.Linq;
using TMPro;


/// <summary>
/// Drag on the progress bar to scrub, double-click to jump.
/// </summary>
public class uiVideoScrub : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public uiVideo _video;

    public Vector2 startAt;
    public RectTransform positionRect;


    void Awake()
    {
        if (_video == null)
        {
            _video = transform.parent.GetComponent<uiVideo>();
        }
        positionRect = _video.position;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Playback pauses during the drag (keeping its time) and restarts on release.
        _video.vPlayer.Pause();
        startAt = Input.mousePosition;
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Adds this frame's mouse movement to the current bar width and converts to a fraction of
        // durationWidth, and writes the new width back; startAt is reset so each call uses only the
        // new delta.
        float per = (positionRect.sizeDelta.x + (Input.mousePosition.x - startAt.x)) / _video.durationWidth;
        positionRect.sizeDelta = new Vector2(per * _video.durationWidth, positionRect.sizeDelta.y);
        startAt = Input.mousePosition;
        float timeTarget = per * (float)_video.vPlayer.length;
        timeTarget = Mathf.Max(0f, timeTarget);
        timeTarget = Mathf.Min(timeTarget, (float)_video.vPlayer.length);
        _video.vPlayer.time = timeTarget;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _video.vPlayer.Play();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount > 1)
        {
            Vector2 valX;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(positionRect, Input.mousePosition, null, out valX);
            // Local x in the bar over the bar's full width gives the fraction of the length.
            float per = valX.x / _video.durationWidth;
            _video.vPlayer.time = per * _video.vPlayer.length;
        }
    }
}
