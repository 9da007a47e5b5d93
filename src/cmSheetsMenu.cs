/*
 * Handles the sheets menu by the clicked item's name. It can create a fresh one-slide file, switch
 * scenes while passing the current path through the PlayerPrefs key path, order or clean slides,
 * append an empty row, quit or reload. Each action compares the part of the route after the colon
 * with a fixed label, so a name that matches no label does nothing. Order, Clean and New Row need
 * sheets.doc to be loaded and return early otherwise. Clean and New Row end with nav.GoBtn, the
 * same call New Sheet uses to open its file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml;

public class cmSheetsMenu : MonoBehaviour
{
    public Sheets sheets;
    public SheetsNavManager nav;

    public void CanvasMenuSelected (GameObject who) {
      string route = who.transform.parent.gameObject.name+":"+who.name;

      if (route.Split(":")[1] == "New Sheet") {

        // Overwrites this fixed file (its folder made if missing) with one skeleton slide, then
        // opens it through nav.
        string path = "/Users/sampleuser/Downloads/UNTITLED.xml";
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(@"<?xml version=""1.0"" standalone=""yes""?><timeline><prefs></prefs><slides>"+Common.SlideSkeleton(new XmlDocument()).OuterXml+"</slides></timeline>");
        writer.Close();

        nav.path.text = path;
        nav.GoBtn();

    }




      if (route.Split(":")[1] == "Desktop") {
        // The path is stored, after Common.UrlToUri, before the scene change, since PlayerPrefs
        // outlives the scene.
        PlayerPrefs.SetString("path",Common.UrlToUri(sheets.path.text));
        SceneManager.LoadScene("Desktop");    }

      if (route.Split(":")[1] == "Timeline") {
        PlayerPrefs.SetString("path",Common.UrlToUri(sheets.path.text));
        SceneManager.LoadScene("Timeline");
      }


      if (route.Split(":")[1] == "Sheets") {
        PlayerPrefs.SetString("path",Common.UrlToUri(sheets.path.text));
        SceneManager.LoadScene("Sheets");
      }

      if (route.Split(":")[1] == "Order") {
        if (sheets.doc == null) {return;}
        sheets.OrderUrl(nav.path.text);
      }

      if (route.Split(":")[1] == "Clean") {

        if (sheets.doc == null) {return;}
        Debug.Log("Clean");

        // slides becomes the live child list of the first slides element.
        sheets.slides = sheets.doc.GetElementsByTagName("slides").Item(0).ChildNodes;

        // Each old slide is rebuilt on a fresh skeleton that copies only the listed who, what,
        // when and where fields, so any other child of the old slide is not carried over.
        for (int i=0;i<sheets.slides.Count;i++) {

          XmlNode sNew = Common.SlideSkeleton(sheets.doc);
          // A listed path missing from the old slide keeps the skeleton's value.
          Debug.Log("Cleaing Slide:"+i.ToString() +":"+sheets.slides[i].SelectSingleNode("what/title")?.InnerText);

          // find where to replace
          sNew.SelectSingleNode("who/title").InnerText = sheets.slides[i].SelectSingleNode("who/title")?.InnerText ?? sNew.SelectSingleNode("who/title").InnerText;
          sNew.SelectSingleNode("who/email").InnerText = sheets.slides[i].SelectSingleNode("who/email")?.InnerText ?? sNew.SelectSingleNode("who/email").InnerText;
          sNew.SelectSingleNode("who/created").InnerText = sheets.slides[i].SelectSingleNode("who/created")?.InnerText ?? sNew.SelectSingleNode("who/created").InnerText;
          sNew.SelectSingleNode("who/modified").InnerText = sheets.slides[i].SelectSingleNode("who/modified")?.InnerText ?? sNew.SelectSingleNode("who/modified").InnerText;

          sNew.SelectSingleNode("what/title").InnerText = sheets.slides[i].SelectSingleNode("what/title")?.InnerText ?? sNew.SelectSingleNode("what/title").InnerText;
          sNew.SelectSingleNode("what/body").InnerText = sheets.slides[i].SelectSingleNode("what/body")?.InnerText ?? sNew.SelectSingleNode("what/body").InnerText;
          sNew.SelectSingleNode("what/bg").InnerText = sheets.slides[i].SelectSingleNode("what/bg")?.InnerText ?? sNew.SelectSingleNode("what/bg").InnerText;
          sNew.SelectSingleNode("what/fg").InnerText = sheets.slides[i].SelectSingleNode("what/fg")?.InnerText ?? sNew.SelectSingleNode("what/fg").InnerText;
          sNew.SelectSingleNode("what/fg2").InnerText = sheets.slides[i].SelectSingleNode("what/fg2")?.InnerText ?? sNew.SelectSingleNode("what/fg2").InnerText;

          sNew.SelectSingleNode("when/ticks").InnerText = sheets.slides[i].SelectSingleNode("when/ticks")?.InnerText ?? sNew.SelectSingleNode("when/ticks").InnerText;

          sNew.SelectSingleNode("where/title").InnerText = sheets.slides[i].SelectSingleNode("where/title")?.InnerText ?? sNew.SelectSingleNode("where/title").InnerText;
          sNew.SelectSingleNode("where/latitude").InnerText = sheets.slides[i].SelectSingleNode("where/latitude")?.InnerText ?? sNew.SelectSingleNode("where/latitude").InnerText;
          sNew.SelectSingleNode("where/longitude").InnerText = sheets.slides[i].SelectSingleNode("where/longitude")?.InnerText ?? sNew.SelectSingleNode("where/longitude").InnerText;
          sNew.SelectSingleNode("where/zoom").InnerText = sheets.slides[i].SelectSingleNode("where/zoom")?.InnerText ?? sNew.SelectSingleNode("where/zoom").InnerText;



          Debug.Log("Cleaing Slide:"+i.ToString() +":"+sNew.OuterXml);

          // XPath positions start at 1, so slide i in the list is written to slide[i+1]. The file
          // on disk is updated slide by slide while the loop keeps reading the loaded doc.
          Common.SaveXML(Common.UrlToUri(nav.path.text), "timeline/slides/slide["+(i+1).ToString()+"]", sNew.InnerXml);

        }
        nav.GoBtn();


      }


      if (route.Split(":")[1] == "New Row") {

        if (sheets.doc == null) {return;}

        // The skeleton is created by sheets.doc, and Load refills that same XmlDocument, so the
        // node still belongs to it when it is appended after the reload.
        XmlNode newSlide = Common.SlideSkeleton(sheets.doc);
        using FileStream fileStream = new FileStream(sheets.path.text, FileMode.Open);
        // A null XmlResolver keeps Load from fetching external resources such as DTDs.
        sheets.doc.XmlResolver = null;
        sheets.doc.Load(fileStream);
        fileStream.Close();

        sheets.doc.SelectSingleNode("timeline/slides").AppendChild(newSlide);



        // The whole document is written back, replacing the file with one that has the added slide
        // at the end of timeline/slides.
        StreamWriter s_writer = new StreamWriter(sheets.path.text, false);
        s_writer.WriteLine(sheets.doc.OuterXml);
        Debug.Log(sheets.doc.OuterXml);
        s_writer.Close();

        nav.GoBtn();


      }


      if (route.Split(":")[1] == "Exit") { Application.Quit();}
      if (route.Split(":")[1] == "Reload") {
        // Reloading by the active scene's name restarts that scene from its initial state.
        UnityEngine.SceneManagement.SceneManager.LoadScene(SceneManager.GetActiveScene().name);
      }
    }
}
