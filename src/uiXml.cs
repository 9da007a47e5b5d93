using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The XML view of a window: loads the parent uiFile's url into xml and shows the element at the
/// XPath top as one uiTreeRow per child element and one uiTreeAttribute per attribute, in tree.
/// </summary>
public class uiXml : MonoBehaviour
{
    public uiFile _file;
    public XmlDocument xml;
    public string top;
    public Transform tree;
    public GameObject uiTreeRowPrefab;
    public GameObject uiTreeAttributePrefab;

    private void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
    }

    void Start()
    {
        xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.Load(_file.url);
        NavigateChildren("/" + xml.DocumentElement.Name);
    }

    // A path that selects no element leaves top as it is.
    public void NavigateChildren(string xpath)
    {
        if (!(xml.SelectSingleNode(xpath) is XmlElement)) return;
        top = xpath;
        Refresh();
    }

    public void SaveXml()
    {
        xml.Save(_file.url);
        Refresh();
    }

    // Rebuilds the rows; row is the index among same-named siblings, so top/name[row+1] selects it.
    public void Refresh()
    {
        foreach (Transform t in tree) Destroy(t.gameObject);
        XmlNode node = xml.SelectSingleNode(top);
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (XmlNode c in node.ChildNodes)
        {
            if (!(c is XmlElement)) continue;
            int r;
            seen.TryGetValue(c.Name, out r);
            seen[c.Name] = r + 1;
            uiTreeRow row = Instantiate(uiTreeRowPrefab, tree).GetComponent<uiTreeRow>();
            row.SetName(c.Name);
            row.SetRow(r);
            row.SetChildren(c.SelectNodes("*").Count);
            row.SetAttributes(c.Attributes.Count);
        }
        for (int i = 0; i < node.Attributes.Count; i++)
        {
            uiTreeAttribute attribute = Instantiate(uiTreeAttributePrefab, tree).GetComponent<uiTreeAttribute>();
            attribute.SetName(node.Attributes[i].Name);
            attribute.SetValue(node.Attributes[i].Value);
            attribute.SetRow(i);
            attribute.SetChildren(0);
            attribute.SetAttributes(0);
        }
    }
}
