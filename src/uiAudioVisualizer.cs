/*
 * Captures a microphone into a looping one-second clip played through this AudioSource and turns
 * it into 16 smoothed, normalised band levels in audioBandBuffer for the bar children to read.
 * Each Update takes a 512-bin spectrum, folds it into bands, lets each band's buffer fall slowly
 * after a peak, and divides by that band's highest buffer so far. The chosen device index is saved
 * in PlayerPrefs and restored at Start, and setting refresh switches the source to the master
 * group and the video player's audio.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using TMPro;

[RequireComponent(typeof(AudioSource))]
public class uiAudioVisualizer : MonoBehaviour
{
    float[] samples = new float[512];
    float[] freqBand = new float[16];

	public float[] bandBuffer = new float[16];
	public float[] audioBandBuffer = new float[16];
	/// <summary>
	/// freqBandMax only ever grows, so each level is relative to the loudest that band has been
	/// since Start.
	/// </summary>
	float[] freqBandMax = new float[16];
	[HideInInspector] public float[] bufferDecrease = new float[16];
    public int height = 300;
    public TMP_Dropdown dropdown;
    public string selectedDevice;
    public int device_id_last = -1;
    public AudioMixerGroup audioGroupMaster;
    public AudioMixerGroup audioGroupMicrophone;
    private AudioSource audioSource;
    private AudioClip microphoneClip;
    public bool refresh;
    public string microphoneName;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        int last_mic_id = 0;
        if(PlayerPrefs.HasKey("uiAudioVisualizer")){
            last_mic_id = PlayerPrefs.GetInt("uiAudioVisualizer");
        }
        // A saved index past the devices, e.g. after one was unplugged, falls back to the first.
        if (last_mic_id >= Microphone.devices.Length)
        {
            last_mic_id = 0;
        }

        StockDropdown(last_mic_id);
        device_id_last = last_mic_id;

        //MICROPHONE
        if (Microphone.devices.Length > 0)
        {
            Debug.Log(Microphone.devices.Length);
            selectedDevice = Microphone.devices[device_id_last];
            audioSource.outputAudioMixerGroup = audioGroupMicrophone;
            // Recording loops over a one-second buffer at the output sample rate, which the source
            // plays as it fills.
            audioSource.clip = Microphone.Start(selectedDevice, true, 1, AudioSettings.outputSampleRate);
        }
        audioSource.Play();

        for (int i = 0; i < 16; i++)
        {
            freqBandMax[i] = 0;
        }
    }

    public void SetHeight(int h)
    {
        height = h;
        // height is also what the child bars multiply their level by.
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, height);
    }

    void Update()
    {
        if (refresh == true)
        {
            refresh = false;
            // The microphone is no longer listened to, so its capture ends.
            Microphone.End(selectedDevice);
            audioSource.outputAudioMixerGroup = audioGroupMaster;
            GetComponent<UnityEngine.Video.VideoPlayer>().SetTargetAudioSource(0, audioSource);
        }


        // Bands are built from this frame's spectrum, then buffered, then normalised, in that
        // order.
        GetSpectrumAudioSource();
        MakeFrequencyBand();
        BandBuffer();
        NormalizeBufferBand();
    }

    void NormalizeBufferBand()
    {
        for (int i = 0; i < 16; i++)
        {
            if (bandBuffer[i] > freqBandMax[i])
            {
                freqBandMax[i] = bandBuffer[i];
            }
            // A band that has been silent since the start has no max yet and reads 0.
            freqBand[i] = freqBandMax[i] > 0 ? freqBand[i] / freqBandMax[i] : 0;
			audioBandBuffer[i] = freqBandMax[i] > 0 ? bandBuffer[i]  / freqBandMax[i] : 0;
		}
    }

    void GetSpectrumAudioSource()
    {
        audioSource.GetSpectrumData(samples, 0, FFTWindow.Blackman);
    }

    void BandBuffer()
    {
        for (int i = 0; i < 16; i++)
        {
            // A new peak resets the fall speed; while a band is below its buffer the buffer drops
            // by 0.005, then 0.006, 0.0072 and so on, growing 1.2 times each frame.
            if (freqBand[i] > bandBuffer[i])
            {
                bandBuffer[i] = freqBand[i];
                bufferDecrease[i] = 0.005f;
            }

            if (freqBand[i] < bandBuffer[i])
            {
                bandBuffer[i] -= bufferDecrease[i];
                bufferDecrease[i] *= 1.2f;
            }
        }
    }

    void MakeFrequencyBand()
    {
        int count = 0;

        for (int i = 0; i < 8; i++)
        {
            float average = 0;
            // Octave i spans two bands of 2^i bins each, so the 16 bands cover bins 0 to 509,
            // wider at higher frequencies.
            int subBands = (int)Mathf.Pow(2, (i));

            for (int j = 0; j < 2; j++)
            {
                for (int k = 0; k < subBands; k++)
                {
                    // Bins are weighted by index plus one; average carries into the second band
                    // and is divided by count, the bins read so far, so band 0 is bin0 times 10
                    // and band 1 is (bin0 + 2·bin1)/2 times 10.
                    average += samples[count] * (count + 1);
                    count++;
                }

                average /= count;
                freqBand[(i * 2) + j] = average * 10;
            }
        }
    }

    private void StockDropdown(int d)
    {
        List<string> newOptions = new List<string>();
        
        for (int i = 0; i < Microphone.devices.Length; i++)
        {
            newOptions.Add(Microphone.devices[i]);
        }

        dropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> m_DropOptions = new List<TMP_Dropdown.OptionData>();
        foreach (string option in newOptions)
        {
            TMP_Dropdown.OptionData newOption = new TMP_Dropdown.OptionData();
            newOption.text = option;
            m_DropOptions.Add(newOption);
        }
        dropdown.AddOptions(m_DropOptions);

        // The restored device is shown without firing OnValueChanged.
        dropdown.SetValueWithoutNotify(d);
    }

    public void OnValueChanged()
    {
        Debug.Log("OnValueChanged="+dropdown.value.ToString()+" last="+device_id_last.ToString());

        audioSource.Stop();
        // The previously selected device is stopped before the new one is started and its index
        // saved.
        Microphone.End(Microphone.devices[device_id_last]);
        PlayerPrefs.SetInt("uiAudioVisualizer", dropdown.value);

        //MICROPHONE
        selectedDevice = Microphone.devices[dropdown.value];
        audioSource.outputAudioMixerGroup = audioGroupMicrophone;
        audioSource.clip = Microphone.Start(selectedDevice, true, 1, AudioSettings.outputSampleRate);
        audioSource.Play();
        device_id_last = dropdown.value;
    }

    public AudioClip XXGetMicrophoneClip(int device)
    {
        // Stops the previous device only if a clip was started here and an index is recorded; this
        // clip loops over 20 s.
        if (microphoneClip != null && device_id_last > -1)
        {
            Microphone.End(Microphone.devices[device_id_last]);
        }
        device_id_last = device;
        microphoneClip = Microphone.Start(Microphone.devices[device], true, 20, AudioSettings.outputSampleRate);
        return microphoneClip;
    }

    private void OnEnable()
    {
        int h = 300;
        if (transform.parent.parent.parent.GetComponent<RectTransform>().sizeDelta.y > 0f)
        {
            // Height follows the great-grandparent's height less 34, falling back to 300 when that
            // height isn't positive.
            h = (int) transform.parent.parent.parent.GetComponent<RectTransform>().sizeDelta.y-34;
        }
        SetHeight(h);
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
        Microphone.End(selectedDevice);
    }
}
