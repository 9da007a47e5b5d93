using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Shared helpers: url and file-kind rules, text to value conversions (reading back what Unity's
/// ToString writes, invariant culture), slide XML and a few string utilities.
/// </summary>
public static class Common
{
    public enum Kind { Folder, Image, Text, Audio, Video, Xml, App, Unknown, Cam, Vivox, Login }

    public enum Fit { Contain, Cover, Fill }

    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    /* URLS */

    // Everything after the last '/'.
    public static string UrlToFilename(string url)
    {
        if (url == null) return "";
        int i = url.LastIndexOf('/');
        return i < 0 ? url : url.Substring(i + 1);
    }

    // Everything before the last '/', so UrlToParent(u) + "/" + UrlToFilename(u) == u.
    public static string UrlToParent(string url)
    {
        if (url == null) return "";
        int i = url.LastIndexOf('/');
        return i < 0 ? "" : url.Substring(0, i);
    }

    // The lower-case extension of the last segment without the dot ("player.login" gives "login").
    public static string UrlToFileType(string url)
    {
        string name = UrlToFilename(UrlToUri(url));
        int i = name.LastIndexOf('.');
        return i < 0 ? "" : name.Substring(i + 1).ToLowerInvariant();
    }

    // Pseudo-urls name the views that have no file: player.login, player.cam, player.vivox; an .app
    // file is XML whose root is <app> (uiApp reads it, so it must be a file).
    public static Kind FileTypeToKind(string type)
    {
        switch ((type ?? "").ToLowerInvariant())
        {
            case "png": case "jpg": case "jpeg": case "gif": case "bmp": case "webp": return Kind.Image;
            case "txt": return Kind.Text;
            case "mp3": return Kind.Audio;
            case "mp4": case "mov": return Kind.Video;
            case "xml": return Kind.Xml;
            case "login": return Kind.Login;
            case "app": return Kind.App;
            case "cam": return Kind.Cam;
            case "vivox": return Kind.Vivox;
            default: return Kind.Unknown;
        }
    }

    // Strips a "?query".
    public static string UrlToUri(string url)
    {
        if (url == null) return "";
        int i = url.IndexOf('?');
        return i < 0 ? url : url.Substring(0, i);
    }

    /* TEXT */

    public static string Truncate(string s, int max)
    {
        if (s == null) return "";
        return s.Length <= max ? s : s.Substring(0, max) + "...";
    }

    public static string BytesToSize(long bytes)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
        double v = bytes;
        int u = 0;
        while (Math.Abs(v) >= 1024 && u < units.Length - 1) { v /= 1024; u++; }
        return (u == 0 ? bytes.ToString(inv) : v.ToString("0.#", inv)) + " " + units[u];
    }

    // "1.5" gives 1.5; text that is no number gives 0.
    public static float StringToFloat(string s)
    {
        float f;
        if (float.TryParse((s ?? "").Trim(), NumberStyles.Float, inv, out f)) return f;
        return 0f;
    }

    // "12" gives 12, "12.7" gives 12; text that is no number gives 0.
    public static int StringToInt(string s)
    {
        int i;
        if (int.TryParse((s ?? "").Trim(), NumberStyles.Integer, inv, out i)) return i;
        return (int)StringToFloat(s);
    }

    // The numbers of "(1.00, 2.00)", "RGBA(1.000, 0.000, 0.000, 1.000)" or "1,2".
    static float[] Numbers(string s)
    {
        s = (s ?? "").Trim();
        int open = s.IndexOf('(');
        if (open >= 0) s = s.Substring(open + 1);
        s = s.Replace(")", "");
        string[] parts = s.Split(',');
        float[] f = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++) f[i] = StringToFloat(parts[i]);
        return f;
    }

    public static Vector2 StringToVector2(string s)
    {
        float[] f = Numbers(s);
        return new Vector2(f.Length > 0 ? f[0] : 0f, f.Length > 1 ? f[1] : 0f);
    }

    public static Vector3 StringToVector3(string s)
    {
        float[] f = Numbers(s);
        return new Vector3(f.Length > 0 ? f[0] : 0f, f.Length > 1 ? f[1] : 0f, f.Length > 2 ? f[2] : 0f);
    }

    // "RGBA(r, g, b, a)", "r,g,b[,a]" or hex "RRGGBB[AA]" (with or without '#'); alpha defaults to 1.
    public static Color StringToColor(string s)
    {
        string t = (s ?? "").Trim().TrimStart('#');
        if ((t.Length == 6 || t.Length == 8) && IsHex(t))
        {
            float[] c = { 0f, 0f, 0f, 1f };
            for (int i = 0; i < t.Length / 2; i++)
                c[i] = int.Parse(t.Substring(i * 2, 2), NumberStyles.HexNumber, inv) / 255f;
            return new Color(c[0], c[1], c[2], c[3]);
        }
        float[] f = Numbers(s);
        return new Color(f.Length > 0 ? f[0] : 0f, f.Length > 1 ? f[1] : 0f, f.Length > 2 ? f[2] : 0f, f.Length > 3 ? f[3] : 1f);
    }

    static bool IsHex(string s)
    {
        foreach (char c in s) if (!Uri.IsHexDigit(c)) return false;
        return true;
    }

    // Reads the text CanvasEditorManager.StockForm writes (short date [+ " BC"] + " " + short time,
    // current culture, else invariant) back to ticks, negative for BC. A plain number is taken as
    // ticks; anything else gives 0.
    public static long StringToTicks(string s)
    {
        string t = (s ?? "").Trim();
        long ticks;
        if (long.TryParse(t, NumberStyles.Integer, inv, out ticks)) return ticks;
        bool bc = false;
        int i = t.IndexOf(" BC", StringComparison.OrdinalIgnoreCase);
        if (i >= 0) { bc = true; t = t.Remove(i, 3); }
        else if (t.EndsWith("BC", StringComparison.OrdinalIgnoreCase)) { bc = true; t = t.Substring(0, t.Length - 2); }
        DateTime d;
        if (!DateTime.TryParse(t, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
            && !DateTime.TryParse(t, inv, DateTimeStyles.None, out d))
            return 0;
        return bc ? -d.Ticks : d.Ticks;
    }

    public static string ToRomanNumber(int n)
    {
        if (n <= 0) return n.ToString(inv);
        int[] v = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] r = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < v.Length; i++)
            while (n >= v[i]) { sb.Append(r[i]); n -= v[i]; }
        return sb.ToString();
    }

    // Pads with zeros to at least width characters, after the sign: ("5",3) gives "005", ("-5",3) "-05".
    public static string ZeroPad(string s, int width)
    {
        s = s ?? "";
        if (s.StartsWith("-")) return "-" + s.Substring(1).PadLeft(Math.Max(0, width - 1), '0');
        return s.PadLeft(width, '0');
    }

    // True when the text is more than a signed whole number (letters, date separators, spaces...).
    public static bool isLetters(string s)
    {
        string t = (s ?? "").Trim();
        if (t.StartsWith("-")) t = t.Substring(1);
        if (t.Length == 0) return false;
        foreach (char c in t) if (!char.IsDigit(c)) return true;
        return false;
    }

    // True for text with a letter that is not a number, such as a place name; false for "-12.5".
    public static bool isAlphaNumeric(string s)
    {
        string t = (s ?? "").Trim();
        double d;
        if (t.Length == 0 || double.TryParse(t, NumberStyles.Float, inv, out d)) return false;
        foreach (char c in t) if (char.IsLetter(c)) return true;
        return false;
    }

    /* XML */

    // Loads the file, sets the InnerXml of the node at xpath and rewrites the file.
    public static void SaveXML(string file, string xpath, string innerXml)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        using (FileStream fs = new FileStream(file, FileMode.Open)) doc.Load(fs);
        XmlNode node = doc.SelectSingleNode(xpath);
        if (node == null)
        {
            Debug.LogWarning("SaveXML: no " + xpath + " in " + file);
            return;
        }
        node.InnerXml = innerXml;
        using (StreamWriter w = new StreamWriter(file, false)) w.WriteLine(doc.OuterXml);
    }

    // A blank <slide> owned by doc, not attached: who, what, when, where and how.
    public static XmlNode SlideSkeleton(XmlDocument doc)
    {
        string now = DateTime.UtcNow.Ticks.ToString(inv);
        XmlElement slide = doc.CreateElement("slide");
        Add(doc, slide, "who", "title", "", "email", "", "created", now, "modified", now);
        Add(doc, slide, "what", "title", "", "body", "", "bg", "", "fg", "", "fg2", "");
        Add(doc, slide, "when", "ticks", DateTime.Now.Ticks.ToString(inv));
        Add(doc, slide, "where", "title", "", "latitude", "0", "longitude", "0", "zoom", "5");
        slide.AppendChild(doc.CreateElement("how"));
        return slide;
    }

    static void Add(XmlDocument doc, XmlElement slide, string group, params string[] nameValues)
    {
        XmlElement g = doc.CreateElement(group);
        for (int i = 0; i < nameValues.Length; i += 2)
            g.AppendChild(doc.CreateElement(nameValues[i])).InnerText = nameValues[i + 1];
        slide.AppendChild(g);
    }

    // The node's own text, not its children's: <tour>true<pause>5</pause></tour> gives "true".
    static string OwnText(XmlNode node, string xpath)
    {
        XmlNode n = node == null ? null : node.SelectSingleNode(xpath);
        if (n == null) return "";
        StringBuilder sb = new StringBuilder();
        foreach (XmlNode c in n.ChildNodes)
            if (c.NodeType == XmlNodeType.Text || c.NodeType == XmlNodeType.CDATA) sb.Append(c.Value);
        return sb.ToString().Trim();
    }

    public static float NodeToFloat(XmlNode node, string xpath)
    {
        return StringToFloat(OwnText(node, xpath));
    }

    // "true" or "1" (any case) is true.
    public static bool NodeToBool(XmlNode node, string xpath)
    {
        string t = OwnText(node, xpath).ToLowerInvariant();
        return t == "true" || t == "1";
    }

    /* LAYOUT */

    // The size of a rect with the given aspect (width/height) fitted to outer: inside it (Contain),
    // covering it (Cover), or outer's own size (Fill).
    public static Vector2 FitRectInRect(RectTransform outer, RectTransform inner, float aspect, Fit fit)
    {
        Vector2 o = outer.sizeDelta;
        if (fit == Fit.Fill || aspect <= 0f || o.y <= 0f) return o;
        bool widthBound = (o.x / o.y) < aspect;
        if (fit == Fit.Cover) widthBound = !widthBound;
        return widthBound ? new Vector2(o.x, o.x / aspect) : new Vector2(o.y * aspect, o.y);
    }
}
