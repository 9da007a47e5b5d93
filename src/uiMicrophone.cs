/*
 * Captures audio from a chosen microphone and turns its level into a meter bar width and a mouth
 * image cut from a sprite atlas each frame. Start picks the device saved in PlayerPrefs, fills the
 * dropdown and begins looping recording; OnValueChanged switches device and saves the choice.
 * GetMicrophoneClip stops the previous device before starting a new one, and device_id_last tracks
 * which device is live so OnDisable and OnEnable can stop and restart it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Networking;
using TMPro;

public class uiMicrophone : MonoBehaviour
{
    private AudioClip microphoneClip;
    public Image level;
    public float loudness;
    public string microphoneName;
    public bool reset;
    public TMP_Dropdown dropdown;
    public List<string> sources;
    public Texture2D mouthAtlas;
    public RawImage mouth;
    public int mouthAtlasX;

    /// <summary>
    /// Number of most recent samples averaged into loudness each frame.
    /// </summary>
    public int sampleWindow = 64;
    public int device_id_last = -1;
    public int testInt = -1;

    /// <summary>
    /// Copies a width by height window whose lower-left corner is at posX, posY into a new texture.
    /// It scans every source pixel and keeps those inside the window, bottom row first, which is
    /// the order SetPixels expects.
    /// </summary>
    public Texture2D CropTexture(Texture2D inTexture, int width, int height, int posX, int posY)
    {
        var inWidth = inTexture.width;
        var inHeight = inTexture.height;
        Color[] cropPixels = new Color[width * height];
        int outIndex = 0;
        for (int y = 0; y < inHeight; y++)
        {
            for (int x = 0; x < inWidth; x++)
            {
                if (x >= posX && x < posX + width && y >= posY && y < posY + height)
                {
                    cropPixels[outIndex] = inTexture.GetPixel(x, y);
                    outIndex++;
                }
            }
        }
        Texture2D outTex = new Texture2D(width, height);
        outTex.SetPixels(cropPixels);
        outTex.Apply();
        return outTex;
    }

    private void OnEnable()
    {
        Debug.Log("OnEnable");
        if (microphoneClip == null && device_id_last>-1)
        {
            // Restarts the device used before the last disable; before Start has run,
            // device_id_last is -1 and nothing starts here.
            microphoneClip = GetMicrophoneClip(device_id_last);
        }
    }

    private void OnDisable()
    {
        Debug.Log("OnDisable");
        if (microphoneClip != null && device_id_last > -1)
        {
            Microphone.End(Microphone.devices[device_id_last]);
            // Clearing the clip lets OnEnable tell that recording must be started again.
            microphoneClip = null;
        }        
    }

    /// <summary>
    /// Uses the saved device index, or device 0 when none is saved or the saved one is past the end
    /// of the list. With no microphones nothing is started.
    /// </summary>
    private void Start()
    {
        int d = 0;

        if (PlayerPrefs.HasKey("uiMicrophone"))
        {
            d = PlayerPrefs.GetInt("uiMicrophone");
        }
        if (d >= Microphone.devices.Length)
        {
            d = 0;
        }
        if (Microphone.devices.Length == 0)
        {
            return;
        }

        microphoneClip = GetMicrophoneClip(d);
        microphoneName = Microphone.devices[d];
        StockDropdown(d);

        device_id_last = d;

    }


    private void StockDropdown(int d)
    {
        sources=new List<string>();

        for (int i = 0; i < Microphone.devices.Length; i++)
        {
            sources.Add(Microphone.devices[i]);
        }

        dropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> nl = new List<TMP_Dropdown.OptionData>();
        foreach (string d1 in sources)
        {
            TMP_Dropdown.OptionData op = new TMP_Dropdown.OptionData();
            op.text = d1;
            nl.Add(op);
        }
        dropdown.AddOptions(nl);
        dropdown.value = d;
    }      

    public void OnValueChanged()
    {
        microphoneClip = GetMicrophoneClip(dropdown.value);
        microphoneName = Microphone.devices[dropdown.value];
        // Saved under the same key Start reads, so the choice carries over to the next run.
        PlayerPrefs.SetInt("uiMicrophone", dropdown.value);
    }

    public AudioClip GetMicrophoneClip(int device)
    {
        if (microphoneClip != null && device_id_last > -1)
        {
            Microphone.End(Microphone.devices[device_id_last]);
        }
        device_id_last = device;
        // Records into a 20-second looping buffer at the output sample rate, so the write position
        // wraps back to 0.
        return Microphone.Start(Microphone.devices[device], true, 20, AudioSettings.outputSampleRate);
    }

    void Update()
    {
        loudness = GetLoudnessFromAudioClip(Microphone.GetPosition(microphoneName), microphoneClip);
        // Bar width is the level image's grandparent width scaled by loudness: 200 wide with
        // loudness 0.3 gives 60.
        level.GetComponent<RectTransform>().sizeDelta = new Vector2(level.transform.parent.parent.GetComponent<RectTransform>().sizeDelta.x * loudness, level.GetComponent<RectTransform>().sizeDelta.y);


        // width / height is integer division, giving the count of square frames; for a 640 by 64
        // atlas that is 10, and loudness 0.25 gives (int)(2.5) = 2, so the crop starts at x = 128.
        mouthAtlasX = (int)(loudness * (mouthAtlas.width / mouthAtlas.height)) * mouthAtlas.height;
        Debug.Log("loudness=" + loudness.ToString() + "=" + mouthAtlasX.ToString());
        // Builds a new texture every frame, letting go of the last one.
        Destroy(mouth.texture);
        mouth.texture = CropTexture(mouthAtlas, mouthAtlas.height, mouthAtlas.height, mouthAtlasX, 0);

        // A non-negative testInt replaces this frame's image with 64 by 64 tile number testInt and
        // is then reset, so it acts once.
        if (testInt > -1)
        {
            Destroy(mouth.texture);
            mouth.texture = CropTexture(mouthAtlas, 64, 64, testInt * 64, 0);
            testInt = -1;
        }
    }


    public float GetLoudnessFromAudioClip(int clipPosition, AudioClip clip)
    {
        // Just after the buffer wraps, fewer than sampleWindow samples lie before the position, so
        // 0 is returned instead of reading across the wrap.
        int startPosition = clipPosition - sampleWindow;
        if (startPosition < 0)
            return 0;

        float[] waveData = new float[sampleWindow];

        clip.GetData(waveData, startPosition);

        // Compute loudness
        float totalLoudness = 0;

        for (int i = 0; i < sampleWindow; ++i)
        {
            totalLoudness += Mathf.Abs(waveData[i]);
        }

        // Mean absolute amplitude: samples all at plus or minus 0.5 give 0.5.
        return totalLoudness / sampleWindow;
    }
}
