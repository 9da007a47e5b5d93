/*
 * Runs a slide editor form for one slide of a timeline XML file. LoadSlide copies the slide into
 * the who, what, when, where and how input fields and into an XML text pane, XmlSlideInput, which
 * serves as the working copy. Each field or attribute edit reparses that pane, rewrites the
 * addressed element and pushes the value to the slide or sky in the scene. Calendar controls go
 * through BuildDate and StockForm, place fields through OnlineMaps and Google geocoding. Save,
 * delete, duplicate and new write the timeline file named by the path field, then call nav.GoBtn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Unity.Services.Samples.ChatChannel;

public class CanvasEditorManager : MonoBehaviour
{

    /// <summary>
    /// Resize subtracts this height and navRectTransform's height from the top of this panel.
    /// </summary>
    public RectTransform menuRectTransform;
    public RectTransform navRectTransform;
    /// <summary>
    /// Its height becomes the panel's bottom inset, so the form sits between the top bars and this
    /// bar.
    /// </summary>
    public RectTransform hud;
    public cmResizeEditor editorResizer;

    public TMP_InputField path;
    public CanvasNavManager nav;
    public CanvasMenuManager manager;
    public Transform btns;
    /// <summary>
    /// The node last passed to LoadSlide, kept as given. XMLFormatSubmit and the slide file methods
    /// test it for null to tell whether a slide is loaded. EditAttribute hands it to the style
    /// editors as loaded, because form edits change only the pane text and never this node.
    /// </summary>
    public XmlNode slideXml;

    /// <summary>
    /// Holds the working XML of the slide as text, with root element "slide". Every edit reloads it
    /// into a fresh XmlDocument, changes one element and writes OuterXml back. While it is empty,
    /// FormInputFieldEndEdit and the XML half of FormInputAttributeEndEdit do nothing.
    /// </summary>
    public TMP_InputField XmlSlideInput;

    /* who slide data */
    public TMP_InputField WhoTitleInput;
    public TMP_InputField WhoEmailInput;
    public TMP_InputField WhoCreatedInput;
    public TMP_InputField WhoModifiedInput;

    /* what slide data */
    public TMP_InputField WhatTitleInput;
    public TMP_InputField WhatBodyInput;
    public TMP_InputField WhatBgInput;
    public TMP_InputField WhatFgInput;
    public TMP_InputField WhatFg2Input;

    /* when slide data */
    public TMP_InputField WhenTitleInput;
    /// <summary>
    /// Signed tick text: StockForm writes a leading "-" for BC dates, and WhenUseTicks reads it
    /// back the same way.
    /// </summary>
    public TMP_InputField WhenTicksInput;
    public TMP_InputField WhenLocalInput;

    /* calendar parts */
    public GameObject CalBCInput;
    public GameObject CalYYYYInput;
    public GameObject CalBCButtonOn;
    public GameObject CalBCButtonOff;
    public GameObject CalMMInput;
    public GameObject CalDDInput;
    /// <summary>
    /// Dropdown indexes are used directly as hour, minute and second. The options must therefore
    /// start at 0 and run in order, e.g. index 14 means 14 o'clock.
    /// </summary>
    public GameObject CalHourSelect;
    public GameObject CalMinuteSelect;
    public GameObject CalSecondSelect;
    /// <summary>
    /// Must hold the twelve month buttons in order, January first. StockForm indexes it by
    /// date.Month - 1.
    /// </summary>
    public List<GameObject> CalMMButtons;
    /// <summary>
    /// Must hold the 31 day buttons in order. StockForm and UpdateCalGrid index it by day - 1, and
    /// WhenCalDaySubmit reads a button's name as its day number.
    /// </summary>
    public List<GameObject> CalDDButtons;
    /// <summary>
    /// Parking parent for day buttons while UpdateCalGrid rebuilds the grid. Buttons past the
    /// month's length stay here, hidden.
    /// </summary>
    public GameObject CalGridHolder;
    public GameObject CalGridNumber;
    /// <summary>
    /// Prefab instantiated for blank cells before the 1st and after the last day. Each copy is
    /// named "s" so the next rebuild can find and remove it.
    /// </summary>
    public GameObject CalGridSpace;
    public GameObject CalGridWeek;
    /// <summary>
    /// Its children are week rows. UpdateCalGrid fills 42 cells seven to a row, so it needs at
    /// least six rows.
    /// </summary>
    public GameObject CalGrid;

    /* where slide data */
    public TMP_InputField WhereTitleInput;
    public TMP_InputField WhereLookupInput;
    public TMP_InputField WhereLatitudeInput;
    public TMP_InputField WhereLongitudeInput;
    public TMP_InputField WhereZoomInput;
    public bool WhereLiveMapMode;
    public Slider WhereZoomSlider;

    /* how slide data */
    public TMP_InputField HowSkyInput;
    public TMP_InputField HowCustomInput;
    public TMP_InputField HowDefaultInput;

    /* operational */
    public int uid;
    /// <summary>
    /// One-based index into nav.waypoints, used by the previews, FormInputAttributeEndEdit and
    /// EditAttribute. FormInputFieldEndEdit's scene pushes index by nav.PAGE instead.
    /// </summary>
    public int page;

    /// <summary>
    /// Where methods other than WhereFindNameSubmit fill this from OnlineMaps.instance when it is
    /// unset.
    /// </summary>
    public OnlineMaps map;

    public GameObject formsMenu;
    public FollowTerrain followTer;
    public GameObject SaveButton;

    public GameObject titleColorBtn;

    public FgStylePicked fgStyle;
    public FgStylePicked fg2Style;
    /// <summary>
    /// WhereLookupSubmit logs a warning and sends nothing while this is null or empty.
    /// </summary>
    public string googleAPIKey = "YOUR_GOOGLE_API_KEY";

    /* Style editors */
    public CanvasCaptionStyle captionAttributeEditor;
    public CanvasFgStyle fgAttributeEditor;
    public CanvasTitleStyle titleAttributeEditor;
    public CanvasBgStyle bgAttributeEditor;
    public CanvasSkyStyle skyAttributeEditor;


    /// <summary>
    /// Stretches this panel between the top bars and the hud. With a nav bar 60 high and a menu 40
    /// high, offsetMax.y becomes -100. With a hud 50 high, offsetMin.y becomes 50. editorResizer
    /// runs last, so it sees the new size.
    /// </summary>
    public void Resize() 
    {
		GetComponent<RectTransform>().offsetMax = new Vector2(GetComponent<RectTransform>().offsetMax.x, (-(navRectTransform.sizeDelta.y + menuRectTransform.sizeDelta.y)));
        GetComponent<RectTransform>().offsetMin = new Vector2(GetComponent<RectTransform>().offsetMin.x, hud.sizeDelta.y);
        // Moves the forms menu's bottom edge down by the menu manager's height.
        formsMenu.GetComponent<RectTransform>().offsetMin = new Vector2(formsMenu.GetComponent<RectTransform>().offsetMin.x, -manager.height);

        editorResizer.Resize();
    }

    /// <summary>
    /// Reindents the pane text by parsing it with XElement and printing it back. Malformed text
    /// raises an XmlException, which is only logged, and the pane is left as typed.
    /// </summary>
    public void XMLFormatSubmit()
    {
        if (slideXml == null)
        {
            Error("No Xml File");
            return;
        }

        try
        {
            XmlSlideInput.text = XElement.Parse(XmlSlideInput.text).ToString();
        }
        catch (XmlException xex)
        {
            displayException("Problem with formating text in Request Pane: ", xex);
        }
    }

    /// <summary>
    /// Logs only the message; the exception passed in is not written out.
    /// </summary>
    private void displayException(string message, XmlException xex)
    {
        Debug.Log("displayException!" + message);
    }

    /* WHEN UTILITIES */
    public void WhenUseNowSubmit() {
       StockForm(new DateTime(DateTime.Now.Ticks), false);
    }

    /// <summary>
    /// A negative result from Common.StringToTicks is taken as BC and its magnitude as the date,
    /// the same sign rule used for stored ticks. Like WhenUseNowSubmit, it fills the form only.
    /// </summary>
    public void WhenUseLocalSubmit()
    {
        long clockTime = Common.StringToTicks(WhenLocalInput.text);
       
        if (clockTime < 0) StockForm(new DateTime(-clockTime), true);
        else StockForm(new DateTime(clockTime), false);
    }

    /// <summary>
    /// Ticks are stored signed: a negative value means BC, and its absolute value is the DateTime
    /// ticks. For example, "-630822816000000000" is shown as year 2000 with BC set. An empty or
    /// unreadable ticks field (a slide with no date) leaves the calendar as it is.
    /// </summary>
    public void WhenUseTicks()
    {
        if (!Int64.TryParse(WhenTicksInput.text, out long clockTime)) return;
        bool bc = false;
        if (clockTime < 0) {
            bc = true;
            clockTime = clockTime*(-1);
        }
       
       StockForm(new DateTime(clockTime), bc);
    }

    /// <summary>
    /// The calendar handlers share one pattern. Each rebuilds the date from the calendar with
    /// BuildDate and restocks the form, which rewrites WhenTicksInput. Each then writes that ticks
    /// text into when/ticks. The restock must come first, or the old ticks would be saved.
    /// </summary>
    public void WhenCalBCSubmit( bool bc )
    {
         if (!bc)
        {
            CalBCInput.GetComponent<TMP_InputField>().text = "";
        }
        else
        {
            CalBCInput.GetComponent<TMP_InputField>().text = "true";
        }
        
        StockForm(BuildDate(),bc);
        FormInputFieldEndEdit("when/ticks", WhenTicksInput.text , false);
    }

    /// <summary>
    /// The year comes from CalYYYYInput through BuildDate; the who argument is not read.
    /// </summary>
    public void WhenCalYYYY(GameObject who)
    {
            bool bc = false;

            if (CalBCInput.GetComponent<TMP_InputField>().text == "true")
            {
                bc = true;
            }

            StockForm(BuildDate(), bc);
            FormInputFieldEndEdit("when/ticks", WhenTicksInput.text , false);
    }

    /// <summary>
    /// Maps the button's name to a month number; any other name leaves the month as it was but
    /// still rebuilds. BuildDate then clamps the day. For example, day 31 with "Feb" in 2023
    /// becomes February 28.
    /// </summary>
    public void WhenCalMonthSubmit(GameObject who )
    {

        if (who.name == "Jan")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "1";
        }
        if (who.name == "Feb")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "2";
        }
        if (who.name == "Mar")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "3";
        }
        if (who.name == "Apr")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "4";
        }
        if (who.name == "May")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "5";
        }
        if (who.name == "Jun")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "6";
        }
        if (who.name == "Jul")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "7";
        }
        if (who.name == "Aug")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "8";
        }
        if (who.name == "Sep")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "9";
        }
        if (who.name == "Oct")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "10";
        }
        if (who.name == "Nov")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "11";
        }
        if (who.name == "Dec")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "12";
        }


         bool bc = false;

            if (CalBCInput.GetComponent<TMP_InputField>().text == "true")
            {
                bc = true;
            }

            StockForm(BuildDate(), bc);
            FormInputFieldEndEdit("when/ticks", WhenTicksInput.text , false);
    }



    /// <summary>
    /// Lays the 31 day buttons out as a month page of 42 cells. OFFSET is the weekday of the 1st,
    /// with Sunday as 0. For March 2024, the 1st is a Friday, so OFFSET is 5. Cells 1 to 5 are
    /// blanks, cells 6 to 36 hold days 1 to 31, and cells 37 to 42 are blanks again.
    /// </summary>
    public void UpdateCalGrid(int year, int month )
    {
        int DAYSINMONTH = DateTime.DaysInMonth(year, month);
        DateTime firstDayOfMonth = new DateTime(year, month, 1);

        int OFFSET = (int)firstDayOfMonth.DayOfWeek;

        /* reset buttons */
        for (int i = 1; i <= 31; i++)
        {
            // Parks every button first, so the SetParent calls below append them to the rows in
            // day order.
            CalDDButtons[i-1].transform.SetParent(CalGridHolder.transform );
        }

        int c = 0;
        int d = 0;
        int e = 0;

        // Removes the blanks from the previous layout, found by the name "s". Destroy takes effect
        // only at the end of the frame, so childCount and the child indexes stay valid during this
        // loop.
        for (int n = 0; n < CalGrid.transform.childCount; n++)
        {
            for (int n2 = 0; n2 < CalGrid.transform.GetChild(n).childCount; n2++)
            {
                if (CalGrid.transform.GetChild(n).GetChild(n2).name == "s")
                {
                    Destroy(CalGrid.transform.GetChild(n).GetChild(n2).gameObject);
                }
            }
        }

        for (int i = 1; i <= 42; i++)
        {

            // d counts the column from 1 to 7. After the seventh cell it resets and e moves to the
            // next row, so e runs from 0 to 5.
            if (d > 6)
            {
                d = 0;
                e++;
            }
            d++;

            // c counts the days already placed, so c >= DAYSINMONTH means the month is full and
            // the rest are trailing blanks.
            if (i <= OFFSET || c >= DAYSINMONTH)
            {
                GameObject s = Instantiate(CalGridSpace, CalGrid.transform.GetChild(e));
                s.name = "s";
                continue;
            }
            else
            {
                CalDDButtons[c].transform.SetParent(CalGrid.transform.GetChild(e));
                c++;
            }
        }

        // Hides the buttons past the month's length, which stay parked in CalGridHolder. February
        // 2023 hides 29, 30 and 31.
        for (int i = 1; i <= 31; i++)
        {
            if (i > DAYSINMONTH)
            {
                CalDDButtons[i - 1].SetActive(false);
            }
            else
            {
                CalDDButtons[i - 1].SetActive(true);
            }
        }
    }

    /// <summary>
    /// The button's name becomes the day text, so buttons must be named "1" to "31" for BuildDate's
    /// int.Parse.
    /// </summary>
    public void WhenCalDaySubmit(GameObject who)
    {
        CalDDInput.GetComponent<TMP_InputField>().text = who.name;
        bool bc = false;

        if (CalBCInput.GetComponent<TMP_InputField>().text == "true")
        {
            bc = true;
        }

        StockForm(BuildDate(), bc);
        FormInputFieldEndEdit("when/ticks", WhenTicksInput.text , false);
    }

    /// <summary>
    /// BuildDate reads the new hour straight from the dropdown value; who is not read. The minute
    /// and second handlers below work the same way.
    /// </summary>
    public void WhenCalHour(GameObject who )
    {
            StockForm(BuildDate(), CalBCInput.GetComponent<TMP_InputField>().text == "true");
            FormInputFieldEndEdit("when/ticks", WhenTicksInput.text , false);
    }

    public void WhenCalMinute(GameObject who)
    {
            StockForm(BuildDate(), CalBCInput.GetComponent<TMP_InputField>().text == "true");
            FormInputFieldEndEdit("when/ticks", WhenTicksInput.text , false);
    }

    public void WhenCalSecond(GameObject who)
    {
            StockForm(BuildDate(), CalBCInput.GetComponent<TMP_InputField>().text == "true");
            FormInputFieldEndEdit("when/ticks", WhenTicksInput.text, false);
    }




    /* HOW UTILITIES */
    public void HowSky(GameObject who)
    {
        // The selected option's text, not its index, becomes the how/sky value.
        // FormInputFieldEndEdit also passes it to nav.sky.SetUrl.
        Debug.Log("How Sky Run: value=" + who.GetComponent<TMP_Dropdown>().value.ToString() + " or " + who.GetComponent<TMP_Dropdown>().options[who.GetComponent<TMP_Dropdown>().value].text);

        HowSkyInput.text = who.GetComponent<TMP_Dropdown>().options[who.GetComponent<TMP_Dropdown>().value].text;
        FormInputFieldEndEdit("how/sky", HowSkyInput.text, false);

    }

    /* ASSORTED */
    public DateTime BuildDate() {

        if (CalYYYYInput.GetComponent<TMP_InputField>().text == "")
        {
            CalYYYYInput.GetComponent<TMP_InputField>().text = "1";
        }
        if (CalMMInput.GetComponent<TMP_InputField>().text == "")
        {
            CalMMInput.GetComponent<TMP_InputField>().text = "1";
        }
        if (CalDDInput.GetComponent<TMP_InputField>().text == "")
        {
            CalDDInput.GetComponent<TMP_InputField>().text = "1";
        }

        int numDays = DateTime.DaysInMonth(int.Parse(CalYYYYInput.GetComponent<TMP_InputField>().text), int.Parse(CalMMInput.GetComponent<TMP_InputField>().text));
        int useDay = Mathf.Min(int.Parse(CalDDInput.GetComponent<TMP_InputField>().text), numDays);

        return new DateTime(int.Parse(CalYYYYInput.GetComponent<TMP_InputField>().text), int.Parse(CalMMInput.GetComponent<TMP_InputField>().text), useDay, CalHourSelect.GetComponent<TMP_Dropdown>().value, CalMinuteSelect.GetComponent<TMP_Dropdown>().value, CalSecondSelect.GetComponent<TMP_Dropdown>().value);
    }

    /// <summary>
    /// Writes a date and BC flag into every calendar control and into the ticks and local fields.
    /// It then highlights the chosen month and day and rebuilds the grid.
    /// </summary>
    public void StockForm(DateTime date, bool bc  )
    {
        string atTail = "";
        
        CalBCInput.GetComponent<TMP_InputField>().text = "";
        if (bc) {
            CalBCInput.GetComponent<TMP_InputField>().text = "true";
        }
        WhenLocalInput.text = date.ToShortDateString() + " " + date.ToShortTimeString();
        CalYYYYInput.GetComponent<TMP_InputField>().text = date.Year.ToString();
        CalMMInput.GetComponent<TMP_InputField>().text = date.Month.ToString();
        CalDDInput.GetComponent<TMP_InputField>().text = date.Day.ToString();
        // SetValueWithoutNotify does not raise onValueChanged, so handlers bound there do not fire
        // again while the form is being filled.
        CalHourSelect.GetComponent<TMP_Dropdown>().SetValueWithoutNotify(date.Hour);
        CalMinuteSelect.GetComponent<TMP_Dropdown>().SetValueWithoutNotify(date.Minute);
        CalSecondSelect.GetComponent<TMP_Dropdown>().SetValueWithoutNotify(date.Second);

        // An AD date stores its ticks as they are. A BC date stores them with a "-" in front; e.g.
        // year 44, March 15, midnight BC is saved as "-" plus that DateTime's Ticks.
        if (bc == false)
        {
            WhenTicksInput.text = date.Ticks.ToString();

            CalBCButtonOn.GetComponent<Image>().color = Color.gray;
            CalBCButtonOff.GetComponent<Image>().color = Color.white;



        }
        else
        {
            atTail = " BC";
            WhenTicksInput.text = "-" + date.Ticks.ToString();

            CalBCButtonOn.GetComponent<Image>().color = Color.white;
            CalBCButtonOff.GetComponent<Image>().color = Color.gray;

        }

        // Resets all twelve to gray before whitening the chosen month, so only one stays
        // highlighted.
        for (int i = 1; i <= 12; i++)
        {
            CalMMButtons[i - 1].GetComponent<Image>().color = Color.gray;
        }

        CalMMButtons[date.Month - 1].GetComponent<Image>().color = Color.white;



        // Same reset for all 31 days. date.Day - 1 is always within range because DateTime days
        // run from 1 to 31.
        for (int i = 1; i <= 31; i++)
        {
            CalDDButtons[i - 1].GetComponent<Image>().color = Color.gray;
        }

        CalDDButtons[date.Day - 1].GetComponent<Image>().color = Color.white;

  
        /* extra stuff after */
        WhenLocalInput.text = date.ToShortDateString() + atTail + " " + date.ToShortTimeString();

        // Runs last so the grid shows the month just stocked.
        UpdateCalGrid(date.Year, date.Month);
    }

    public void BrowseFile(string who)
    {
        string filename = "";

        /* SUBMIT TO FORM */
        if (who == "what/bg")
        {
            if (filename != "")
            {
                WhatBgInput.text = filename;
                nav.waypoints[nav.PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetBgUrl(filename);
                FormInputFieldEndEdit("what/bg", filename, false);
            }
        }
        if (who == "what/fg")
        {
            if (filename != "")
            {
                WhatFgInput.text = filename;
                nav.waypoints[nav.PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgUrl(filename);
                FormInputFieldEndEdit("what/fg", filename, false);
            }
        }
        if (who == "what/fg2")
        {
            if (filename != "")
            {
                WhatFg2Input.text = filename;
                nav.waypoints[nav.PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Url(filename);
                FormInputFieldEndEdit("what/fg2", filename, false);
            }
        }
        if (who == "how/sky")
        {
            if (filename != "")
            {
                HowSkyInput.text = filename;
                nav.sky.SetUrl(filename);
                FormInputFieldEndEdit("how/sky", filename, false);
            }
        }


        Debug.Log("who=" + who + " file=" + filename);
    }


    /* WHAT UTILITIES */
    /* Form CONTROLS */
    public void PreviewBody()
    {
        Debug.Log("PreviewBody!!!!!!!!!!!!!!");
        if(nav.waypoints[page - 1] == null)
        {
            return;
        }

        nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().textObject2.GetComponent<TMP_Text>().text = WhatBodyInput.text;
    }

    /// <summary>
    /// Same as PreviewBody for the title text object.
    /// </summary>
    public void PreviewTitle()
    {
        if (nav.waypoints[page - 1] == null)
        {
            return;
        }

        nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().textObject.GetComponent<TMP_Text>().text = WhatTitleInput.text;
    }

   
    /* WHERE UTILITIES */
    private void whereLookupComplete(string result)
    {
        Debug.Log("whereLookupComplete:" + result);
        OnlineMapsGoogleGeocoding.MovePositionToResult(result);
        Vector2 point = OnlineMapsGoogleGeocoding.GetCoordinatesFromResult(result);

        //create XML
        if (point != Vector2.zero)
        {
            var xmlDoc = new XmlDocument();
            XmlElement topNode;
            XmlElement nameNode;
            XmlElement latNode;
            XmlElement lngNode;
            XmlElement zoomNode;

            topNode = xmlDoc.CreateElement("geo");
            nameNode = xmlDoc.CreateElement("name");
            latNode = xmlDoc.CreateElement("latitude");
            lngNode = xmlDoc.CreateElement("longitude");
            zoomNode = xmlDoc.CreateElement("zoom");
            topNode.AppendChild(nameNode);
            topNode.AppendChild(latNode);
            topNode.AppendChild(lngNode);
            topNode.AppendChild(zoomNode);
            
            latNode.InnerText = point.y.ToString();
            lngNode.InnerText = point.x.ToString();
            OnlineMapsGoogleGeocodingResult[] results = OnlineMapsGoogleGeocoding.GetResults(result);


            if (results.Length > 0) nameNode.InnerText = results[0].formatted_address;
            WhereTitleInput.text = results[0].formatted_address;

            //optional zoom parameter
            OnlineMapsXML root = OnlineMapsXML.Load(result).Find("//geometry/viewport");
            if (!root.isNull)
            {
                OnlineMapsXML node = root["southwest"];
                OnlineMapsXML node1 = root["northeast"];

                Vector2 c1 = OnlineMapsXML.GetVector2FromNode(node);
                Vector2 c2 = OnlineMapsXML.GetVector2FromNode(node1);
                Vector2 point1;
                int zoom;
                OnlineMapsUtils.GetCenterPointAndZoom(new Vector2[] { c1, c2 }, out point1, out zoom);

                map.zoom = zoom;
                WhereZoomInput.text = zoom.ToString();
                FormInputFieldEndEdit("where/zoom", WhereZoomInput.text , false);
            }

            /* Update Lat Long in Input fields */
            WhereLatitudeInput.text = point.y.ToString();
            WhereLongitudeInput.text = point.x.ToString();

            FormInputFieldEndEdit("where/latitude", WhereLatitudeInput.text , false);
            FormInputFieldEndEdit("where/longitude", WhereLongitudeInput.text , false);
        }
    }

    //search input field
    public void WhereLookupSubmit()
    {
        if (string.IsNullOrEmpty(googleAPIKey))
        {
            Debug.LogWarning("Please specify Google API Key");
            return;
        }

        if (map == null) map = OnlineMaps.instance;
        OnlineMapsGoogleGeocoding g = new OnlineMapsGoogleGeocoding(WhereLookupInput.text, googleAPIKey);
        
        g.Send();
        g.OnComplete += whereLookupComplete;
    }

    /// <summary>
    /// Copies the map's center and zoom into the fields and slider, then writes all three into the
    /// pane. A zoom of 12 sets the slider to 12 and where/zoom to "12".
    /// </summary>
    public void WhereUseMapSubmit() {
        if (map == null) map = OnlineMaps.instance;

        WhereLatitudeInput.text = map.GetComponent<OnlineMaps>().position.y.ToString();
        WhereLongitudeInput.text = map.GetComponent<OnlineMaps>().position.x.ToString();
        WhereZoomInput.text = map.GetComponent<OnlineMaps>().zoom.ToString();
        WhereZoomSlider.value = Int32.Parse(WhereZoomInput.text);

        FormInputFieldEndEdit("where/latitude", WhereLatitudeInput.text, false);
        FormInputFieldEndEdit("where/longitude", WhereLongitudeInput.text, false);
        FormInputFieldEndEdit("where/zoom", WhereZoomInput.text, false);
      }

    /// <summary>
    /// Moves the map to the typed coordinates and zoom without writing the pane. The fields are
    /// parsed in order, so a bad zoom throws only after the position has already moved. Empty
    /// fields make float.Parse throw.
    /// </summary>
    public void WhereUseCoordinatesSubmit() {
        if (map == null) map = OnlineMaps.instance;
        map.GetComponent<OnlineMaps>().position = new Vector2(float.Parse(WhereLongitudeInput.text), float.Parse(WhereLatitudeInput.text));
        map.GetComponent<OnlineMaps>().zoom = Int32.Parse(WhereZoomInput.text);
    }

    /// <summary>
    /// Reverse-geocodes the map's current center; whereFindNameComplete fills the title.
    /// </summary>
    public void WhereFindNameSubmit() {
        OnlineMapsGoogleGeocoding g = new OnlineMapsGoogleGeocoding(new Vector2(map.GetComponent<OnlineMaps>().position.x, map.GetComponent<OnlineMaps>().position.y), googleAPIKey);

        g.Send();
        g.OnComplete += whereFindNameComplete;
    }

    /// <summary>
    /// The first result's formatted address becomes the title. When there are no results, the title
    /// stays as it was.
    /// </summary>
    private void whereFindNameComplete(string s) {
        OnlineMapsGoogleGeocodingResult[] results = OnlineMapsGoogleGeocoding.GetResults(s);
        if (results.Length > 0) WhereTitleInput.text = results[0].formatted_address;
    }


    /* edit callback when need to form submit everything!!! */
    public void WhereTitleEdited() {
       
    }
    /// <summary>
    /// Each edit of the lookup text sends a new geocoding request.
    /// </summary>
    public void WhereLookupEdited() {
        WhereLookupSubmit();
    }
    public void WhereLatitudeEdited() {
        WhereUseCoordinatesSubmit();
    }
    public void WhereLongitudeEdited() {
        WhereUseCoordinatesSubmit();
    }
    /// <summary>
    /// Copies only the slider value into the zoom text; the map and pane are not changed.
    /// </summary>
    public void WhereZoomEdited() {
        WhereZoomInput.text = WhereZoomSlider.value.ToString();
    }

    /* Xml UTILITY */
    public void EditAttribute( string xmlAddress )
    {
        Debug.Log("Edit Attribute: " + uid.ToString() + "=" + uid.ToString() + " xmlAddress=" + xmlAddress + " xmlraw=" + slideXml.OuterXml);
        if (xmlAddress == "how/sky")
        {

            // page is the 1-based position among the shown waypoints, which the style editors index.
            skyAttributeEditor.OnOpenClick(page, xmlAddress, slideXml);

        }

        if (xmlAddress == "what/body")
        {
            
            captionAttributeEditor.OnOpenClick(page, xmlAddress, slideXml);
        }

        if (xmlAddress == "what/fg" || xmlAddress == "what/fg2")
        {
            
            
            fgAttributeEditor.OnOpenClick(page, xmlAddress, slideXml);

            
            
        }
       
        if (xmlAddress == "what/bg")
        {

            bgAttributeEditor.OnOpenClick(page, xmlAddress, slideXml);

        }


        if (xmlAddress == "what/title")
        {

            titleAttributeEditor.OnOpenClick(page, xmlAddress, slideXml);
  
        }


    }

    /// <summary>
    /// Loads one slide into the form. uid and page are set first. The XML is copied into a new
    /// document, so the fill-ins never touch the caller's node. The root must be a "slide" element,
    /// or the SelectSingleNode("slide") calls return null.
    /// </summary>
    public void LoadSlide( int uid_new, XmlNode xml, int page_new ) 
    {
        uid = uid_new;
		page = page_new;
        XmlSlideInput.text = xml.InnerXml;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xml.OuterXml);

        // Adds the five sections first and their children after, so every field read below finds a
        // node. how/sky is not added, which is why it is read only when present.
        if (xmlDoc.SelectSingleNode("slide/who") == null) xmlDoc.SelectSingleNode("slide").AppendChild(xmlDoc.CreateElement("who"));
        if (xmlDoc.SelectSingleNode("slide/what") == null) xmlDoc.SelectSingleNode("slide").AppendChild(xmlDoc.CreateElement("what"));
        if (xmlDoc.SelectSingleNode("slide/when") == null) xmlDoc.SelectSingleNode("slide").AppendChild(xmlDoc.CreateElement("when"));
        if (xmlDoc.SelectSingleNode("slide/where") == null) xmlDoc.SelectSingleNode("slide").AppendChild(xmlDoc.CreateElement("where"));
        if (xmlDoc.SelectSingleNode("slide/how") == null) xmlDoc.SelectSingleNode("slide").AppendChild(xmlDoc.CreateElement("how"));

        if (xmlDoc.SelectSingleNode("slide/who/title") == null) xmlDoc.SelectSingleNode("slide/who").AppendChild(xmlDoc.CreateElement("title"));
        if (xmlDoc.SelectSingleNode("slide/who/email") == null) xmlDoc.SelectSingleNode("slide/who").AppendChild(xmlDoc.CreateElement("email"));
        if (xmlDoc.SelectSingleNode("slide/who/created") == null) xmlDoc.SelectSingleNode("slide/who").AppendChild(xmlDoc.CreateElement("created"));
        if (xmlDoc.SelectSingleNode("slide/who/modified") == null) xmlDoc.SelectSingleNode("slide/who").AppendChild(xmlDoc.CreateElement("modified"));

        if (xmlDoc.SelectSingleNode("slide/what/title") == null) xmlDoc.SelectSingleNode("slide/what").AppendChild(xmlDoc.CreateElement("title"));
        if (xmlDoc.SelectSingleNode("slide/what/body") == null) xmlDoc.SelectSingleNode("slide/what").AppendChild(xmlDoc.CreateElement("body"));
        if (xmlDoc.SelectSingleNode("slide/what/bg") == null) xmlDoc.SelectSingleNode("slide/what").AppendChild(xmlDoc.CreateElement("bg"));
        if (xmlDoc.SelectSingleNode("slide/what/fg") == null) xmlDoc.SelectSingleNode("slide/what").AppendChild(xmlDoc.CreateElement("fg"));
        if (xmlDoc.SelectSingleNode("slide/what/fg2") == null) xmlDoc.SelectSingleNode("slide/what").AppendChild(xmlDoc.CreateElement("fg2"));

        if (xmlDoc.SelectSingleNode("slide/when/title") == null) xmlDoc.SelectSingleNode("slide/when").AppendChild(xmlDoc.CreateElement("title"));
        if (xmlDoc.SelectSingleNode("slide/when/ticks") == null) xmlDoc.SelectSingleNode("slide/when").AppendChild(xmlDoc.CreateElement("ticks"));
        if (xmlDoc.SelectSingleNode("slide/when/local") == null) xmlDoc.SelectSingleNode("slide/when").AppendChild(xmlDoc.CreateElement("local"));

        if (xmlDoc.SelectSingleNode("slide/where/title") == null) xmlDoc.SelectSingleNode("slide/where").AppendChild(xmlDoc.CreateElement("title"));
        if (xmlDoc.SelectSingleNode("slide/where/latitude") == null) xmlDoc.SelectSingleNode("slide/where").AppendChild(xmlDoc.CreateElement("latitude"));
        if (xmlDoc.SelectSingleNode("slide/where/longitude") == null) xmlDoc.SelectSingleNode("slide/where").AppendChild(xmlDoc.CreateElement("longitude"));
        if (xmlDoc.SelectSingleNode("slide/where/zoom") == null) xmlDoc.SelectSingleNode("slide/where").AppendChild(xmlDoc.CreateElement("zoom"));

        if (xmlDoc.SelectSingleNode("slide/how/custom") == null) xmlDoc.SelectSingleNode("slide/how").AppendChild(xmlDoc.CreateElement("custom"));

        // The pane keeps the filled-in copy; saving writes back the elements added here, but for the empty place and date.
        XmlSlideInput.text = xmlDoc.InnerXml;


        WhoTitleInput.text = xmlDoc.SelectSingleNode("slide/who/title").InnerText;
        WhoEmailInput.text = xmlDoc.SelectSingleNode("slide/who/email").InnerText;
        WhoCreatedInput.text = xmlDoc.SelectSingleNode("slide/who/created").InnerText;
        WhoModifiedInput.text = xmlDoc.SelectSingleNode("slide/who/modified").InnerText;

        WhatTitleInput.text = xmlDoc.SelectSingleNode("slide/what/title").InnerText;
        WhatBodyInput.text = xmlDoc.SelectSingleNode("slide/what/body").InnerText;
        WhatBgInput.text = xmlDoc.SelectSingleNode("slide/what/bg").InnerText;
        WhatFgInput.text = xmlDoc.SelectSingleNode("slide/what/fg").InnerText;
        WhatFg2Input.text = xmlDoc.SelectSingleNode("slide/what/fg2").InnerText;

        WhenTitleInput.text = xmlDoc.SelectSingleNode("slide/when/title").InnerText;
        WhenTicksInput.text = xmlDoc.SelectSingleNode("slide/when/ticks").InnerText;
        WhenLocalInput.text = xmlDoc.SelectSingleNode("slide/when/local").InnerText;
        
        /* restock via ticks */
        WhenUseTicks();

        WhereTitleInput.text = xmlDoc.SelectSingleNode("slide/where/title").InnerText;
        WhereLatitudeInput.text = xmlDoc.SelectSingleNode("slide/where/latitude").InnerText;
        WhereLongitudeInput.text = xmlDoc.SelectSingleNode("slide/where/longitude").InnerText;
        WhereZoomInput.text = xmlDoc.SelectSingleNode("slide/where/zoom").InnerText;
        string zoomString = xmlDoc.SelectSingleNode("slide/where/zoom").InnerText;
        // An empty zoom puts the slider at 10 while the zoom text stays empty. Non-numeric text
        // makes Int32.Parse throw.
        if (zoomString == "")
        {
            zoomString = "10";
        }
        WhereZoomSlider.value = Int32.Parse(zoomString);

        // InnerXml keeps any markup inside custom and sky, not only their text.
        HowCustomInput.text = xmlDoc.SelectSingleNode("slide/how/custom").InnerXml;
        if (xmlDoc.SelectSingleNode("slide/how/sky") != null)
        {
            HowSkyInput.text = xmlDoc.SelectSingleNode("slide/how/sky").InnerXml;
        }

        // The timeline-wide prefs shown here are saved back to timeline/prefs by SaveSlide.
        if (nav.prefsXml != null)
        {
            HowDefaultInput.text = nav.prefsXml.InnerXml;

        }
        // Set only after every field has loaded. If anything above throws, slideXml still points
        // at the previous slide.
        slideXml = xml;

        SaveButton.GetComponent<Image>().color = Color.white;
    }
	
    /// <summary>
    /// Works in two phases. First, the named attribute of the addressed element is pushed to the
    /// scene slide or sky, parsed by the Common helpers. This happens even while the pane is empty.
    /// Second, the value is stored as an attribute on slide/&lt;xmlAddress&gt; in the pane. Names
    /// with no scene handler, and addresses such as what/body, are still stored.
    /// </summary>
    public void FormInputAttributeEndEdit( string xmlAddress, string name, string value )
    {
        /* SAVE DATA TO CLIENT (with stock) + Late BOUND data push to Xml */

        if (xmlAddress == "what/title")
        {
            if (name == "scale")
            {
                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetTitleScale(Common.StringToVector2(value));
            }
            if (name == "position")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetTitlePosition(Common.StringToVector2(value));

            }
            if (name == "color")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetTitleColor(Common.StringToColor(value));

            }
        }
        if (xmlAddress == "what/bg")
        {
            if (name == "scale")
            {
                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetBgScale(Common.StringToVector2(value));
            }
            if (name == "position")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetBgPosition(Common.StringToVector2(value));

            }

        }
        if (xmlAddress == "what/fg")
        {
            if (name == "scale")
            {
                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgScale(Common.StringToVector2(value));
            }
            if (name == "position")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgPosition(Common.StringToVector2(value));

            }
            if (name == "color")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgColor(Common.StringToColor(value));

            }
            if (name == "color2")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgColor2(Common.StringToColor(value));

            }
        }

        /* NOW FG2 CONTROLS */
        if (xmlAddress == "what/fg2")
        {
            if (name == "scale")
            {
                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Scale(Common.StringToVector2(value));
            }
            if (name == "position")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Position(Common.StringToVector2(value));

            }
            if (name == "color")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Color(Common.StringToColor(value));

            }
            if (name == "color2")
            {

                nav.waypoints[page - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Color2(Common.StringToColor(value));

            }

        }

        /* NOW SKY CONTROLS */
        if (xmlAddress == "how/sky")
        {
            if (name == "scale")
            {
                nav.sky.SetScale(Common.StringToVector2(value));
            }
            if (name == "position")
            {
                nav.sky.SetPosition(Common.StringToVector2(value));
            }
            if (name == "color")
            {
                nav.sky.SetTint(Common.StringToColor(value));
            }
            if (name == "exposure")
            {
                nav.sky.SetExposure(Common.StringToFloat(value));
            }
            if (name == "rotation")
            {
                nav.sky.SetRotation(Common.StringToInt(value));
            }
        }

        /* must be an xml slide declared to save xml attribute*/
        if (XmlSlideInput.text == "")
        {
            return;
        }

        
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(XmlSlideInput.text);

        // Unlike FormInputFieldEndEdit, a missing element is not created here; the attribute is
        // dropped after the log line.
        if (xmlDoc.SelectSingleNode("slide/" + xmlAddress) == null)
        {
            Debug.Log("FormInputAttributeEndEdit - UNABLE TO FIND xmlAddress: slide/xmlAddress");
            return;
        }

        // A missing attribute is created and attached first. SetNamedItem returns the attached
        // node, and its value is then set.
        if (xmlDoc.SelectSingleNode("slide/" + xmlAddress).Attributes.GetNamedItem(name) == null)
        {
            Debug.Log("ATTRIBUTE MISSING name:" + name);

            XmlNode o = xmlDoc.SelectSingleNode("slide/" + xmlAddress);
            XmlNode x = xmlDoc.CreateAttribute(name);
            x = o.Attributes.SetNamedItem(x);
            x.Value = value;
        }
        else
        {
           xmlDoc.SelectSingleNode("slide/" + xmlAddress).Attributes.GetNamedItem(name).Value = value;
        }
        /* Cache combine */
        XmlSlideInput.text = xmlDoc.OuterXml;


    }

    /// <summary>
    /// Writes one field into the pane XML, then pushes it to the scene slide or sky. xmlAddress is
    /// "section/element", e.g. "where/zoom". asXml stores value as markup through InnerXml, and
    /// malformed markup throws an XmlException. Otherwise value is stored as escaped text. An empty
    /// pane stops everything, scene push included.
    /// </summary>
    public void FormInputFieldEndEdit( string xmlAddress, string value, bool asXml )
    {

        /* SAVE DATA TO CLIENT (with stock) + Late BOUND data push to Xml */
        if (XmlSlideInput.text == "")
        {
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();

        // The address "slide" reloads the whole form from the pane text's slide element, on the same page.
        if (xmlAddress == "slide")
        {
            Debug.Log("RESTOCK SLIDE");
            xmlDoc.LoadXml(XmlSlideInput.text);
            LoadSlide(uid, xmlDoc.DocumentElement, page);
            return;
        }


        /* SYNCHRONIZE TO DOM */
        xmlDoc.LoadXml(XmlSlideInput.text);

        /* if no address create address */
        if (xmlDoc.SelectSingleNode("slide/" + xmlAddress) == null)
        {
            // Creates a missing element under its section, e.g. "when/ticks" appends <ticks> to
            // slide/when. The section must already exist, which LoadSlide ensures for all five,
            // and only the first two parts of the address are used.
            xmlDoc.SelectSingleNode("slide/" + xmlAddress.Split("/")[0]).AppendChild(xmlDoc.CreateElement(xmlAddress.Split("/")[1]));

        }

        if (asXml)
        {
            /* Late push to InnerXML */
            xmlDoc.SelectSingleNode("slide/" + xmlAddress).InnerXml = value;
        }
        else
        {
            if (xmlDoc.SelectSingleNode("slide/" + xmlAddress) == null)
            {
                Debug.Log("No XML NODE exists for xmlAddress:" + xmlAddress);
            }
            else
            {
                xmlDoc.SelectSingleNode("slide/" + xmlAddress).InnerText = value;

            }
        }
        /* Cache combine */
        XmlSlideInput.text = xmlDoc.OuterXml;

        /* NOW SLIDE CONTROLS */
        if (xmlAddress == "what/title")
        {
            // Scene pushes index the slide by nav.PAGE, not by page.
            nav.waypoints[nav.PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetTitle(value);
        }
        if (xmlAddress == "what/bg")
        {
            nav.waypoints[nav.PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetBgUrl( value );
        }
        if (xmlAddress == "what/fg")
        {
            nav.waypoints[nav.PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFgUrl(value);
        }
        if (xmlAddress == "what/fg2")
        {
            nav.waypoints[nav.PAGE - 1].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().SetFg2Url(value);
        }

        /* NOW HOW/SKY CONTROLS */
        if (xmlAddress == "how/sky")
        {
            nav.sky.SetUrl(value);
        }


    }





    /// <summary>
    /// Saves the pane as slide number uid+1 of the timeline file, with created and modified dates.
    /// created is set once, to the current UTC ticks, when missing or empty; modified is set to
    /// them on every save. The prefs text is then saved to timeline/prefs, and the path gets the
    /// slide's ID before nav.GoBtn runs.
    /// </summary>
    public void SaveSlide() {
        if (slideXml == null)
        {
            Error("No Xml File");
            return;
        }

        XmlDocument slideDoc = new XmlDocument();
        Debug.Log(XmlSlideInput.text);
        slideDoc.LoadXml(XmlSlideInput.text);

        if (slideDoc.SelectSingleNode("slide/who") == null) slideDoc.SelectSingleNode("slide").AppendChild(slideDoc.CreateElement("who"));
        if (slideDoc.SelectSingleNode("slide/who/created") == null)
        {
            slideDoc.SelectSingleNode("slide/who").AppendChild(slideDoc.CreateElement("created"));
            slideDoc.SelectSingleNode("slide/who/created").InnerText = DateTime.UtcNow.Ticks.ToString();
        }
        if (slideDoc.SelectSingleNode("slide/who/modified") == null) slideDoc.SelectSingleNode("slide/who").AppendChild(slideDoc.CreateElement("modified"));

        /* fixup Create Created Mod Dates */
        if (slideDoc.SelectSingleNode("slide/who/created").InnerText == "")
        {
            slideDoc.SelectSingleNode("slide/who/created").InnerText = DateTime.UtcNow.Ticks.ToString();
        }
        slideDoc.SelectSingleNode("slide/who/modified").InnerText = DateTime.UtcNow.Ticks.ToString();

        /* the empty place and date LoadSlide added stay out of the file: the timeline parses them as numbers */
        foreach (string empty in new string[] { "where/latitude", "where/longitude", "where/zoom", "when/ticks" })
        {
            XmlNode n = slideDoc.SelectSingleNode("slide/" + empty);
            if (n != null && n.InnerText.Trim() == "") n.ParentNode.RemoveChild(n);
        }

        /* post slide data */
        Common.SaveXML(Common.UrlToUri(path.text), "timeline/slides/slide[" + (uid+1).ToString() + "]", slideDoc.SelectSingleNode("slide").InnerXml);
        Common.SaveXML(Common.UrlToUri(path.text), "timeline/prefs", HowDefaultInput.text);

        // The "?ID=uid" query tells the reload which slide to open. Delete, duplicate and new remove
        // it before using the path as a file name.
        path.text = Common.UrlToUri(path.text) + "?ID=" + uid.ToString();
        nav.GoBtn();
        return;

    }
    
    /// <summary>
    /// Removes slide[uid+1] from the file. The query is stripped first, e.g. "C:/t.xml?ID=3"
    /// becomes "C:/t.xml".
    /// </summary>
    public void DeleteSlide()
    {
        if (slideXml == null)
        {
            Error("No Xml File");
            return;
        }
        Debug.Log("DeleteSlide: uid:" + uid.ToString() + " path:" + path.text);
        string urlpath = path.text;
        if (path.text.Contains("?"))
        {
            urlpath = urlpath.Split("?")[0];
        }

        DeleteXML(urlpath, "timeline/slides/slide[" + (uid + 1).ToString() + "]");
    }
    
    /* DUPLI XML Attempt*/
    public void DuplicateSlide()
    {
        if (slideXml == null)
        {
            Debug.Log("No Xml File");
            return;
        }

        string urlpath = path.text;
        if (path.text.Contains("?"))
        {
            urlpath = urlpath.Split("?")[0];
        }

        DuplicateXML(urlpath, (uid + 1));

        nav.GoBtn();
    }
    
    /* new */

    public void NewSlide()
    {
        if (slideXml == null)
        {
            Error("No Xml File");
            return;
        }
        Debug.Log("NewSlide: path:" + path.text);
        string urlpath = path.text;
        if (path.text.Contains("?"))
        {
            urlpath = urlpath.Split("?")[0];
        }

        NewXML(urlpath);

    }

    private void Error(string msg)
    {


    }





    // XmlDoc
    public void NewXML(string xmlFile)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        XmlNode sk = Common.SlideSkeleton(xmlDoc);

        FileStream fs = new FileStream(xmlFile, FileMode.Open);

        xmlDoc.Load(fs);
        fs.Close();
        xmlDoc.SelectSingleNode("timeline/slides").AppendChild(sk);

        // The StreamWriter with append false replaces the file; the reading stream was closed
        // before, so the file is free.
        StreamWriter writer = new StreamWriter(xmlFile, false);
        writer.WriteLine(xmlDoc.OuterXml);
        writer.Close();

        nav.GoBtn();
        Debug.Log("New XML");
    }
    /// <summary>
    /// id is the one-based slide position. The copy takes only the source's inner XML and gets a
    /// single allow-delete="true" attribute, so other attributes of the source are not carried
    /// over. A position with no slide makes SelectSingleNode return null.
    /// </summary>
    public void DuplicateXML(string xmlFile, int id)
    {

        FileStream fs = new FileStream(xmlFile, FileMode.Open);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.Load(fs);
        fs.Close();
        XmlNode xmlSlidesNode = xmlDoc.SelectSingleNode("timeline/slides");

        XmlElement slideElement = xmlDoc.CreateElement("slide");

        slideElement.SetAttribute("allow-delete", "true");
        slideElement.InnerXml = xmlDoc.SelectSingleNode("timeline/slides/slide[" + id.ToString() + "]").InnerXml;

        xmlSlidesNode.AppendChild(slideElement);

        StreamWriter writer = new StreamWriter(xmlFile, false);
        writer.WriteLine(xmlDoc.OuterXml);
        writer.Close();

        Debug.Log("DUPLICATE " + id.ToString());
    }
    /// <summary>
    /// xmlAddr must select a direct child of timeline/slides; RemoveChild throws an
    /// ArgumentException for any other node. The file is rewritten in full, and nav.GoBtn runs
    /// afterwards.
    /// </summary>
    public void DeleteXML(string xmlFile, string xmlAddr)
    {
        FileStream fs = new FileStream(xmlFile, FileMode.Open);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.Load(fs);
        fs.Close();
        xmlDoc.SelectSingleNode("timeline/slides").RemoveChild(xmlDoc.SelectSingleNode(xmlAddr));

        StreamWriter writer = new StreamWriter(xmlFile, false);
        writer.WriteLine(xmlDoc.OuterXml);
        writer.Close();
        Debug.Log("DELETE " + xmlAddr);
        nav.GoBtn();
    }

}
