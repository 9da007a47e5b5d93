/*
 * Plays an MP3 fetched from the parent uiFile's URL and drives its player UI. Start restores the
 * panel size saved in PlayerPrefs and starts the load; while the clip plays, Update widens the
 * position bar by the played fraction of the panel width, shows the time and tints two images by
 * the current loudness. Loudness is the mean absolute value of the 64 samples before a point, and
 * DrawLoudnessMap uses it per column to draw a map that is redrawn whenever the panel is resized.
 * Seek buttons move by skipTime, one percent of the clip length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using NaughtyAttributes;
using System.Security.Cryptography;

public class uiAudio : MonoBehaviour
{
    public uiFile _file;
    public RectTransform duration;
    public RectTransform position;
    public AudioSource source;
    public Slider slider;
    public TMP_Text positionText;
    public Button rewindx2;
    public Button rewind;
    public Button play;
    public Button loop;
    public Button forward;
    public Button forwardx2;
	public RawImage loudnessMap;
	public RawImage rawImage;
	public Color flagColor;
    public float per = .618f;
    public float skipTime = 1f;
	public float loudness;
	private Vector2 lastFileSizeDelta;
	public Texture2D ldTexture;
    public bool test;
    public bool playToggle;

    private void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
        // duration is the panel's own RectTransform, so the position bar and loudness map scale
        // with the panel's width.
        duration = _file.GetComponent<RectTransform>();
        slider.value = source.volume;
    }
    void Start()
    {
		ldTexture = new Texture2D(10, 10);
		rawImage.texture = ldTexture;

        if (PlayerPrefs.HasKey("uiAudioWidth") && PlayerPrefs.HasKey("uiAudioHeight"))
        {
            _file.GetComponent<RectTransform>().sizeDelta = new Vector2(PlayerPrefs.GetInt("uiAudioWidth"), PlayerPrefs.GetInt("uiAudioHeight"));
        }

        StartCoroutine(LoadMp3Coroutine(_file.url));
    }

    IEnumerator LoadMp3Coroutine(string url)
    {
        Uri _uri = new Uri(url);
        source.Stop();
        source.enabled = false;
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(_uri, AudioType.MPEG))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("error=" + uwr.error);
            }
            else
            {
                source.clip = DownloadHandlerAudioClip.GetContent(uwr);
                yield return null;

                source.enabled = true;
                yield return null;
                source.Play();
                // Example: a 200 s clip gives skipTime 2 s, so rewind and forward jump 2 s and the
                // x2 buttons 20 s.
                skipTime = source.clip.length * .01f;
                UpdateButtons();
            }
        }
        yield return null;
    }

    public void UpdateButtons()
    {
        if (source.isPlaying == true)
        {
            play.GetComponent<Image>().color = Color.white;
        }
        else {
            play.GetComponent<Image>().color = Color.gray;
        }
        if (source.loop == true)
        {
            loop.GetComponent<Image>().color = Color.white;
        }
        else {
            loop.GetComponent<Image>().color = Color.gray;
        }
    }

    public void OnClickRewindx2()
    {
        // The result is clamped into 0 to the clip length, e.g. a 20 s jump back from 12 s lands
        // on 0.
        float a = source.time - (skipTime*10f);
        a = Mathf.Max(0f, a);
        a = Mathf.Min(a, source.clip.length);
        source.time = a;
    }

    public void OnClickRewind()
    {
        float a = source.time - (skipTime * 1f);
        a = Mathf.Max(0f, a);
        a = Mathf.Min(a, source.clip.length);
        source.time = a;
    }

    public void OnClickPlay()
    {
        if (source.isPlaying == true)
        {
            source.Pause();
        }else{
            source.Play();
        }
        UpdateButtons();
    }

    public void OnClickForward()
    {
        float a = source.time + (skipTime * 1f);
        a = Mathf.Max(0f, a);
        a = Mathf.Min(a, source.clip.length);
        source.time = a;
    }

    public void OnClickForwardx2()
    {
        float a = source.time + (skipTime * 10f);
        a = Mathf.Max(0f, a);
        a = Mathf.Min(a, source.clip.length);
        source.time = a;
    }

    public void OnClickLoop()
    {
        if (source.loop == true)
        {
            source.loop = false;
        }else{
            source.loop = true;
        }
        UpdateButtons();
    }

    public void OnValueChange()
    {
        source.volume = slider.value;
    }

    void Update()
    {
        // lastFileSizeDelta only advances once a clip exists, so a resize made while loading is
        // still drawn when the clip arrives.
        if (duration.sizeDelta != lastFileSizeDelta)
        {
            if (source.clip != null)
            {
                DrawLoudnessMap();
                lastFileSizeDelta = duration.sizeDelta;

                // save values
                Debug.Log("uiAudioWidth=" + ((int)_file.GetComponent<RectTransform>().sizeDelta.x).ToString());
                PlayerPrefs.SetInt("uiAudioWidth", (int)_file.GetComponent<RectTransform>().sizeDelta.x);
                PlayerPrefs.SetInt("uiAudioHeight", (int)_file.GetComponent<RectTransform>().sizeDelta.y);
            }
        }

        if (source.isPlaying == true)
        {
			// Example: at 50 s of a 200 s clip, per is 0.25, and a 400-wide panel gives a 100-wide
			// position bar.
			per = source.time / source.clip.length;
			positionText.text = _file.name + "\n" + ((int)source.time).ToString() + " of " + ((int)source.clip.length).ToString() + " p:"+per.ToString();
			
			// The played fraction times the clip's sample count gives the sample index to measure
			// at.
			loudness = GetLoudnessFromAudioClip((int)(source.time/source.clip.length*source.clip.samples), source.clip);
			DrawLoudnessColor(loudness);
			// Silence gives yellow and full loudness white.
			flagColor = new Color(1,1,loudness,1);
			rawImage.color = flagColor;

            position.sizeDelta = new Vector2((per* duration.sizeDelta.x), position.sizeDelta.y);
        }
    }

	public float GetLoudnessFromAudioClip(int clipPosition, AudioClip clip) {
		int sampleWindow= 64;
		int startPosition = clipPosition - sampleWindow;
		// The first 64 samples have no full window before them and read as silent.
		if (startPosition < 0) {
            return 0f;
		}
		float[] waveData = new float[sampleWindow];
		// GetData fills waveData from startPosition, so the window ends at clipPosition.
		clip.GetData(waveData, startPosition);

		float totalLoudness = 0;
		for (int i = 0; i < sampleWindow; i++) {
			totalLoudness += Mathf.Abs(waveData[i]);
		}
		return totalLoudness/sampleWindow;
	}

	public void DrawLoudnessColor(float ld)
	{
		// Fills the whole 10×10 texture made in Start with one grey level.
		for (int x = 0; x < 10; x++) {
			for (int y = 0; y < 10; y++)
			{
				ldTexture.SetPixel(x,y,new Color(ld,ld,ld,1f));
			}
		}
		ldTexture.Apply();
	}

	////////////////////////////////////////////// LOUDNESS MAP
	public void DrawLoudnessMap()
	{
		Rect rect = RectTransformUtility.PixelAdjustRect(duration, this.GetComponentInParent<Canvas>().rootCanvas);

		// Twice the panel's pixel-adjusted size gives the texture resolution.
		int w = (int)rect.width *2;
		int h = (int)rect.height *2;

		// Redrawn in the texture it already has (a planted flag may show it), at the new size.
		Texture2D tex = loudnessMap.texture as Texture2D;
		if (tex == null) { tex = new Texture2D(w, h); } else { tex.Reinitialize(w, h); }

		for (int x = 0; x < w; x++) {
			float f = (float)x / w;
			// Each column x measures loudness at fraction x/w of the clip.
			float ld = GetLoudnessFromAudioClip((int)(f * source.clip.samples), source.clip);
			
			for (int y = 0; y < h; y++)
			{
				// Pixels inside a band centred vertically with height h*ld are white: with h 100
				// and ld 0.4 that is y from 31 to 69.
				if(y > (h-(h*ld)) / 2 && y < h- ((h - (h * ld)) / 2))
				{
					tex.SetPixel(x,y,Color.white);
				}else{
					tex.SetPixel(x,y,Color.black);
				}
			}
		}
		tex.Apply();
		loudnessMap.texture = tex;
	}
	////////////////////////////////////////////// LOUDNESS MAP
}
