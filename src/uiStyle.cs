/*
 * Keeps the UI colours and bar height and loads them from an XML file at path in Awake. In the
 * inspector, OnValidate treats three flags as one-shot buttons. Ticking reset deletes the file.
 * Ticking record writes the current values into the file under ui/style, creating the file first
 * if needed. Unticking read reloads the values from the file. The branches run in the order reset,
 * record, read, so a change that sets all three deletes the file, rewrites it and then reads back
 * what was just written.
 */
using UnityEngine;
using System.Xml;
using System.IO;

public class uiStyle : MonoBehaviour
{
    /// <summary>
    /// These defaults only hold until LoadPrefs replaces them from the file's ui/style nodes.
    /// </summary>
    public Color active = Color.cyan;
    public Color normal = Color.grey;
    public Color hover = Color.magenta;
    public Color bg = Color.red;
    /// <summary>
    /// Stored under ui/style/height as plain decimal text, for example 34 becomes "34".
    /// </summary>
    public int height = 34;

    public string path = "/Users/sampleuser/AI/clipboard/prfs.xml";

    /// <summary>
    /// Each flag is cleared (or, for read, set) by OnValidate as soon as its action runs, so it
    /// acts like a button rather than a setting.
    /// </summary>
    public bool reset = false;
    public bool record = false;
    public bool read = false;

    // Loaded in Awake, so the bar, the panels and the resizers take the saved values in their Start.
    void Awake()
    {
        LoadPrefs();
    }

    /// <summary>
    /// The file is opened with FileMode.Open, so the file must already exist, and all five ui/style
    /// nodes must be present, because each InnerText is read straight from SelectSingleNode's
    /// result.
    /// </summary>
    public void LoadPrefs()
    {
        Debug.Log("LOAD PREFS");
        FileStream fileStream = new FileStream(path, FileMode.Open);
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver keeps Load from fetching any external DTD or entity that the file refers
        // to.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(fileStream);
        fileStream.Close();

        // This text is what the record branch writes with Color.ToString, so Common.StringToColor
        // has to read that same form back.
        active = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/active").InnerText);
        normal = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/normal").InnerText);
        hover = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/hover").InnerText);
        bg = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/bg").InnerText);
        height = Common.StringToInt(xmlDoc.SelectSingleNode("ui/style/height").InnerText);

    }

    /// <summary>
    /// OnValidate runs in the editor when the component loads or an inspector value changes. Each
    /// branch checks its flag independently, so one change can trigger several branches.
    /// </summary>
    public void OnValidate()
    {
        Debug.Log("OnValidate Call...");
        if (reset == true)
        {
            Debug.Log("RESET");
            reset = false;
            // Only the file is removed; the fields keep their current values until something loads
            // again.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        if (record == true)
        {
            Debug.Log("RECORD");
            record = false;
            // Writes a skeleton root ui holding loaded set to "true" and an empty style, so the
            // next block always finds a ui/style node to fill.
            if (File.Exists(path) == false)
            {
                XmlDocument instDoc = new XmlDocument();

                XmlElement _ui = instDoc.CreateElement("ui");
                XmlElement _style = instDoc.CreateElement("style");
                XmlElement _loaded = instDoc.CreateElement("loaded");
                _loaded.InnerText = "true";

                _ui.AppendChild(_loaded);
                _ui.AppendChild(_style);
                instDoc.AppendChild(_ui);

                StreamWriter sw = new StreamWriter(path, false);
                sw.WriteLine(instDoc.OuterXml);
                sw.Close();
            }

            // The whole file is read into a string and the reader is closed before parsing, so the
            // file is free to be overwritten by the writer further down.
            if (File.Exists(path) == true)
            {
                XmlDocument instDoc = new XmlDocument();
                instDoc.XmlResolver = null;
                StreamReader sr = new StreamReader(path);
                string s = sr.ReadToEnd();
                sr.Close();

                instDoc.Load(new StringReader(s));

                XmlNode style = instDoc.SelectSingleNode("ui/style");

                // A missing element is added with a type attribute ("color" here, "int" for
                // height). An existing element keeps its attributes and only has its text
                // replaced. SetNamedItem returns the attribute node, so setting Value on its
                // result sets the new attribute.
                if (style.SelectSingleNode("active") == null)
                {
                    XmlElement element = instDoc.CreateElement("active");
                    XmlNode attribute = instDoc.CreateAttribute("type");
                    element.Attributes.SetNamedItem(attribute).Value = "color";
                    style.AppendChild(element);
                }
                style.SelectSingleNode("active").InnerText = active.ToString();


                if (style.SelectSingleNode("normal") == null)
                {
                    XmlElement element = instDoc.CreateElement("normal");
                    XmlNode attribute = instDoc.CreateAttribute("type");
                    element.Attributes.SetNamedItem(attribute).Value = "color";
                    style.AppendChild(element);
                }
                style.SelectSingleNode("normal").InnerText = normal.ToString();


                if (style.SelectSingleNode("hover") == null)
                {
                    XmlElement element = instDoc.CreateElement("hover");
                    XmlNode attribute = instDoc.CreateAttribute("type");
                    element.Attributes.SetNamedItem(attribute).Value = "color";
                    style.AppendChild(element);
                }
                style.SelectSingleNode("hover").InnerText = hover.ToString();


                if (style.SelectSingleNode("bg") == null)
                {
                    XmlElement element = instDoc.CreateElement("bg");
                    XmlNode attribute = instDoc.CreateAttribute("type");
                    element.Attributes.SetNamedItem(attribute).Value = "color";
                    style.AppendChild(element);
                }
                style.SelectSingleNode("bg").InnerText = bg.ToString();


                if (style.SelectSingleNode("height") == null)
                {
                    XmlElement element = instDoc.CreateElement("height");
                    XmlNode attribute = instDoc.CreateAttribute("type");
                    element.Attributes.SetNamedItem(attribute).Value = "int";
                    style.AppendChild(element);
                }
                style.SelectSingleNode("height").InnerText = height.ToString();



                // With append false the file is truncated, so the whole document is rewritten as a
                // single line.
                StreamWriter sw = new StreamWriter(path, false);
                sw.WriteLine(instDoc.OuterXml);
                sw.Close();
            }
        
        }
        // This test is inverted: unticking read reloads from the file and ticks it again. Because
        // read starts false, the first OnValidate also reloads. This needs the same file and nodes
        // as LoadPrefs.
        if (read == false)
        {
            Debug.Log("READ");
            read = true;
            FileStream fileStream = new FileStream(path, FileMode.Open);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(fileStream);
            fileStream.Close();

            active = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/active").InnerText);
            normal = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/normal").InnerText);
            hover = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/hover").InnerText);
            bg = Common.StringToColor(xmlDoc.SelectSingleNode("ui/style/bg").InnerText);
            height = Common.StringToInt(xmlDoc.SelectSingleNode("ui/style/height").InnerText);
        }
        
    }
}
