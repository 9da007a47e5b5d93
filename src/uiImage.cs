using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The picture view of a window: loads the parent uiFile's url into its RawImage and keeps the
/// texture and its aspect (width/height), fitted to the window.
/// </summary>
public class uiImage : MonoBehaviour
{
    public uiFile _file;
    public float aspect = 1f;
    public Common.Fit fit = Common.Fit.Contain;
    public RawImage rawImage;
    public Texture2D texture;

    private void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
        rawImage = GetComponent<RawImage>();
    }

    void Start()
    {
        StartCoroutine(GetTexture(_file.url));
    }

    IEnumerator GetTexture(string url)
    {
        Uri uri = new Uri(url);
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return uwr.SendWebRequest();
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("error=" + uwr.error);
            }
            else
            {
                SetTexture(DownloadHandlerTexture.GetContent(uwr));
            }
        }
    }

    public void SetTexture(Texture2D tex)
    {
        texture = tex;
        aspect = (float)tex.width / tex.height;
        rawImage.texture = tex;
        FitTexture();
    }

    // Fits the picture inside the window at its aspect, e.g. a 2:1 picture in a 300x300 window is 300x150.
    public void FitTexture()
    {
        rawImage.GetComponent<RectTransform>().sizeDelta = Common.FitRectInRect(_file.GetComponent<RectTransform>(), rawImage.GetComponent<RectTransform>(), aspect, fit);
    }
}
