// Stand-in for the OnlineMaps asset: Google geocoding answered from a small place table, and its XML wrapper.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using UnityEngine;

// A request whose reply comes on the next frame (OnComplete may be attached after Send).
public abstract class OnlineMapsTextWebService
{
    public Action<string> OnComplete;

    protected void Reply(Func<string> answer)
    {
        EngineLoop.Post(() =>
        {
            string response = answer();
            if (OnComplete != null) OnComplete(response);
        });
    }
}

public class OnlineMapsGoogleGeocodingResult
{
    public string formatted_address;
}

public class OnlineMapsGoogleGeocoding : OnlineMapsTextWebService
{
    // name, formatted address, latitude, longitude, viewport south, west, north, east
    internal static readonly object[][] Places =
    {
        new object[] { "Paris", "Paris, France", 48.856614, 2.352222, 48.815573, 2.224199, 48.902145, 2.469920 },
        new object[] { "London", "London, UK", 51.507218, -0.127586, 51.286760, -0.510375, 51.691874, 0.334015 },
        new object[] { "Rome", "Rome, Metropolitan City of Rome, Italy", 41.902784, 12.496366, 41.769500, 12.341700, 42.050600, 12.730200 },
        new object[] { "Athens", "Athens, Greece", 37.983810, 23.727539, 37.942800, 23.683500, 38.029000, 23.786400 },
        new object[] { "Cairo", "Cairo, Cairo Governorate, Egypt", 30.044420, 31.235712, 29.847800, 31.219500, 30.169700, 31.441800 },
        new object[] { "Great Pyramid of Giza", "Great Pyramid of Giza, Al Haram, Giza Governorate, Egypt", 29.979235, 31.134202, 29.977886, 31.132853, 29.980583, 31.135551 },
        new object[] { "Jerusalem", "Jerusalem, Israel", 31.768319, 35.213710, 31.718600, 35.149300, 31.882300, 35.263700 },
        new object[] { "Stonehenge", "Stonehenge, Salisbury SP4 7DE, UK", 51.178882, -1.826215, 51.177533, -1.827564, 51.180231, -1.824866 },
        new object[] { "New York", "New York, NY, USA", 40.712775, -74.005973, 40.477399, -74.259090, 40.917577, -73.700272 },
        new object[] { "San Francisco", "San Francisco, CA, USA", 37.774929, -122.419416, 37.639830, -123.173825, 37.929824, -122.281780 },
        new object[] { "Mexico City", "Mexico City, CDMX, Mexico", 19.432608, -99.133208, 19.048200, -99.364900, 19.592800, -98.940300 },
        new object[] { "Tokyo", "Tokyo, Japan", 35.676192, 139.650311, 35.528900, 139.562900, 35.817600, 139.918900 },
        new object[] { "Beijing", "Beijing, China", 39.904200, 116.407396, 39.442100, 115.423500, 41.060800, 117.514600 },
        new object[] { "Sydney", "Sydney NSW, Australia", -33.868820, 151.209296, -34.118300, 150.520900, -33.578100, 151.343000 },
        new object[] { "Mount Everest", "Mount Everest, Khumjung 56000, Nepal", 27.988121, 86.924975, 27.960000, 86.890000, 28.010000, 86.960000 },
    };

    private readonly string address;
    private readonly Vector2? location;

    /// <summary>
    /// The key is ignored in both constructors, since no request leaves the process.
    /// </summary>
    public OnlineMapsGoogleGeocoding(string address, string key = null) { this.address = address ?? ""; }
    public OnlineMapsGoogleGeocoding(Vector2 location, string key = null) { this.location = location; }

    public void Send() { Reply(Answer); }

    // The reply in the XML form of Google's geocoding service.
    private string Answer()
    {
        object[] place = null;
        if (location.HasValue)
        {
            // Reverse lookup always answers with the nearest table place by great-circle angle,
            // however far away it is, whereas Google names the address at the point itself.
            double best = double.MaxValue;
            foreach (object[] p in Places)
            {
                double d = Distance(location.Value, (double)p[2], (double)p[3]);
                if (d < best) { best = d; place = p; }
            }
        }
        else
        {
            // Forward lookup first tries an exact name match, ignoring case. It then takes the
            // first place whose formatted address contains the query, or whose name the query
            // contains. For example, "paris, france" fails the first test but matches Paris by its
            // formatted address.
            string q = address.Trim().ToLowerInvariant();
            if (q.Length > 0)
                place = Array.Find(Places, p => ((string)p[0]).ToLowerInvariant() == q)
                    ?? Array.Find(Places, p => ((string)p[1]).ToLowerInvariant().Contains(q) || q.Contains(((string)p[0]).ToLowerInvariant()));
        }
        // Only OK and ZERO_RESULTS are ever produced; Google's other statuses, such as errors or
        // quota, never occur here.
        if (place == null) return "<GeocodeResponse><status>ZERO_RESULTS</status></GeocodeResponse>";
        Func<int, string> f = i => ((double)place[i]).ToString(CultureInfo.InvariantCulture);
        StringBuilder sb = new StringBuilder("<GeocodeResponse><status>OK</status><result>");
        sb.Append("<formatted_address>").Append(System.Security.SecurityElement.Escape((string)place[1])).Append("</formatted_address><geometry>");
        sb.Append("<location><lat>").Append(f(2)).Append("</lat><lng>").Append(f(3)).Append("</lng></location>");
        sb.Append("<viewport><southwest><lat>").Append(f(4)).Append("</lat><lng>").Append(f(5)).Append("</lng></southwest>");
        sb.Append("<northeast><lat>").Append(f(6)).Append("</lat><lng>").Append(f(7)).Append("</lng></northeast></viewport>");
        sb.Append("</geometry></result></GeocodeResponse>");
        return sb.ToString();
    }

    private static double Distance(Vector2 lngLat, double lat, double lng)
    {
        double r = Math.PI / 180, la1 = lngLat.y * r, la2 = lat * r, dl = (lngLat.x - lng) * r;
        return Math.Acos(Math.Clamp(Math.Sin(la1) * Math.Sin(la2) + Math.Cos(la1) * Math.Cos(la2) * Math.Cos(dl), -1, 1));
    }

    public static OnlineMapsGoogleGeocodingResult[] GetResults(string response)
    {
        List<OnlineMapsGoogleGeocodingResult> list = new List<OnlineMapsGoogleGeocodingResult>();
        OnlineMapsXML xml = OnlineMapsXML.Load(response);
        if (xml.isNull) return null;
        foreach (XmlNode n in xml.element.SelectNodes("//result"))
            list.Add(new OnlineMapsGoogleGeocodingResult { formatted_address = n.SelectSingleNode("formatted_address")?.InnerText ?? "" });
        return list.ToArray();
    }

    public static Vector2 GetCoordinatesFromResult(string response)
    {
        return OnlineMapsXML.GetVector2FromNode(OnlineMapsXML.Load(response).Find("//geometry/location"));
    }

    public static void MovePositionToResult(string response)
    {
        Vector2 p = GetCoordinatesFromResult(response);
        if (p != Vector2.zero && OnlineMaps.instance) OnlineMaps.instance.position = p;
    }
}

// Thin wrapper of an XML element; a missing element is a wrapper whose isNull is true.
public class OnlineMapsXML
{
    internal readonly XmlElement element;

    private OnlineMapsXML(XmlElement element) { this.element = element; }

    public bool isNull { get { return element == null; } }

    public static OnlineMapsXML Load(string xml)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return new OnlineMapsXML(doc.DocumentElement);
        }
        catch (Exception) { return new OnlineMapsXML(null); }
    }

    public OnlineMapsXML Find(string xpath)
    {
        return new OnlineMapsXML(element == null ? null : element.SelectSingleNode(xpath) as XmlElement);
    }

    public OnlineMapsXML this[string childName]
    {
        get { return new OnlineMapsXML(element == null ? null : element[childName]); }
    }

    // A node with lat and lng children as (longitude, latitude).
    public static Vector2 GetVector2FromNode(OnlineMapsXML node)
    {
        if (node == null || node.isNull) return Vector2.zero;
        float lat, lng;
        float.TryParse(node.element["lat"]?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
        float.TryParse(node.element["lng"]?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out lng);
        return new Vector2(lng, lat);
    }
}
