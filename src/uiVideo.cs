/*
 * A video player window for the parent uiFile's url. The coroutine prepares the player and waits
 * for the prepareCompleted callback, which sizes the window. It then copies the target texture for
 * this window and starts playback. The buttons seek by skipTime or ten times skipTime, clamped to
 * the clip, and toggle play and loop. Update rescales the picture when the window size changes and
 * moves the progress bar while playing. OnDestroy frees the copied texture.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;

using System.Collections.Generic;

public class uiVideo : MonoBehaviour
{
    public uiFile _file;

    public RectTransform duration;
    public RectTransform position;

    public AudioSource source;
    public Slider slider;

    public TMP_Text titleText;
    public TMP_Text positionText;

    public Button rewindx2;

    public Button rewind;
    public Button play;
    public Button loop;
    public Button forward;

    public Button forwardx2;
    public RawImage loudnessMap;

    private Vector2 lastFileSizeDelta;

    public Renderer videoRenderer;
    public VideoPlayer vPlayer;

    /// <summary>
    /// Set only by the prepareCompleted callback; the coroutine polls it each frame.
    /// </summary>
    bool vPrepareCompletedTrue = false;
    //what is in the mediaplayer
    public RawImage rawImage;
    public RectTransform screen;

    public bool test = false;
    public bool playToggle = false;

    /// <summary>
    /// Fraction of the clip that has played, from 0 to 1, which Update uses for the bar width.
    /// </summary>
    public float per = 0.618f;
    public float skipTime = 1.0f;

    public int durationWidth = 100;
    public float aspect = 1.0f;
    RenderTexture ownTexture; // the copy made below, released with the window

    void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
    }

    void Start()
    {
        StartCoroutine(LoadVideoCoroutine(_file.url));
    }

    IEnumerator LoadVideoCoroutine(string url)
    {
        Uri uri = new Uri(url);
        vPlayer.url = uri.ToString();
        // Playback waits until the coroutine has swapped in this window's own texture.
        vPlayer.playOnAwake = false; //<<<<---on awake not playing

        vPlayer.prepareCompleted += vPrepareCompleted;
        yield return null;

        vPlayer.Prepare();
        while (vPrepareCompletedTrue == false) //wait for prepare
        {
            yield return null;
        }
        yield return null;

        slider.value = source.volume;

        vPlayer.time = 0;

        // Instantiate copies the texture assigned in the prefab, so this window draws into its own
        // RenderTexture. The copy is kept in ownTexture so that OnDestroy can free it.
        RenderTexture r = Instantiate(vPlayer.targetTexture);
        vPlayer.targetTexture = r;
        rawImage.texture = r;
        ownTexture = r;

        yield return null;
        vPlayer.Play();
        UpdateButtons();
    }

    void vPrepareCompleted(VideoPlayer vPlayer)
    {
        vPrepareCompletedTrue = true;

        _file.GetComponent<RectTransform>().sizeDelta = new Vector2(vPlayer.width, vPlayer.height);

        if (_file.main.desktop.xml.SelectSingleNode("carpet/desktop/" + _file.gameObject.name + "/sizeDelta")!=null)
        {
           _file.GetComponent<RectTransform>().sizeDelta = Common.StringToVector2(_file.main.desktop.xml.SelectSingleNode("carpet/desktop/" + _file.gameObject.name + "/sizeDelta").InnerText);
        }

        // At this point targetTexture is still the prefab's texture, because the copy is made
        // later in the coroutine.
        aspect = (float)vPlayer.targetTexture.width / vPlayer.targetTexture.height;

        Debug.Log("VIDEO aspect=" + aspect);
        float aspect2 = (float)vPlayer.width / vPlayer.height;
        Debug.Log("VIDEO aspect2=" + aspect2);

        FitTexture();
    }

    public void UpdateButtons()
    {
        if (vPlayer.isPlaying == true)
        {
            play.GetComponent<Image>().color = Color.white;
        }
        else
        {
            play.GetComponent<Image>().color = Color.gray;
        }

        if (vPlayer.isLooping == true)
        {
            loop.GetComponent<Image>().color = Color.white;
        }
        else
        {
            loop.GetComponent<Image>().color = Color.gray;
        }
    }

    public void OnClickRewindx2()
    {
        // Jumps back ten skips, clamped to 0. For example, with skipTime 1, a time of 25 becomes
        // 15 and a time of 5 becomes 0.
        float timeTarget = (float)vPlayer.time - (skipTime*10);
        timeTarget = Mathf.Max(0, timeTarget);
        timeTarget = Mathf.Min(timeTarget, (float)vPlayer.length);
        vPlayer.time = timeTarget;
    }

    public void OnClickRewind()
    {
        float timeTarget = (float)vPlayer.time - (skipTime);
        timeTarget = Mathf.Max(0, timeTarget);
        timeTarget = Mathf.Min(timeTarget, (float)vPlayer.length);
        vPlayer.time = timeTarget;
    }

    public void OnClickPlay()
    {
        if (vPlayer.isPlaying == true)
        {
            vPlayer.Pause();
        }
        else
        {
            vPlayer.Play();
        }
        UpdateButtons();
    }

    public void OnClickLoop()
    {
        if (vPlayer.isLooping == true) { vPlayer.isLooping = false; } else { vPlayer.isLooping = true; }
        UpdateButtons();
    }

    public void OnClickForward()
    {
        // Clamped to the clip length. For example, 0.5 seconds before the end plus a skip of 1
        // lands exactly on length.
        float timeTarget = (float)vPlayer.time + (skipTime);
        timeTarget = Mathf.Max(0, timeTarget);
        timeTarget = Mathf.Min(timeTarget, (float)vPlayer.length);
        vPlayer.time = timeTarget;
    }

    public void OnClickForwardx2()
    {
        float timeTarget = (float)vPlayer.time + (skipTime*10);
        timeTarget = Mathf.Max(0, timeTarget);
        timeTarget = Mathf.Min(timeTarget, (float)vPlayer.length);
        vPlayer.time = timeTarget;
    }

    public void OnValueChange()
    {
        source.volume = slider.value;
    }

    void Update()
    {
        // lastFileSizeDelta starts at zero, so the first Update always runs RefreshVideo.
        if (_file.GetComponent<RectTransform>().sizeDelta != lastFileSizeDelta)
        {
            RefreshVideo();
            lastFileSizeDelta = _file.GetComponent<RectTransform>().sizeDelta;
        }

        if (vPlayer.isPlaying == true)
        {
            // For example, 30 seconds into a 120-second clip gives 0.25, so the bar is a quarter
            // of durationWidth.
            per = (float)vPlayer.time / (float)vPlayer.length;
            titleText.text = _file.name;
            positionText.text = ((int)(float)vPlayer.time).ToString() + " of " + ((int)(float)vPlayer.length).ToString() + " p:" + per.ToString();
            position.sizeDelta = new Vector2(per * durationWidth, position.sizeDelta.y);
        }

    }

    public void RefreshVideo()
    {
        // The progress bar's full width tracks the window width.
        durationWidth = (int)_file.GetComponent<RectTransform>().sizeDelta.x;

        // The picture fills the window height minus 51 pixels and keeps the texture's aspect
        // ratio. For example, a 1920 by 1080 texture in a 591-high window becomes 960 by 540.
        rawImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
            vPlayer.targetTexture.width * (_file.GetComponent<RectTransform>().sizeDelta.y - 51) / vPlayer.targetTexture.height,
            _file.GetComponent<RectTransform>().sizeDelta.y - 51);
    }

    void OnDestroy()
    {
        Destroy(ownTexture);
    }

    public void FitTexture()
    {
        // Stretches the picture to the whole window; RefreshVideo replaces this on the next Update
        // that sees a new window size.
        rawImage.GetComponent<RectTransform>().sizeDelta = _file.GetComponent<RectTransform>().sizeDelta;
    }
}
