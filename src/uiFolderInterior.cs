using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A carpet folder panel listing the entries of its folder: subfolders as folder icons, files that
/// uiFileInterior shows (Image, Text, Xml) as file panels, other files as file icons. It lists the
/// url of its uiNode when it starts. A click focuses it on the carpet.
/// </summary>
public class uiFolderInterior : MonoBehaviour, IPointerClickHandler
{
    public uiNode data;
    public uiFileFolderCaption caption;
    public Transform content;
    public GameObject uiFolderExteriorPrefab;
    public GameObject uiFileExteriorPrefab;
    public GameObject uiFileInteriorPrefab;

    void Awake()
    {
        if (data == null) data = GetComponent<uiNode>();
    }

    void Start()
    {
        data.SetUrl(data.url);
    }

    public void SetUrl(string url)
    {
        data.url = url;
        caption.SetCaption(Common.UrlToFilename(url));
        for (int i = 0; i < content.childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        if (!Directory.Exists(url)) return;

        string[] folders = Directory.GetDirectories(url);
        Array.Sort(folders, StringComparer.Ordinal);
        foreach (string folder in folders)
        {
            uiNode node = Add(uiFolderExteriorPrefab, folder);
            uiFolderExterior icon = node.GetComponent<uiFolderExterior>();
            icon.data = node;
            icon.parentFolderInterior = this;
            icon.SetCaption(node.gameObject.name);
        }

        string[] files = Directory.GetFiles(url);
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            Common.Kind kind = Common.FileTypeToKind(Common.UrlToFileType(file));
            if (kind == Common.Kind.Image || kind == Common.Kind.Text || kind == Common.Kind.Xml)
            {
                Add(uiFileInteriorPrefab, file);
            }
            else
            {
                uiNode node = Add(uiFileExteriorPrefab, file);
                uiFileExterior icon = node.GetComponent<uiFileExterior>();
                icon.data = node;
                icon.parentFolderInterior = this;
                icon.SetCaption(node.gameObject.name);
            }
        }
    }

    // The entry's uiNode gets its folder and data before its url, which a file panel reads at once.
    uiNode Add(GameObject prefab, string path)
    {
        GameObject go = Instantiate(prefab, content);
        go.name = Common.UrlToFilename(path);
        uiNode node = go.GetComponent<uiNode>();
        node.parentFolderInterior = this;
        if (go.GetComponent<uiFileInterior>()) go.GetComponent<uiFileInterior>().data = node;
        node.SetUrl(path);
        return node;
    }

    public void Reload()
    {
        SetUrl(data.url);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>().carpet.SetFocus(gameObject);
    }
}
