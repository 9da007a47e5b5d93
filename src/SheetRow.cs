/*
 * Shows one row of a spreadsheet-style editor over an XML timeline of slides, with one input field
 * per column. A row is either the header (row stays -1), filled by CreateHeader with fixed labels
 * and locked fields, or a data row, filled by CreateRow from one slide node. Edits, deletes and
 * duplicates each reload the whole file named by sheet.path, change one slide addressed by its
 * 1-based XPath position, and write the whole document back. Column visibility follows the sheet's
 * hide_* flags on every fill. Typing a place name into a coordinate cell starts a geocoding
 * request whose callback fills the location cells and pushes each one back through its cell's
 * end-of-edit handler.
 */
using System;
using System.IO;
using System.Xml;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

public class SheetRow : MonoBehaviour
{
    /// <summary>
    /// A value of -1 marks the header row; data rows hold a 0-based index, so row 0 maps to
    /// timeline/slides/slide[1] in every XPath built below.
    /// </summary>
    public int row = -1;
    public Sheets sheet;
    /// <summary>
    /// The slide node last shown; EditCell copies its OuterXml as the starting point for an edit.
    /// </summary>
    public XmlNode xml;

    /// <summary>
    /// The header reuses these same fields for its column labels, and each field's parent object is
    /// treated as the whole column cell when shown or hidden.
    /// </summary>
    public TMP_InputField action, author, email, created, modified, title, body, ticks, bg, fg, fg2, where, latitude, longitude, zoom;

    /// <summary>
    /// Clears the selection on the header row so its labels cannot be focused; data rows keep
    /// normal selection.
    /// </summary>
    public void OnSelect()
    {
        if (row == -1)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
    /// <summary>
    /// Fills the header: sets labels, makes every field read-only, hides the first child of the
    /// action cell, and hides each column whose sheet flag is set.
    /// </summary>
    public void CreateHeader()
    {
        action.text = "Action";
        author.text = "Author";
        email.text = "Email";
        created.text = "Created";
        modified.text = "Modified";
        title.text = "Title";
        body.text = "Body";
        ticks.text = "Ticks";
        bg.text = "Bg";
        fg.text = "Fg";
        fg2.text = "Fg2";
        where.text = "Where";
        latitude.text = "Latitude";
        longitude.text = "Longitude";
        zoom.text = "Zoom";

        action.interactable = false;
        author.interactable = false;
        email.interactable = false;
        created.interactable = false;
        modified.interactable = false;
        title.interactable = false;
        body.interactable = false;
        ticks.interactable = false;
        bg.interactable = false;
        fg.interactable = false;
        fg2.interactable = false;
        where.interactable = false;
        latitude.interactable = false;
        longitude.interactable = false;
        zoom.interactable = false;

        // The header has no row number, so the first child of the action cell is switched off
        // here, while CreateRow writes the number into that same child.
        action.transform.parent.GetChild(0).gameObject.SetActive(false);
        if (sheet.hide_author)
        {
            author.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_email)
        {
            email.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_created)
        {
            created.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_modified)
        {
            modified.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_title)
        {
            title.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_body)
        {
            body.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_ticks)
        {
            ticks.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_bg)
        {
            bg.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_fg)
        {
            fg.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_fg2)
        {
            fg2.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_modified)
        {
            modified.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_where)
        {
            where.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_latitude)
        {
            latitude.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_longitude)
        {
            longitude.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_zoom)
        {
            zoom.transform.parent.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Copies each known child path of the slide into its field; a path that is absent leaves the
    /// field's current text untouched rather than clearing it.
    /// </summary>
    public void CreateRow(XmlNode slideXml)
    {
        xml = slideXml;
        // Paths are relative to the node passed in, for example who/title for a slide element
        // holding a who element with a title child.
        if(slideXml.SelectSingleNode("who/title") != null)
            author.text = slideXml.SelectSingleNode("who/title").InnerText;
        if(slideXml.SelectSingleNode("who/email") != null)
            email.text = slideXml.SelectSingleNode("who/email").InnerText;
        if(slideXml.SelectSingleNode("who/created") != null)
            created.text = slideXml.SelectSingleNode("who/created").InnerText;
        if(slideXml.SelectSingleNode("who/modified") != null)
            modified.text = slideXml.SelectSingleNode("who/modified").InnerText;
        if(slideXml.SelectSingleNode("what/title") != null)
            title.text = slideXml.SelectSingleNode("what/title").InnerText;
        if(slideXml.SelectSingleNode("what/body") != null)
            body.text = slideXml.SelectSingleNode("what/body").InnerText;
        if(slideXml.SelectSingleNode("what/bg") != null)
            bg.text = slideXml.SelectSingleNode("what/bg").InnerText;
        if(slideXml.SelectSingleNode("what/fg") != null)
            fg.text = slideXml.SelectSingleNode("what/fg").InnerText;
        if(slideXml.SelectSingleNode("what/fg2") != null)
            fg2.text = slideXml.SelectSingleNode("what/fg2").InnerText;
        if(slideXml.SelectSingleNode("when/ticks") != null)
            ticks.text = slideXml.SelectSingleNode("when/ticks").InnerText;
        if(slideXml.SelectSingleNode("where/title") != null)
        {
            where.text = slideXml.SelectSingleNode("where/title").InnerText;
        }
        if(slideXml.SelectSingleNode("where/latitude") != null)
            latitude.text = slideXml.SelectSingleNode("where/latitude").InnerText;
        if(slideXml.SelectSingleNode("where/longitude") != null)
            longitude.text = slideXml.SelectSingleNode("where/longitude").InnerText;
        if(slideXml.SelectSingleNode("where/zoom") != null)
            zoom.text = slideXml.SelectSingleNode("where/zoom").InnerText;

        // Visibility is applied on every fill, so a row created after a flag changes matches the
        // header.
        if (sheet.hide_author)
        {
            author.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_email)
        {
            email.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_created)
        {
            created.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_modified)
        {
            modified.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_title)
        {
            title.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_body)
        {
            body.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_ticks)
        {
            ticks.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_bg)
        {
            bg.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_fg)
        {
            fg.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_fg2)
        {
            fg2.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_where)
        {
            where.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_latitude)
        {
            latitude.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_longitude)
        {
            longitude.transform.parent.gameObject.SetActive(false);
        }
        if (sheet.hide_zoom)
        {
            zoom.transform.parent.gameObject.SetActive(false);
        }
        // Shows the 1-based row number, so row 4 displays 5, matching the slide position used in
        // the XPath.
        action.transform.parent.GetChild(0).GetChild(0).gameObject.GetComponent<TMP_Text>().text = (row + 1).ToString();
        // Switches off the second child of each column cell; body is the one column left out.
        author.transform.parent.GetChild(1).gameObject.SetActive(false);
        email.transform.parent.GetChild(1).gameObject.SetActive(false);
        created.transform.parent.GetChild(1).gameObject.SetActive(false);
        modified.transform.parent.GetChild(1).gameObject.SetActive(false);
        title.transform.parent.GetChild(1).gameObject.SetActive(false);
        ticks.transform.parent.GetChild(1).gameObject.SetActive(false);
        bg.transform.parent.GetChild(1).gameObject.SetActive(false);
        fg.transform.parent.GetChild(1).gameObject.SetActive(false);
        fg2.transform.parent.GetChild(1).gameObject.SetActive(false);
        where.transform.parent.GetChild(1).gameObject.SetActive(false);
        latitude.transform.parent.GetChild(1).gameObject.SetActive(false);
        longitude.transform.parent.GetChild(1).gameObject.SetActive(false);
        zoom.transform.parent.GetChild(1).gameObject.SetActive(false);
    }
    /// <summary>
    /// Removes the slide at position row+1 from timeline/slides and rewrites the file; the file
    /// stream is closed before the StreamWriter reopens the same path for overwrite.
    /// </summary>
    public void DeleteBtnClick()
    {
        Debug.Log("DeleteBtnClick ROW:" + row.ToString());
        string path = sheet.path.text;
        string node = "timeline/slides/slide[" + (row + 1).ToString() + "]";
        FileStream fs = new FileStream(path, FileMode.Open);
        XmlDocument xmlDoc = new XmlDocument();
        // With the resolver set to null, external DTDs and entities referenced by the file are not
        // fetched while loading.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(fs);
        fs.Close();
        xmlDoc.SelectSingleNode("timeline/slides").RemoveChild(xmlDoc.SelectSingleNode(node));
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(xmlDoc.OuterXml);
        writer.Close();
        // Runs only after the writer is closed, so whatever GoBtn reloads sees the updated file.
        sheet.nav.GoBtn();
    }
    /// <summary>
    /// Copies the slide's child content into a new slide element appended at the end of slides, so
    /// the copy always lands last whatever row was chosen.
    /// </summary>
    public void DuplicateBtnClick()
    {
        Debug.Log("DuplicateBtnClick ROW:" + row.ToString());
        string path = sheet.path.text;
        string node = "timeline/slides/slide[" + (row + 1).ToString() + "]";
        FileStream fs = new FileStream(path, FileMode.Open);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(fs);
        fs.Close();
        XmlNode slides = xmlDoc.SelectSingleNode("timeline/slides");
        XmlElement currentNode = xmlDoc.CreateElement("slide");
        // The copy gets only this attribute; InnerXml carries the children but none of the source
        // slide's own attributes.
        currentNode.SetAttribute("allow-delete", "true");

        currentNode.InnerXml = xmlDoc.SelectSingleNode(node).InnerXml;
        slides.AppendChild(currentNode);
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(xmlDoc.OuterXml);
        writer.Close();
    
        sheet.nav.GoBtn();
    }
    /// <summary>
    /// Applies one cell's new text to this row's slide and saves it, then refills the row from the
    /// edited copy.
    /// </summary>
    public void EditCell(SheetCell who)
    {
        if (row == -1) //allows for header
        {
             return;
        }
        XmlDocument xmlDoc = new XmlDocument(); 
        Debug.Log("EditCell..." + who.value.text + " is=" + Common.isLetters(who.value.text));
        // A ticks value typed as letters is turned into a tick count by Common.StringToTicks
        // before it is stored.
        if (who.gameObject.name == "TICKS" && Common.isLetters(who.value.text))
        {
            who.value.text = Common.StringToTicks(who.value.text).ToString();
        }
        // Text with letters or digits in a coordinate or zoom cell is taken as a place to look up;
        // without an API key the method returns before anything is saved.
        if (who.gameObject.name == "LATITUDE" || who.gameObject.name == "LONGITUDE" || who.gameObject.name == "ZOOM")
        {
            if (Common.isAlphaNumeric(who.value.text))
            {
                if(string.IsNullOrEmpty(sheet.googleAPIKey))
                {
                    UnityEngine.Debug.LogWarning("Please specify Google API Key");
                    return;
                }                
                if (sheet.map == null)
                    sheet.map = OnlineMaps.instance;
                OnlineMapsGoogleGeocoding geocoding = new OnlineMapsGoogleGeocoding(who.value.text, sheet.googleAPIKey);
                geocoding.Send();
                geocoding.OnComplete += whereLookupComplete;
            }
        }

        // Works on a private copy of the slide so the lookup and path creation do not touch the
        // node the row was filled from.
        xmlDoc.LoadXml(xml.OuterXml);
        // The cell name doubles as an XPath under slide; when the element is missing it is split
        // on "/" and the second part is appended under the first, so "who/email" with no email
        // adds <email> inside the existing who element.
        if (xmlDoc.SelectSingleNode("slide/" + who.name) == null)
        {
            xmlDoc.SelectSingleNode("slide/" + who.name.Split("/")[0]).AppendChild(xmlDoc.CreateElement(who.name.Split("/")[1]));
        }
        xmlDoc.SelectSingleNode("slide/" + who.name).InnerText = who.value.text;

        // The path goes through Common.UrlToUri here, while delete and duplicate pass
        // sheet.path.text straight to FileStream.
        string path = Common.UrlToUri(sheet.path.text);
        string slidePath = "timeline/slides/slide[" + (row+1).ToString()+"]";
        string XML = xmlDoc.SelectSingleNode("slide").InnerXml;
        FileStream fs = new FileStream(path, FileMode.Open);
        XmlDocument parentXmlDoc = new XmlDocument();
        parentXmlDoc.XmlResolver = null;
        parentXmlDoc.Load(fs);
        fs.Close();
        // Replaces only the children of slide[row+1], so the attributes on that slide element,
        // such as allow-delete, are kept.
        parentXmlDoc.SelectSingleNode(slidePath).InnerXml = XML;
        
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(parentXmlDoc.OuterXml);
        writer.Close();
        // Refills the fields from the edited copy, which also becomes the row's stored xml.
        CreateRow(xmlDoc);
    }
	/// <summary>
	/// Geocoding callback; a result that gives a zero coordinate is treated as nothing found and
	/// leaves every field unchanged.
	/// </summary>
	private void whereLookupComplete(string result)
	{
		Vector2 coord = OnlineMapsGoogleGeocoding.GetCoordinatesFromResult(result);
		if (coord != Vector2.zero)
		{
            Debug.Log("RESULT");
			OnlineMapsGoogleGeocodingResult[] results = OnlineMapsGoogleGeocoding.GetResults(result);

            if (results.Length != 0)
            {
                where.text = results[0].formatted_address;
                
                // The returned vector holds longitude in x and latitude in y.
                longitude.text = coord.x.ToString();
                latitude.text = coord.y.ToString();
                // When the response has a viewport, its southwest and northeast corners give a
                // zoom that frames that area, which is set on the map and shown in the zoom cell.
                OnlineMapsXML locationXML = OnlineMapsXML.Load(result).Find("//geometry/viewport");
                if (!locationXML.isNull)
                {
                    OnlineMapsXML sw = locationXML["southwest"],
                                    ne = locationXML["northeast"];
                    Vector2 point1 = OnlineMapsXML.GetVector2FromNode(sw),
                            point2 = OnlineMapsXML.GetVector2FromNode(ne);

                    int _zoom;
                    Vector2 center;
                    
                    OnlineMapsUtils.GetCenterPointAndZoom(new[] { point1, point2 }, out center, out _zoom, default(Vector2));
                    sheet.map.zoom = _zoom;
                    zoom.text = _zoom.ToString();
                }
            }
            else
            {
                // Coordinates were found but no result entries were parsed, so all three location
                // cells fall back to "0".
                longitude.text = "0";
                latitude.text = "0";
                zoom.text =  "0";
            }
            // Each updated cell is passed to its own SheetCell end-of-edit handler, which takes
            // the looked-up values onward from the cell.
            latitude.transform.parent.gameObject.GetComponent<SheetCell>().OnEndEdit();
            longitude.transform.parent.gameObject.GetComponent<SheetCell>().OnEndEdit();
            where.transform.parent.gameObject.GetComponent<SheetCell>().OnEndEdit();
            zoom.transform.parent.gameObject.GetComponent<SheetCell>().OnEndEdit();
		}                
	}
}
