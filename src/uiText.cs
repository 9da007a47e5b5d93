/*
 * Shows a file's text in a window. Start fetches the parent uiFile's url with UnityWebRequest and
 * passes either the body or the error message to SetText, which fills both the label and the input
 * field. The edit flag only shows or hides the input field.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

using System.Collections.Generic;

public class uiText : MonoBehaviour
{
    public uiFile _file;

    public TMP_Text tmpText;
    public TMP_InputField tmpInputField;

    public Image image;
    public bool edit = false;

    void Awake()
    {
        // The parent must carry a uiFile, because Start reads its url.
        _file = transform.parent.GetComponent<uiFile>();
    }

    void OnValidate()
    {
        SetEdit(edit);
    }

    void OnEnable()
    {
        SetEdit(edit);
    }

    public void SetEdit(bool on)
    {
        edit = on;
        if (edit == true)
        {
            tmpInputField.gameObject.SetActive(true);
            return;
        }
        tmpInputField.gameObject.SetActive(false);
    }

    void Start()
    {
        StartCoroutine(GetText(_file.url));
    }

    IEnumerator GetText(string url)
    {
        Uri uri = new Uri(url);

        using (UnityWebRequest uwr = UnityWebRequest.Get(uri))
        {
            string str = "";
            yield return null;
            yield return uwr.SendWebRequest();
            // On failure the error string is shown as if it were the content, so the window always
            // receives text.
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                str = uwr.error;
            }
            else
            {
                str = uwr.downloadHandler.text;
                
            }
            SetText(str);
        }
    }

    public void SetText(string txt)
    {
        tmpText.text = txt;
        tmpInputField.text = txt;
        // Every SetText call resets the window to 400 by 550, whatever size it had before.
        _file.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 550);
    }
}
