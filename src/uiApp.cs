/*
 * Downloads an XML document from the URL of the parent uiFile and creates one uiAppChildPrefab
 * instance under tree for each child node of its root "app" element, named after that node. Start
 * runs the download coroutine, which hands the text to SetSource; SetSource can also be called
 * directly with XML text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using NaughtyAttributes;

public class uiApp : MonoBehaviour
{
    public uiFile _file;
    public XmlDocument xmlApp;
    public Transform tree;
    public GameObject uiAppChildPrefab;
    private void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
    }

    void Start()
    {
        StartCoroutine(GetSource(_file.url));
    }

    IEnumerator GetSource(string url)
    {
        Uri _uriSource = new Uri(url);
        using (UnityWebRequest uwr = UnityWebRequest.Get(_uriSource))
        {
            string txt = "";
            yield return null;
            yield return uwr.SendWebRequest();

            if (uwr.result != UnityWebRequest.Result.Success)
            {
                // On failure the error is logged and no entries are built.
                txt = uwr.error;
                Debug.Log("uiApp " + url + ": " + txt);
                yield break;
            }
            else
            {
                txt = uwr.downloadHandler.text;
            }

            SetSource(txt);
        }
    }

    public void SetSource(string txt)
    {
        xmlApp = new XmlDocument();
        // Text that isn't well-formed XML makes LoadXml throw, and nothing is built.
        xmlApp.LoadXml(txt);
        if (xmlApp.SelectSingleNode("app") != null)
        {
            if (xmlApp.SelectSingleNode("app").HasChildNodes)
            {
                // ChildNodes holds every node kind, so text or comment nodes between elements also
                // get an instance, named "#text" or "#comment".
                for (int a = 0; a < xmlApp.SelectSingleNode("app").ChildNodes.Count; a++)
                {
                    Debug.Log("child:" + a.ToString() + "=" + xmlApp.SelectSingleNode("app").ChildNodes[a].OuterXml);
                    GameObject go = Instantiate(uiAppChildPrefab, tree);
                    go.name = xmlApp.SelectSingleNode("app").ChildNodes[a].Name;
                }
            }
        }
    }
}
