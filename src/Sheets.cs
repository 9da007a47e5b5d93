using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TMPro;
using UnityEngine;

/// <summary>
/// The Sheets scene's table of the slides of a timeline file: a locked header row, then one
/// SheetRow per slide under rows, each made from rowPrefab. The hide_ flags hide their columns.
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

    public GameObject rowPrefab;
    public Transform rows;

    /// <summary>
    /// Makes the rows again from slides: the header (row -1) first, then slide i as row i.
    /// </summary>
    public void CreateSheet()
    {
        foreach (Transform child in rows)
        {
            Destroy(child.gameObject);
        }
        NewRow(-1).CreateHeader();
        for (int i = 0; slides != null && i < slides.Count; i++)
        {
            NewRow(i).CreateRow(slides[i]);
        }
    }

    SheetRow NewRow(int i)
    {
        SheetRow r = Instantiate(rowPrefab, rows).GetComponent<SheetRow>();
        r.gameObject.name = i == -1 ? "Header" : "Row" + (i + 1).ToString();
        r.row = i;
        r.sheet = this;
        return r;
    }

    /// <summary>
    /// Flips the hide_ flag of the named column (such as "email") and remakes the rows.
    /// </summary>
    public void ToggleField(string name)
    {
        System.Reflection.FieldInfo f = GetType().GetField("hide_" + name);
        if (f == null)
        {
            return;
        }
        f.SetValue(this, !(bool)f.GetValue(this));
        CreateSheet();
    }

    /// <summary>
    /// Orders the file's slides by when/ticks (earliest first; equal or unreadable ticks keep
    /// their order), writes the file and reloads it.
    /// </summary>
    public void OrderUrl(string path)
    {
        string file = Common.UrlToUri(path);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(file);
        XmlNode list = xmlDoc.SelectSingleNode("timeline/slides");
        List<XmlNode> ordered = list.ChildNodes.Cast<XmlNode>().OrderBy(Ticks).ToList();
        foreach (XmlNode slide in ordered)
        {
            list.AppendChild(slide);
        }
        StreamWriter writer = new StreamWriter(file, false);
        writer.WriteLine(xmlDoc.OuterXml);
        writer.Close();
        nav.path.text = path;
        nav.GoBtn();
    }

    static long Ticks(XmlNode slide)
    {
        long ticks = 0L;
        XmlNode t = slide.SelectSingleNode("when/ticks");
        if (t != null)
        {
            long.TryParse(t.InnerText, out ticks);
        }
        return ticks;
    }
}
