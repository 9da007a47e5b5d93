using System.Xml;
using TMPro;
using UnityEngine;

/// <summary>
/// The Sheets scene's table of the slides of a timeline file. Its behaviour is written by the
/// Sheets issue.
/// </summary>
public class Sheets : MonoBehaviour
{
    public bool hide_author;
    public bool hide_email;
    public bool hide_created;
    public bool hide_modified;
    public bool hide_title;
    public bool hide_body;
    public bool hide_ticks;
    public bool hide_bg;
    public bool hide_fg;
    public bool hide_fg2;
    public bool hide_where;
    public bool hide_latitude;
    public bool hide_longitude;
    public bool hide_zoom;

    public TMP_InputField path;
    public SheetsNavManager nav;
    public string googleAPIKey;
    public OnlineMaps map;
    public XmlDocument doc;
    public XmlNodeList slides;

    public void ToggleField(string name)
    {
    }

    public void OrderUrl(string path)
    {
    }
}
