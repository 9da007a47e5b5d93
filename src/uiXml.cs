using System.Xml;
using UnityEngine;

/// <summary>
/// The XML view of a window: xml is the file, top the XPath of the element shown. Its behaviour is
/// written by the views issue.
/// </summary>
public class uiXml : MonoBehaviour
{
    public XmlDocument xml;
    public string top;

    public void NavigateChildren(string xpath)
    {
    }

    public void SaveXml()
    {
    }
}
