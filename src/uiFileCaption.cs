/*
 * Shows the caption of its uiFile and lets it be renamed in place. EditCaption swaps the label for
 * an input field seeded with the current filename, and selecting the field starts a coroutine that
 * drops the UI selection on Enter or Return. OnEndEdit renames the directory or file on disk when
 * the typed name differs, then calls SetUrl on the owner and refreshes the label.
 */
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class uiFileCaption : MonoBehaviour
{
    public uiFile _file;
    public TMP_Text caption;
    public TMP_InputField captionEdit;

    private bool isEnterStalk = false;

    private void Start()
    {
        // This reads _file.url at Start, so the owning uiFile must already have its path by then.
        SetCaption(Common.UrlToFilename(_file.url));
    }

    public void OnEndEdit()
    {
        // change the name in the filesystem, and change the url in the object
        if (_file.url != Common.UrlToParent(_file.url) + "/" + captionEdit.text)
        {
            if (Directory.Exists(_file.url))
            {
                Directory.Move(_file.url, Common.UrlToParent(_file.url) + "/" + captionEdit.text);
            }
            else if (File.Exists(_file.url))
            {
                File.Move(_file.url, Common.UrlToParent(_file.url) + "/" + captionEdit.text);
            }

            // The owner's url is updated even when neither a directory nor a file existed at the
            // old path.
            _file.SetUrl(Common.UrlToParent(_file.url) + "/" + captionEdit.text);
            SetCaption(Common.UrlToFilename(_file.url));
        }

        EditCaption(false);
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

            captionEdit.text = Common.UrlToFilename(_file.url);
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
