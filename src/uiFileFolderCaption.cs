/*
 * Inline rename for a node's caption. EditCaption swaps the label for an input field seeded with
 * the last path segment of data.url, and selecting the field starts a coroutine that drops the UI
 * selection on Enter or Return. OnEndEdit compares the parent plus the typed name with the current
 * url. When they differ, it moves the directory or file on disk, updates data.url, hides the
 * editor and asks a uiFileInterior or uiFolderInterior on the parent to reload.
 */
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class uiFileFolderCaption : MonoBehaviour
{
    public TMP_Text caption;
    public TMP_InputField captionEdit;

    public uiNode data; // public because determined eventually

    private bool isEnterStalk = false;

    public void OnEndEdit()
    {
        // change the name in the filesystem, and change the url in the object
        if (data.url == Common.UrlToParent(data.url) + "/" + captionEdit.text)
        {
            // url didn't change
        }
        else
        {
            // url did change
            Debug.Log("RENAME " + data.url + " to " + Common.UrlToParent(data.url) + "/" + captionEdit.text);
            if (Directory.Exists(data.url))
            {
                Directory.Move(data.url, Common.UrlToParent(data.url) + "/" + captionEdit.text);
            }
            else if (File.Exists(data.url))
            {
                File.Move(data.url, Common.UrlToParent(data.url) + "/" + captionEdit.text);
            }
            caption.gameObject.SetActive(true);
            captionEdit.gameObject.SetActive(false);

            // data.url still holds the old path on this line, so UrlToParent gives the same parent
            // that the move used.
            data.url = Common.UrlToParent(data.url) + "/" + captionEdit.text;

            if (transform.parent.GetComponent<uiFileInterior>())
            {
                transform.parent.GetComponent<uiFileInterior>().Reload();
            }
            if (transform.parent.GetComponent<uiFolderInterior>())
            {
                transform.parent.GetComponent<uiFolderInterior>().Reload();
            }
            EditCaption(false);
        }
    }

    public void OnValueChanged()
    {
        Debug.Log("OnValueChanged");
    }

    public void OnSelect()
    {
        isEnterStalk = true;
        StartCoroutine(StalkNavForReturnKey());
    }

    public void OnDeselect()
    {
        isEnterStalk = false;
        EditCaption(false);
    }

    public void EditCaption(bool on)
    {
        if (on)
        {
            caption.gameObject.SetActive(false);
            captionEdit.gameObject.SetActive(true);

            // initialize the text to what it is now
            if (data.url.Contains("/"))
            {
                // Example: a url of a/b/c.txt gives c.txt, while a url without a slash is used
                // whole.
                captionEdit.text = data.url.Split("/")[data.url.Split("/").Length - 1];
            }
            else
            {
                captionEdit.text = data.url;
            }
            captionEdit.ActivateInputField();
            captionEdit.Select();
        }
        else
        {
            caption.gameObject.SetActive(true);
            captionEdit.gameObject.SetActive(false);
        }
    }

    public void SetCaption(string s1)
    {
        caption.text = Common.Truncate(s1, 99);
    }

    IEnumerator StalkNavForReturnKey()
    {
        // The loop stops once OnDeselect clears isEnterStalk or after the first Enter or Return
        // press.
        while (isEnterStalk)
        {
            yield return null;

            // in the Unity Editor, we need KeypadEnter, in the built macOS app, we need Return, so just listen for both
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                EventSystem.current.SetSelectedGameObject(null);
                yield break;
            }
        }
    }
}
