/*
 * Lets the user seek the parent uiAudio by dragging or double-clicking its position bar; the bar's
 * width over the panel width gives the fraction of the clip to jump to.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NaughtyAttributes;

public class uiAudioScrub : MonoBehaviour, IDragHandler, IPointerClickHandler, IBeginDragHandler, IEndDragHandler
{
    public uiAudio _audio;
    public Vector2 startAt;
    public RectTransform positionRect;
    public RectTransform durationRect;

    private void Awake()
    {
        if (_audio == null)
        {
            _audio = transform.parent.GetComponent<uiAudio>();
        }

        durationRect = _audio.duration;
        positionRect = _audio.position;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startAt = Input.mousePosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The bar grows by the pointer's horizontal movement since the last drag event, because
        // startAt is reset below after each event.
        float w = positionRect.sizeDelta.x + (Input.mousePosition.x - startAt.x);
        positionRect.sizeDelta = new Vector2(w, positionRect.sizeDelta.y);

        float per = positionRect.sizeDelta.x / durationRect.sizeDelta.x;

        // adjust audio
        startAt = Input.mousePosition;

        // Example: a 100-wide bar moved 20 right in a 400-wide panel gives 0.3, which is 60 s of a
        // 200 s clip, clamped to the clip.
        float a = per * _audio.source.clip.length;
        a = Mathf.Max(0f, a);
        a = Mathf.Min(a, _audio.source.clip.length);
        _audio.source.time = a;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // DOUBLE CLICK POSITION LEFT/RIGHT
        if (eventData.clickCount > 1)
        {
            Vector2 dragPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                positionRect,
                Input.mousePosition,
                null,
                out dragPosition
            );

            // The click's x in positionRect's local space, over the panel width, sets the time
            // directly.
            float per = dragPosition.x / durationRect.sizeDelta.x;
            _audio.source.time = per * _audio.source.clip.length;
        }
    }
}
