using System.Collections;
using System.IO;
using System.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The Sheets scene's nav bar: at start it shows and loads PlayerPrefs "path"; Go, or Enter in the
/// field, loads the typed path into the sheet.
/// </summary>
public class SheetsNavManager : MonoBehaviour
{
    public TMP_InputField path;
    public Sheets sheets;

    bool isEnterStalk;

    void Start()
    {
        path.text = PlayerPrefs.GetString("path");
        if (path.text != "")
        {
            GoBtn();
        }
    }

    public void OnSelect()
    {
        isEnterStalk = true;
        StartCoroutine(StalkNavForReturnKey());
    }

    public void OnDeselect()
    {
        isEnterStalk = false;
    }

    /// <summary>
    /// Keeps the path in PlayerPrefs and reads the file (without its "?query") into the sheet.
    /// </summary>
    public void GoBtn()
    {
        PlayerPrefs.SetString("path", path.text);
        string file = Common.UrlToUri(path.text);
        if (!File.Exists(file))
        {
            Debug.LogWarning("Sheets: no file " + file);
            return;
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(file);
        sheets.doc = doc;
        sheets.slides = doc.GetElementsByTagName("slides").Item(0).ChildNodes;
        sheets.CreateSheet();
    }

    IEnumerator StalkNavForReturnKey()
    {
        while (isEnterStalk)
        {
            yield return null;
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                GoBtn();
                EventSystem.current.SetSelectedGameObject(null);
                yield break;
            }
        }
    }
}
