using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasWindowDragTarget : MonoBehaviour
{
    public GameObject client;
    public Image screen;    //the UI image colored / alpha
    private Color normal;
    private Color hover;
    private Color dropped;

    bool hovering;
    bool winner;
    void Start()
    {
        normal = screen.color;
        // Orange at one third opacity while hovered; blue at two thirds once dropped.
        hover = new Color(1f, 0.5f, 0f, 0.33f);
        dropped = new Color(0.25f, 0.25f, 1f, 0.66f);
    }

    //IE: Hovering mouse over the drag reticule target platform
    public void HoverClip(GameObject dragger)
    {
        client = dragger;
        if (!this.hovering)
        {
            // The hovering flag keeps repeated hover calls from starting duplicate fades; FadeOut
            // clears it. A new hover has no drop yet, whatever an earlier drag dropped.
            winner = false;
            StartCoroutine(CheckAlive());
            StartCoroutine(FadeIn());
            hovering = true;
        }
    }

    public void DropPath(string path)
    {
        // Marks this target so CheckAlive does not fade it out when the dragger disappears;
        // FadeDrop fades it out instead.
        winner = true;
        StartCoroutine(FadeDrop());
    }

    /// <summary>
    /// Polls each frame until the dragger object is destroyed, which is how the end of a drag is
    /// detected here.
    /// </summary>
    IEnumerator CheckAlive()    //Runs while the dragger exists
    {
        for (; client != null;)
        {
            Debug.Log("STILL DRAGGING!");
            yield return null;
        }
        Debug.Log("DRAGGER IS GONE AM I the WINNER?" + this.winner);
        if (this.winner == true)
        {
            yield return null;
        }
        else
        {
            StartCoroutine(FadeOut());
        }
    }

    IEnumerator FadeIn()
    {
        var start = screen.color;
        // Twenty steps of 0.05, one per frame, so the fade takes about 20 frames regardless of
        // frame time.
        for (float stp = 0f; stp <= 1f; stp += 0.05f)
        {
            yield return null;
            screen.color = Color.Lerp(start, hover, stp);
        }
        screen.color = hover; // the float steps pass 1 before a step at 1, so each fade ends here
        yield return null;
    }

    IEnumerator FadeDrop()
    {
        var start = screen.color;
        for (float stp = 0f; stp <= 1f; stp += 0.05f)
        {
            yield return null;
            screen.color = Color.Lerp(start, dropped, stp);
        }
        screen.color = dropped;
        yield return null;

        //Hold the dropped color for a moment
        for (float stp = 0f; stp <= 1f; stp += 0.025f)
            yield return null;
        yield return null;

        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        hovering = false;
        var start = screen.color;
        for (float stp = 0f; stp <= 1f; stp += 0.05f)
        {
            yield return null;
            screen.color = Color.Lerp(start, normal, stp);
        }
        screen.color = normal;
        yield return null;
    }
}
