/*
 * Shows a chosen webcam in this object's RawImage. Awake swaps any Image for a RawImage, Start
 * lists the devices in ddSource and selects the saved "uiCamSource" index, and OnSelectSource
 * starts that camera and sizes both the image and the parent file panel to 960×540. FitTexture
 * resizes the image from the camera's actual width and height, and the rotate buttons flip the
 * image through its UV rect.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class uiCam : MonoBehaviour
{
    public uiFile _file;
    public float aspect = 1f;
    public Common.Fit fit = Common.Fit.Contain;
    public RawImage rawImage;
    public Texture2D texture;
   public WebCamTexture tex;
    public WebCamDevice[] devices;
    public TMP_Dropdown ddSource;
    public List<string> sources;
    public Button btnRotate;

    private void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
        // A GameObject can't hold both an Image and a RawImage, so the Image is removed first.
        if (GetComponent<Image>()) { Destroy(GetComponent<Image>()); };
        if (!GetComponent<RawImage>()) { gameObject.AddComponent<RawImage>(); };
        rawImage = GetComponent<RawImage>();
    }

    void Start()
    {
        sources = new List<string>();
        devices = WebCamTexture.devices;
        for (int i = 0; i < devices.Length; i++)
        {
            Debug.Log("Webcam available: " + devices[i].name);
            sources.Add(devices[i].name);
        }

        ddSource.ClearOptions();
        List<TMP_Dropdown.OptionData> m_DropOptions = new List<TMP_Dropdown.OptionData>();
        foreach (string option in sources)
        {
            TMP_Dropdown.OptionData newOption = new TMP_Dropdown.OptionData();
            newOption.text = option;
            m_DropOptions.Add(newOption);
        }
        ddSource.AddOptions(m_DropOptions);
        ddSource.value = PlayerPrefs.GetInt("uiCamSource",0);
        OnSelectSource();
    }

    public void OnSelectSource()
    {
        // With no webcam attached there is no source to show.
        if (devices.Length == 0)
        {
            return;
        }
        // The source shown before is stopped and let go, so it no longer holds its device.
        if (tex != null)
        {
            tex.Stop();
            Destroy(tex);
        }

        // The 1920×1080 at 60 fps request is only a preference, so aspect is set to 16:9 here and
        // FitTexture recomputes it from the real size.
        tex = new WebCamTexture(devices[ddSource.value].name, 1920, 1080, 60);
        aspect = 1.7777778f;

        rawImage.texture = tex;
        tex.Play();

        rawImage.GetComponent<RectTransform>().sizeDelta = new Vector2(960, 540);
        _file.GetComponent<RectTransform>().sizeDelta = rawImage.GetComponent<RectTransform>().sizeDelta;
    }


    public void FitTexture()
    {
        aspect = (float)tex.width / tex.height;
        Debug.Log("FitTexture="+tex.width.ToString()+","+tex.height.ToString()+"="+aspect.ToString());
        rawImage.GetComponent<RectTransform>().sizeDelta = Common.FitRectInRect(_file.GetComponent<RectTransform>(), rawImage.GetComponent<RectTransform>(), aspect, fit);
    }

    public void OnClickBtnRotate1()
    {
        Debug.Log("1");
        rawImage.uvRect = new Rect(0f, 0f, 1f, 1f);
    }
    public void OnClickBtnRotate2()
    {
        Debug.Log("2");
        // A negative height flips vertically, a negative width horizontally, and both together
        // turn the image 180°.
        rawImage.uvRect = new Rect(0f, 1f, 1f, -1f);
    }
    public void OnClickBtnRotate3()
    {
        Debug.Log("3");
        rawImage.uvRect = new Rect(1f, 0f, -1f, 1f);
    }
    public void OnClickBtnRotate4()
    {
        Debug.Log("4");
        rawImage.uvRect = new Rect(1f, 1f, -1f, -1f);
    }
}
