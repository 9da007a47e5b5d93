using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Text body editor: loads the file on open, writes the field back to disk on commit, then reloads
/// the parent view.
/// </summary>
public class uiFileEdit : MonoBehaviour
{
    public TMP_Text body;
    public TMP_InputField bodyEdit;
    public GameObject btns;

    public uiNode data; // public because determined eventually

    private bool isEnterStalk = false;

    public void OnEndEdit()
    {
        Debug.Log("OnEndEdit" + data.url + bodyEdit.text);

        // false overwrites the file with the field's text as it stands.
        StreamWriter writer = new StreamWriter(data.url, false);
        writer.Write(bodyEdit.text);
        writer.Close();

        body.gameObject.SetActive(true);
        bodyEdit.gameObject.SetActive(false);

        if (transform.parent.GetComponent<uiFileInterior>())
        {
            transform.parent.GetComponent<uiFileInterior>().Reload();
        }
        if (transform.parent.GetComponent<uiFolderInterior>())
        {
            transform.parent.GetComponent<uiFolderInterior>().Reload();
        }
        EditFile(false);
    }

    public void OnValueChanged()
    {
        Debug.Log("OnValueChanged");
    }

    public void OnSelect()
    {
        // Edit mode stays on while the field has focus and is turned off again on deselect.
        data.main.SetEditMode(true);
    }

    public void OnDeselect()
    {
        EditFile(false);
        data.main.SetEditMode(false);
    }

    public void EditFile(bool on)
    {
        if (on)
        {
            body.gameObject.SetActive(false);
            bodyEdit.gameObject.SetActive(true);
            btns.SetActive(true);

            if (File.Exists(data.url))
            {
                StreamReader reader = new StreamReader(data.url);
                string contents = reader.ReadToEnd();
                reader.Close();
                bodyEdit.text = contents;
            }
            else
            {
                // A missing file opens an empty field, so a commit writes only what was typed as a
                // new file at that path.
                Debug.Log(data.url + " not found");
                bodyEdit.text = "";
            }
            bodyEdit.ActivateInputField();
            bodyEdit.Select();
        }
        else
        {
            body.gameObject.SetActive(true);
            bodyEdit.gameObject.SetActive(false);
            btns.SetActive(false);
        }
    }

    public void SetBody(string s1)
    {
        body.text = s1;
    }

    IEnumerator StalkNavForReturnKey()
    {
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
