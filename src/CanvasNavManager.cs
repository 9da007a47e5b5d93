/*
 * Loads a timeline XML document from a local file or URL. Each slide becomes an obelisk waypoint
 * placed along the terrain's z axis by its tick value, and the class drives slide-by-slide
 * navigation and a timeline HUD. GoBtn, run from Start or the Enter key, starts GetRequest, which
 * parses query parameters and passes the text to CreateTimeline; that rebuilds the waypoints,
 * picks a time unit, rounds the bounds with RoundSuperTicks, schedules ShowSlide and calls
 * DrawHud. PAGE, ID, slide_order, waypoints, slides, units and the timeline_* bounds are shared
 * state read by ShowSlide, the next and previous handlers, DrawHud and SetHudCursor, so those only
 * work after a CreateTimeline call. Negative ticks are treated as BC dates by mirroring them to
 * positive DateTime values.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using System.Xml;
using System.IO;

public class CanvasNavManager : MonoBehaviour
{
    public CanvasSkyController sky;
    /// <summary>
    /// Index into slides of the slide being shown. It is -1 until an ID query parameter sets it;
    /// CreateTimeline then turns it into a PAGE, and ShowSlide rewrites it from slide_order.
    /// </summary>
    public int ID;
    /// <summary>
    /// 1-based position of the current slide in waypoints and slide_order; CreateTimeline and the
    /// next/previous handlers wrap it into 1..waypoints.Count. GetRequest does not reset it, so a
    /// URL without PAGE keeps the previous value.
    /// </summary>
    public int PAGE = 1;
    /// <summary>
    /// Substring that a slide's inner XML must contain for the slide to be placed; with the empty
    /// string every slide passes.
    /// </summary>
    public string REQUIRE = "";
    /// <summary>
    /// When true, SlideFinished advances to the next slide; CreateTimeline sets it from the prefs
    /// tour node when that node is present.
    /// </summary>
    public bool autoTour = false;
    public float autoTourPause = 3.0f;
    public TMP_InputField path;
    public TMP_Text inputText;
    public GameObject goBtn;
    public CanvasMenuManager menu;
    public CanvasStyleManager style;
    public CanvasHudManager hud;
    public CanvasEditorManager editor;
    public CanvasMapManager map;
    public cmMarkerMenu markerMenu;
    /// <summary>
    /// Keeps StalkNavForReturnKey polling while the path field is selected; OnDeselect clears it,
    /// which ends the loop.
    /// </summary>
    private bool isEnterStalk = false;

    /// <summary>
    /// Children of the first slides element, in document order; slide_order values and ID index
    /// into this list.
    /// </summary>
    public XmlNodeList slides;
    public XmlNode prefsXml;
    /// <summary>
    /// Placed obelisks, one per slide that passed the REQUIRE test, in document order; PAGE-1
    /// indexes it.
    /// </summary>
    public List<GameObject> waypoints;
    public List<int> slide_order;//index of uid of each slide; ordered for use
    public Terrain myTerra;
    public Transform waypoints_transform;
    public GameObject dolly;
    public GameObject obelisk; //sample waypoint
    /// <summary>
    /// Timeline bounds in DateTime ticks, negative for BC; after CreateTimeline they hold the
    /// rounded bounds, and timeline_range is their difference, or slides.Count + 1 when that
    /// difference is below 1.
    /// </summary>
    public long timeline_from;
    public long timeline_till;
    public long timeline_range;

    public Vector3 go_destination;

    public RawImage hudRawImage; //a 2d Texture
    public TMP_Text SummaryText;//HUD element to see the current date range
    public float progress;
    /// <summary>
    /// One of tic, sec, min, hou, day, mon, yea, dec, cen, mil, eon, or empty when none fits;
    /// RoundSuperTicks, SuperTicksToDateString and DrawHud's grid step all switch on these exact
    /// strings.
    /// </summary>
    public string units;//granularity of chronology. hour, minute, day, year etc.
    public FollowTerrain followTer; //dependency: tell it about destination in x,z
    private string timeline_fromDate;
    private string timeline_tillDate;
    public CanvasWindowManager windowManager;

    public Image WaypointsMenuTourCheck;
    public Material skyBoxMaterial;

    /// <summary>
    /// Counts ShowSlide calls.
    /// </summary>
    public int ShownCnt;

    public Transform WorldGridTray;
    public GameObject WorldGridPrefab;   

    // Start is called before the first frame update
    void Start()
    {
        // Restores the last loaded path and loads it straight away; GetRequest saves the path,
        // query included, only after a successful read.
        path.text = PlayerPrefs.GetString("path");

        if (PlayerPrefs.GetString("path") != "")
        {
            path.text = PlayerPrefs.GetString("path");
        }
        GoBtn();
    }

    public void Resize()
    {

        // Docks the panel's top edge at -style.height and gives it that height, keeping its x
        // position and width.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, -style.height);
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, style.height);
    }

    public void OnSelect()
    {
        // Selecting the path field pauses the Space navigation in Update and starts watching for
        // Enter.
        OnEditorSelect();
        isEnterStalk = true;
        StartCoroutine(StalkNavForReturnKey());
    }

    public void OnDeselect()
    {
        OnEditorDeselect();
        isEnterStalk = false;
    }

    public void OnEditorSelect()
    {
        if(followTer!=null)
            {followTer.PausedObject.SetActive(true);}
    }

    public void OnEditorDeselect()
    {
        if(followTer!=null)
            {followTer.PausedObject.SetActive(false);}
    }

    /// <summary>
    /// Starts loading path.text; a path containing the checked substring is instead passed to
    /// windowManager.NewWindow and is never parsed as a timeline.
    /// </summary>
    public void GoBtn()
    {
        //check if this is hentai
        if(path.text.Contains("hentai"))
        {
            windowManager.NewWindow(path.text);
            Debug.Log("NAUGHTY");
        }
        else
        {
            StartCoroutine(GetRequest(path.text));
            
        }
    }

    IEnumerator StalkNavForReturnKey()
    {
        while(isEnterStalk)
        {
            // Yields before the first check, so a key pressed in the frame of selection is not
            // seen; on Enter it loads, clears the UI selection and stops.
            yield return null;
            if( Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) )
            {
                GoBtn();
                EventSystem.current.SetSelectedGameObject(null);
                yield break;
            }
        }
    }


    void Update()
    {
        // Navigation keys only act while followTer.PausedObject is inactive; OnEditorSelect turns
        // it on while the path field is being edited.
        if(!followTer.PausedObject.activeSelf)
        {
            if(Input.GetKeyDown(KeyCode.Space))
            {
                // Shift+Space goes back; the return keeps the plain Space check below from also
                // moving forward in the same frame.
                if(Input.GetKey(KeyCode.LeftShift) || ( Input.GetKey(KeyCode.RightShift) ) )
                {
                    onPrvClick();
                    return;
                }
            }

            if (Input.GetKeyDown(KeyCode.Space) )
            {
                onNxtClick();
            }
        }
    }

    /// <summary>
    /// Parses REQUIRE, ID and PAGE from the query string. It reads the document from disk if
    /// urlString names an existing file, otherwise downloads it, then hands the text to
    /// CreateTimeline.
    /// </summary>
    IEnumerator GetRequest(string url)
    {

        //parse query string in the url
    
        string urlString = url;
        // Reset on every load, so an ID or REQUIRE from an earlier URL never carries over.
        ID = -1;
        REQUIRE = ""; //global, must be "" for doc to show
        string queryString = "";

        // Example: "maps/t.xml?ID=3&REQUIRE=tutorial" leaves urlString "maps/t.xml", ID 3 and
        // REQUIRE "tutorial". Only the text between the first and second '?' is read, and a pair
        // without '=' is skipped. ID and PAGE use int.Parse, so a non-numeric value throws and
        // ends the coroutine.
        if (urlString.Contains("?"))
        {
            queryString = urlString.Split(char.Parse("?"))[1];
            urlString = urlString.Split(char.Parse("?"))[0];

            for (int i = 0; i < queryString.Split("&").Length; i++)
            {
                if (queryString.Split("&")[i].Contains("="))
                {
                    if (queryString.Split("&")[i].Split("=")[0] == "REQUIRE")
                    {
                        REQUIRE = queryString.Split("&")[i].Split("=")[1];
                    }

                    if (queryString.Split("&")[i].Split("=")[0] == "ID")
                    {
                        ID = int.Parse(queryString.Split("&")[i].Split("=")[1]); //ID in Chronology
                    }

                    if (queryString.Split("&")[i].Split("=")[0] == "PAGE")
                    {
                        PAGE = int.Parse(queryString.Split("&")[i].Split("=")[1]);
                    }


                }
            }
        }


        // The last path segment, used only to label error logs.
        string[] pages = urlString.Split('/');
        int page = pages.Length - 1;

        // A local file is read synchronously and loaded without hiding the editor; the saved path
        // is the full url, query included.
        if(File.Exists(urlString))
        {
            StreamReader s = new StreamReader(urlString);
            string response = s.ReadToEnd();
            s.Close();
            PlayerPrefs.SetString("path", url);
            CreateTimeline(response);


        }
        else
        {
            // The editor is hidden only on the download path, before the request is sent.
            editor.gameObject.SetActive(false);
            using (UnityWebRequest webRequest = UnityWebRequest.Get(urlString))
            {
                // Request and wait for the desired page.
                yield return webRequest.SendWebRequest();

                // Any result other than Success is only logged, so the previous timeline stays
                // loaded and the saved path is unchanged.
                switch (webRequest.result)
                {
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                    case UnityWebRequest.Result.ProtocolError:
                    default:
                        Debug.Log(pages[page] + ": Error: " + webRequest.error);
                        break;
                    case UnityWebRequest.Result.Success:
                        PlayerPrefs.SetString("path", url);
                        CreateTimeline(webRequest.downloadHandler.text);
                        break;
                }
            }
        }

        
    }

    /// <summary>
    /// Rebuilds everything from the timeline XML text: it applies prefs, places one waypoint per
    /// slide that passes REQUIRE, and chooses units and rounded bounds. It then moves the dolly to
    /// PAGE, schedules ShowSlide for the next frame and redraws the HUD. It reads timeline/prefs
    /// and each slide's when/ticks and how nodes directly, so the document must contain them.
    /// </summary>
    public void CreateTimeline(string raw) 
    {
        // Rebuilt together with waypoints below; an entry is added only for each placed slide.
        slide_order = new List<int>();//load the sequence and order of slides per timeline


        //////////REMOVE WORLD HUD 
        foreach(Transform child in waypoints_transform) 
        {
            // Destroy takes effect at the end of the frame, so the old obelisks are still children
            // of waypoints_transform until then.
            GameObject.Destroy(child.gameObject);
        }
        


        //load XML
        XmlDocument timelineData = new XmlDocument();
        // Malformed XML throws here, after slide_order is cleared and the old waypoints are queued
        // for destruction.
        timelineData.Load(new StringReader(raw));  
        
        //globals
        prefsXml = timelineData.SelectSingleNode("timeline/prefs");

        //RenderSettings prefs: MUST BE DONE BEFORE LOADING SLIDES
        //for various prefs  https://docs.unity3d.com/ScriptReference/RenderSettings.html
        if(prefsXml.SelectSingleNode("RenderSettings") != null)
        {
            // Render settings change only when a RenderSettings node exists. A skyBox child
            // selects skyBoxMaterial whatever its content, and a fog child turns fog on and
            // optionally sets its color. If the fog child is absent, fog is turned off. Without a
            // RenderSettings node, fog and skybox keep their earlier state.
            if(prefsXml.SelectSingleNode("RenderSettings/skyBox") != null)
            {
                RenderSettings.skybox = skyBoxMaterial;
            }
            if(prefsXml.SelectSingleNode("RenderSettings/fog") != null)
            {
                //enable/disable
                RenderSettings.fog = true;
                //colors
                if(prefsXml.SelectSingleNode("RenderSettings/fog").Attributes.GetNamedItem("color") != null)
                {
                    RenderSettings.fogColor = Common.StringToColor(prefsXml.SelectSingleNode("RenderSettings/fog").Attributes.GetNamedItem("color").InnerText);
                }
            }
            else
            {
                //turn off fog
                RenderSettings.fog = false;
            }
        }

        //for follow camera
        if(prefsXml.SelectSingleNode("moveTimeSpeed") != null)
        {
            followTer.moveTimeSpeed = Common.NodeToFloat(prefsXml, "moveTimeSpeed");
        }

        //for follow camera
        if(prefsXml.SelectSingleNode("moveTimeConstant") != null)
        {
            followTer.moveTimeConstant = Common.NodeToBool(prefsXml, "moveTimeConstant");
        }

        //for auto tour
        if(prefsXml.SelectSingleNode("tour") != null)
        {
            // The tour node's boolean turns auto-advance on or off; tour/pause is read only when
            // the tour node exists, otherwise autoTour keeps its previous value.
            autoTour = Common.NodeToBool(prefsXml, "tour");

            if(prefsXml.SelectSingleNode("tour/pause") != null)
            {
                autoTourPause = Common.NodeToFloat(prefsXml, "tour/pause");
            }
        }
        //set menu state 
        if(autoTour)
        {
            // The tour checkmark in the waypoints menu is shown in white or hidden with a clear
            // color.
            WaypointsMenuTourCheck.color = Color.white;
        }
        else
        {
            WaypointsMenuTourCheck.color = Color.clear;
        }




        slides = timelineData.GetElementsByTagName("slides").Item(0).ChildNodes;
        List<long> ticksSorted = new List<long>();
        for(int i=0; i<slides.Count;i++)
        {
            
            // A slide whose ticks fail to parse counts as tick 0 here and in every later read of
            // when/ticks.
            string rawTicks = slides[i].SelectSingleNode("when/ticks").InnerText;
            long ticks=0L;
            
            long.TryParse(rawTicks, out ticks);
            
            ticksSorted.Add(ticks);
        }
        ticksSorted.Sort();
        // There must be at least one slide, since ticksSorted[0] is read here.
        timeline_from = ticksSorted[0];
        timeline_till = ticksSorted[ticksSorted.Count-1];
        timeline_range = timeline_till - timeline_from; //use this to plot slides in terrain
        units="";

        // DateTime ticks per second. Each count below is how many whole units fit in the range,
        // truncated, with months and years taken as 30 and 365 days. Example: a 20-day range gives
        // ADayTicks 20, AnHourTicks 480 and AMonthTicks 0.
        int conversionFactor = 10000000;
        long ATicks = timeline_range;
        long ASecondTicks = timeline_range /conversionFactor;
        long AMinuteTicks = timeline_range /conversionFactor /60;
        long AnHourTicks = timeline_range /conversionFactor /3600;
        long ADayTicks = timeline_range /conversionFactor /(24*3600);
        long AMonthTicks = (long)((timeline_range /conversionFactor) / (30*24*3600f));
        long AYearTicks = (long)((timeline_range /conversionFactor) / (365 * 24 *3600f));
        long ADecadeTicks = (long)((timeline_range /conversionFactor) / (10 * 365 * 24 *3600f) );
        long ACentuTicks = (long)((timeline_range /conversionFactor) / (100 * 365 * 24 *3600f) );
        long AMillenTicks = (long)((timeline_range /conversionFactor) / (1000 * 365 * 24 *3600f) );
        long AnEonTicks = (long)((timeline_range /conversionFactor) / (10000 * 365 * 24 *3600f) );

        // Each pass narrows the lower bound and widens the upper bound of an acceptable unit
        // count, starting at [11, 26] and ending at [1, 48] after 12 passes: a unit the range holds
        // no whole one of never fits. Later checks in the same pass overwrite earlier ones, so the
        // coarsest fitting unit wins.
        int maxTicks = 12; //how many orders of magnitude we can spread our values across
        int toleranceTicks = 24; //defines how big of a unit quantum a slide is in terms of how many slides total orders of magnitude will be shown in hud_plot
        int findUnitsTry=0;
        // Example: the 20-day range fits "day" on the first pass, window [11, 26]. A 5-year range
        // has AYearTicks 5 and AMonthTicks 60, so months never fit within 12 passes and years fit
        // on the seventh, window [5, 38].
        while(units == "" && findUnitsTry < 12)
        {
            findUnitsTry ++;
            maxTicks = Math.Max(1, maxTicks - 1);
            toleranceTicks+=2;
            if(ATicks>=maxTicks && ATicks<=toleranceTicks)
            {
                units = "tic";
            }
            if(ASecondTicks>=maxTicks && ASecondTicks<=toleranceTicks)
            {
                units = "sec";
            }
            if(AMinuteTicks>=maxTicks && AMinuteTicks<=toleranceTicks)
            {
                units = "min";
            }
            if(AnHourTicks>=maxTicks && AnHourTicks<=toleranceTicks)
            {
                units = "hou";
            }
            if(ADayTicks>=maxTicks && ADayTicks<=toleranceTicks)
            {
                units = "day";
            }
            if(AMonthTicks>=maxTicks && AMonthTicks<=toleranceTicks)
            {
                units = "mon";
            }
            if(AYearTicks>=maxTicks && AYearTicks<=toleranceTicks)
            {
                units = "yea";
            }

            if(ADecadeTicks>=maxTicks && ADecadeTicks<=toleranceTicks)
            {
                units = "dec";
            }
            if(ACentuTicks>=maxTicks && ACentuTicks<=toleranceTicks)
            {
                units = "cen";
            }
            if(AMillenTicks>=maxTicks && AMillenTicks<=toleranceTicks)
            {
                units = "mil";
            }
            if(AnEonTicks>=maxTicks && AnEonTicks<=toleranceTicks)
            {
                units = "eon";
            }
        }
        // An empty units makes DrawHud and SetHudCursor return at once, and SuperTicksToDateString
        // falls back to year plus era.
        if(units=="")
        {
            Debug.Log("NO UNITS FOUND!");
        }
        else
        {
            Debug.Log("findUnitsTry="+findUnitsTry.ToString());
        }

        // A units pref wins only if its count fits the window left by the search's last pass.
        // Example: with the 20-day range found on pass 1, window [11, 26], a pref of "hou" with
        // 480 hours is ignored and "day" stays.
        if(prefsXml.SelectSingleNode("units")!=null)
        {
            //may be overridden if explicitly set in the prefs node
            string n = prefsXml.SelectSingleNode("units").InnerText;
            if(ATicks>=maxTicks && ATicks<=toleranceTicks && n =="tic")
            {
                units = "tic";
            }
            if(ASecondTicks>=maxTicks && ASecondTicks<=toleranceTicks && n =="sec")
            {
                units = "sec";
            }
            if(AMinuteTicks>=maxTicks && AMinuteTicks<=toleranceTicks && n =="min")
            {
                units = "min";
            }
            if(AnHourTicks>=maxTicks && AnHourTicks<=toleranceTicks && n=="hou")
            {
                units = "hou";
            }
            if(ADayTicks>=maxTicks && ADayTicks<=toleranceTicks && n =="day")
            {
                units = "day";
            }
            if(AMonthTicks>=maxTicks && AMonthTicks<=toleranceTicks && n =="mon")
            {
                units = "mon";
            }
            if(AYearTicks>=maxTicks && AYearTicks<=toleranceTicks && n =="yea")
            {
                units = "yea";
            }

            if(ADecadeTicks>=maxTicks && ADecadeTicks<=toleranceTicks && n =="dec")
            {
                units = "dec";
            }
            if(ACentuTicks>=maxTicks && ACentuTicks<=toleranceTicks && n =="cen")
            {
                units = "cen";
            }
            if(AMillenTicks>=maxTicks && AMillenTicks<=toleranceTicks && n =="mil")
            {
                units = "mil";
            }
            if(AnEonTicks>=maxTicks && AnEonTicks<=toleranceTicks && n =="eon")
            {
                units = "eon";
            }
        }


       Debug.Log("units=="+units+" mon=" +  AMonthTicks.ToString());
        
        
        
        // Widens the bounds outward: timeline_from moves earlier and timeline_till later. For sec
        // through yea each moves by one unit, and for dec, cen and mil each snaps to the enclosing
        // boundary. A zero range, with all slides at one tick, is left unrounded.
        if(timeline_till - timeline_from >= 1L)
        {
            timeline_from = RoundSuperTicks(timeline_from, units, 1);

            timeline_till = RoundSuperTicks(timeline_till, units, -1);
        }
        
        Debug.Log("timeline_from ="+timeline_from);
        Debug.Log("timeline_till ="+timeline_till);

        timeline_range = timeline_till - timeline_from; //in ticks

        if(timeline_range < 1L)
        {
            timeline_range = slides.Count + 1;
            //A:If there is only one or two slides such that timeline_till-timelin_from is unusable
            //then assume the the ticks run from [0,n+1] where n = the number of slides
        }

        //where is the terrain?
        long x = (long)( ((timeline_from - timeline_from) * myTerra.terrainData.size.y*.5f/ timeline_range) );

        // These use the terrain's y size before it is reset below; x is always 0, and y is half
        // that size whenever the range equals the bound difference.
        long y = (long)( ((timeline_till - timeline_from) * myTerra.terrainData.size.y*.5f/ timeline_range) );

        followTer.z_from=x;
        followTer.z_till=y;

        waypoints = new List<GameObject>();
        // Fixes the terrain at 2052 units on every axis and centres it on the origin in x and z,
        // so its z runs from -1026 to 1026.
        myTerra.terrainData.size = new Vector3(2052, 2052, 2052);
        myTerra.transform.position = new Vector3(0-2052*0.5f, 0, 0-2052*0.5f);

        markerMenu.ClearMarkers();

        // Walks the slides in document order, so waypoints, slide_order and next/previous
        // navigation follow XML order, not tick order.
        for (int i = 0; i < slides.Count; i++)
        {
            


            long slideFromTicks = 0L;
            long.TryParse(slides[i].SelectSingleNode("when/ticks").InnerText, out slideFromTicks);

            // The fallback title uses the index among all slides, e.g. "Slide 0", including slides
            // later skipped by REQUIRE.
            string slideFromTitle = "Slide " + i.ToString(); //default unless...
            if(slides[i].SelectSingleNode("what/title") != null)
            {
                slideFromTitle = slides[i].SelectSingleNode("what/title").InnerText;
            }

            Vector2 lonlat = Vector2.zero;
            int zoom = 5;   // 5 = US border
            string web_m_uid = "m_"+i.ToString();
            // Map data is used only when latitude, longitude and zoom are all present. Otherwise
            // lonlat stays (0,0), zoom stays 5 and the marker label is "m_" plus the index. When
            // present, the label is where/title, or else the slide title.
            if( slides[i].SelectSingleNode("where/latitude") != null && slides[i].SelectSingleNode("where/longitude") != null && slides[i].SelectSingleNode("where/zoom") != null)
            {
                string slideName = slideFromTitle;
                if(slides[i].SelectSingleNode("where/title") != null)
                {
                    slideName = slides[i].SelectSingleNode("where/title").InnerText;
                }

                if(slides[i].SelectSingleNode("where/zoom") != null)
                {
                    // int.Parse and float.Parse throw on malformed text, and float.Parse follows
                    // the current culture's number format.
                    zoom = int.Parse( slides[i].SelectSingleNode("where/zoom").InnerText );
                }

                float longitude = 0.0f;
                if( slides[i].SelectSingleNode("where/longitude") != null)
                {
                    longitude = float.Parse(slides[i].SelectSingleNode("where/longitude").InnerText);//extremes are -180 < lng < 180
                }

                float latitude = 0.0f;
                if( slides[i].SelectSingleNode("where/latitude") != null)
                {
                    latitude = float.Parse(slides[i].SelectSingleNode("where/latitude").InnerText);
                }

                lonlat = new Vector2(longitude, latitude);//extremes are -180 < lng < 180

                web_m_uid = slideName;
            }

            //when
            string title3 = slideFromTitle;
            if(slides[i].SelectSingleNode("when/title") != null)
            {
                title3 = slides[i].SelectSingleNode("when/title").InnerText;
            }
            //what
            Color bg2 = Color.white;
            Color fg2 = Color.black;

            if(slides[i].SelectSingleNode("what/title") != null)
            {
                if(slides[i].SelectSingleNode("what/title").Attributes.GetNamedItem("color") != null)
                {
                    fg2 = Common.StringToColor(slides[i].SelectSingleNode("what/title").Attributes.GetNamedItem("color").Value);
                }
                if(slides[i].SelectSingleNode("what/title").Attributes.GetNamedItem("background-color") != null)
                {
                    bg2 = Common.StringToColor(slides[i].SelectSingleNode("what/title").Attributes.GetNamedItem("background-color").Value);
                }
            }
            //all of the what slide contents are their own configurtable XMLNodes
            XmlNode titleX=slides[i].SelectSingleNode("what/title");
            XmlNode bgX = slides[i].SelectSingleNode("what/bg");
            XmlNode fgX=slides[i].SelectSingleNode("what/fg");
            XmlNode fg2X=slides[i].SelectSingleNode("what/fg2");
            XmlNode captionX = slides[i].SelectSingleNode("what/body");




            //how
            XmlNode styleX = slides[i].SelectSingleNode("how/sky");
            // The whole inner XML of the how element becomes the slide's style string.
            string style = slides[i].SelectSingleNode("how").InnerXml;

            //this math makes the true elapsed time of bt have strong relation to unity scale
            float unityZ = (float)(slideFromTicks-timeline_from)*myTerra.terrainData.size.y*.5f/ timeline_range;
            unityZ +=  ( myTerra.transform.position.z )*.5f; //center terrain

            //if there are two or more slides at the current time, we add to the y height to seperate them so you ca see
            long twoDayOffset = 1; //How popular is everything? average of 'slides per day'
            int currentSlideIndexBump = 0;//if this is the first/second/n+1st of n slides happening simultaneously
            int synchronousSlideCount = 0; //how many slides 
            // currentSlideIndexBump ends as the number of earlier slides sharing this slide's
            // tick, so the third of three simultaneous slides is pushed 2 units further along z.
            // The count includes slides skipped by REQUIRE.
            for (int j = 0; j < slides.Count; j++)
            {
                long slideToTicks = 0L;
                long.TryParse(slides[j].SelectSingleNode("when/ticks").InnerText, out slideToTicks);
                if(slideFromTicks == slideToTicks)
                {
                    if(i==j)
                    {
                        currentSlideIndexBump = synchronousSlideCount;
                    }
                    synchronousSlideCount++;
                }
            }
            //29 July 2022 - Now ALSO supports tutorial mode 
            //(override the slide unless it has "tutorial" node)
            if(slides[i].InnerXml.Contains(REQUIRE))
            {
                // Reached only by slides whose inner XML contains REQUIRE. The others get no
                // waypoint, no slide_order entry and no marker, so PAGE counts placed slides only.
                unityZ += twoDayOffset * currentSlideIndexBump;
                // Levels the terrain patch at this z before sampling, so the obelisk stands on the
                // levelled height.
                Excavate(new Vector3(0,0,unityZ));
                float unityY = myTerra.SampleHeight(new Vector3(0,0,unityZ));
                

                // Parented to waypoints_transform, so the next CreateTimeline destroys it.
                GameObject waypoint = Instantiate(obelisk, new Vector3(0, unityY, unityZ), Quaternion.identity, waypoints_transform);
                waypoint.GetComponent<Obelisk>().dolly = dolly;
                
                // uid is the slide's index in slides, the same value added to slide_order below.
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().uid = i;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().lonlat = lonlat;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().zoom = zoom;
                // Each placed slide also creates a 2D map marker at lonlat, labelled web_m_uid;
                // SetHudCursor enables or disables it by time.
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().omMarker2d = OnlineMapsMarkerManager.CreateItem(lonlat, web_m_uid);
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().ticks = slideFromTicks;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().titleXml = titleX;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().captionXml = captionX;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().fgXml = fgX;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().fg2Xml = fg2X;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().bgXml = bgX;
                // A single shared field overwritten by each placed slide, so after the loop it
                // holds the last placed slide's how/sky node.
                sky.skyXml = styleX;
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().nav = GetComponent<CanvasNavManager>();
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().style = style;

                //2022.10.30 per-entry renderSetting overrides
                waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().styleDefault = prefsXml.InnerXml;
                // Numerals use i+1, counting all slides, so under REQUIRE the numbering can skip
                // values.
                waypoint.GetComponent<Obelisk>().inscription.GetComponent<ObeliskYear>().Inscribe(Common.ToRomanNumber(i+1));
                waypoint.GetComponent<Obelisk>().inscription.GetComponent<ObeliskYear>().ShadowText(SuperTicksToDateString(slideFromTicks, units));
                waypoint.name="s_"+Common.ZeroPad(i.ToString(),3)+"_"+Common.ZeroPad(slideFromTicks.ToString(),33);

                slide_order.Add(i);
                waypoints.Add(waypoint);
                // One Markers menu entry per placed slide; AddMarker takes Unix seconds, so a BC
                // date is given by its magnitude.
                markerMenu.AddMarker(i, slideFromTitle, (Math.Abs(slideFromTicks) - new DateTime(1970, 1, 1).Ticks) / 10000000d);
            }
        }



        // With no placed slide nothing below runs: the dolly stays put, no slide is shown and the
        // HUD is not redrawn.
        if(slide_order.Count < 1)
        {
            return;
        }

        // Finds the page whose slide index equals ID; if none matches, PAGE keeps its value.
        if(ID > -1)
        {
            //ENTERED WITH ID, so update PAGE to highlight that one
            for(int j=0; j < slide_order.Count; j++)
            {
                if( slide_order[j] == ID )
                {
                    // PAGE is 1-based, so slide_order entry j becomes page j + 1.
                    PAGE = j + 1;//expects a natural number
                }
            }
        }


        Debug.Log("PAGE:"+PAGE.ToString() + " of " + waypoints.Count.ToString());

        // Wraps an oversized PAGE back into 1..waypoints.Count, e.g. PAGE 7 with 5 waypoints
        // becomes 2; PAGE below 1 wraps around from the last, e.g. PAGE 0 becomes 5.
        while(PAGE > waypoints.Count)
        {
            PAGE = PAGE - waypoints.Count;
        }
        while(PAGE < 1)
        {
            PAGE = PAGE + waypoints.Count;
        }
        // Puts the dolly 10 units left of and 20 behind the current waypoint.
        dolly.transform.position = waypoints[PAGE-1].transform.position + new Vector3(-10, 0, -20);





        // ShowSlide runs one frame later, through Begin.
        StartCoroutine(Begin());

        timeline_fromDate = SuperTicksToDateString(timeline_from, units);
        timeline_tillDate = SuperTicksToDateString(timeline_till, units);

        DrawHud();
        menu.Resize();

        //focus - default behavior
        followTer.follow = true;
    }

   /// <summary>
   /// Moves a tick value to a unit boundary for the timeline bounds: dir 1 pushes it earlier and
   /// dir -1 later, with BC values mirrored so that earlier means a larger magnitude. Values within
   /// one unit of DateTime's limits, and units with no branch here such as tic, come back
   /// unchanged. Example: for "yea", a 1987 value becomes 1986 with dir 1 and 1988 with dir -1.
   /// </summary>
   public long RoundSuperTicks(long t, string units, int dir)
   {
        int sign = 1;//basically a negative year is the same calendar BCE/CE or CE/BCE so we invert 
        if(t < 0L)
        {
            sign = -1;
        }
        t = t * sign; //deal with positive numbers then convert back in the return statement
        if(units == "sec")
        {
            

            if(t > (new DateTime(1L)).AddSeconds(1d).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddSeconds(-1d)).Ticks)
                {
                    DateTime r = new DateTime(t);
                    // -sign*dir: a CE start (sign 1, dir 1) loses a second, while a BC start (sign
                    // -1) gains one in magnitude, which is also earlier once the sign is restored.
                    r = r.AddSeconds(-sign*dir);
                
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "min")
        {
            if(t > (new DateTime(1L)).AddMinutes(1d).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddMinutes(-1d)).Ticks)
                {
                    DateTime r = new DateTime(t);
                    r = r.AddMinutes(-sign*dir);
                
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "hou")
        {
            if(t > (new DateTime(1L)).AddHours(1d).Ticks)
            {
               
                if(t < (System.DateTime.MaxValue.AddHours(-1d)).Ticks)
                {
                    DateTime r = new DateTime(t);
                    r = r.AddHours(-sign*dir);
                
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "day")
        {
            if(t > (new DateTime(1L)).AddDays(1d).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddDays(-1d)).Ticks)
                {
                    DateTime r = new DateTime(t);
                    r = r.AddDays(-sign*dir);
                
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "mon")
        {
            if(t > (new DateTime(1L)).AddMonths(1).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddMonths(-1)).Ticks)
                {
                    DateTime r = new DateTime(t);
                    r = r.AddMonths(-sign*dir);
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "yea")
        {
            if(t > (new DateTime(1L)).AddYears(1).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddYears(-1)).Ticks)
                {
                    int years=1;
                    if(-sign*years != 0)
                    {
                        DateTime r = new DateTime(t);
                        r = r.AddYears(-sign*years*dir);
                        t=r.Ticks;
                    }
                }
            }
            
        }
        if(units == "dec")
        {
            if(t > (new DateTime(1L)).AddYears(10).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddYears(-10)).Ticks)
                {
                    int a = 10; //this rounds odd nonzero years to a decade last digit of zero
                    // Adding a before formatting keeps the digit count stable; the trailing digits
                    // of the year become the number of years to shift, e.g. year 1987 gives
                    // "1997", last digit 7, so a start moves back 7 years to 1980 and an end forward 3
                    // years to 1990.
                    string decadeString = (a+(new DateTime(t).Year)).ToString();
                    int decadeLastDigit = int.Parse( decadeString.Substring((new DateTime(t).Year).ToString().Length-1) );
                    DateTime r = new DateTime(t);
                    // -sign*dir > 0 means a CE end or a BC start, both of which grow in magnitude
                    // to the next boundary; (a - d) % a is 0 on a boundary, e.g. 1990 gives d 0
                    // and stays 1990 either way.
                    r = r.AddYears(-sign*dir > 0 ? (a-decadeLastDigit)%a : -decadeLastDigit);
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "cen")
        {
            if(t > (new DateTime(1L)).AddYears(100).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddYears(-100)).Ticks)
                {
                    int a = 100;
                    string centuryString = (a+(new DateTime(t).Year)).ToString();
                    // Same as the decade case with two trailing digits, e.g. year 1987 gives
                    // "2087", "87", so a start moves back 87 years to 1900 and an end forward 13 to 2000.
                    int centuryLastDigit = int.Parse( centuryString.Substring((new DateTime(t).Year).ToString().Length-2)); //takes 2 digit numbers
                    DateTime r = new DateTime(t);
                    r = r.AddYears(-sign*dir > 0 ? (a-centuryLastDigit)%a : -centuryLastDigit);
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "mil")
        {
            if(t > (new DateTime(1L)).AddYears(1000).Ticks)
            {
                if(t < (System.DateTime.MaxValue.AddYears(-1000)).Ticks)
                {
                    int a = 1000;
                    string milleniumString = (a+(new DateTime(t).Year)).ToString();
                    // Three trailing digits, e.g. year 1987 gives "2987", "987", so a start moves
                    // back 987 years to 1000, and an end forward 13 years to 2000.
                    int milleniumLastDigit = int.Parse(milleniumString.Substring((new DateTime(t).Year).ToString().Length-3)); //takes 3 digit numbers
                    DateTime r = new DateTime(t);
                    r = r.AddYears(-sign*dir > 0 ? (a-milleniumLastDigit)%a : -milleniumLastDigit);
                    t=r.Ticks;
                }
            }
            
        }
        if(units == "eon")
        {
            // An eon is longer than half the DateTime range, so no bound is an eon away from both
            // limits and an eon bound is left as it is (DateTime cannot hold year 10001 to test it).
            if(t > 10000L * 365 * TimeSpan.TicksPerDay)
            {
                if(t < System.DateTime.MaxValue.Ticks - 10000L * 365 * TimeSpan.TicksPerDay)
                {
                    int a = 10000;
                    string eonString = (a+(new DateTime(t).Year)).ToString();
                    int eonLastDigit = int.Parse(eonString.Substring((new DateTime(t).Year).ToString().Length-4)); //takes 4 digit numbers
                    DateTime r = new DateTime(t);
                    r = r.AddYears(-sign*eonLastDigit*dir);
                    t=r.Ticks;
                }
            }
            
        }
        return sign * t;
   }

    /// <summary>
    /// With autoTour on, a finished slide advances just as a Space press would.
    /// </summary>
    public void SlideFinished(GameObject who)
    {
        if(autoTour)
        {
            onNxtClick();
        }
    }

    /// <summary>
    /// Repaints the HUD strip, rebuilds both grid line sets (HUD captions and world markers on the
    /// terrain), then draws a histogram of slide counts per pixel column. It returns early with no
    /// change when units is empty or nothing was placed. It also returns part way, after removing
    /// old lines and adding some new ones, once either grid loop passes 500 lines; then hudRawImage
    /// keeps its old texture.
    /// </summary>
    public void DrawHud()
    {

        if(units == "")
        {
            return;
        }
        if(waypoints.Count < 1)
        {
            return;
        }
        if (slides.Count < 1)
        {
            return;
        }

        //REMOVE GRID LINES (OLD ONES)
        for(int i = 0; i < hud.gridTray.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay
            // stable during this loop.
            GameObject.Destroy(hud.gridTray.GetChild(i).gameObject);
        }

        //REMOVE GRID LINES (OLD ONES)
        for(int i = 0; i < WorldGridTray.childCount; i++)
        {
            GameObject.Destroy(WorldGridTray.GetChild(i).gameObject);
        }

        Color bgColor= new Color(.1f, .1f, .2f);
        Color bgErrorColor = new Color(.2f, .1f, .1f);
        Color gridLine = Color.gray;
        Color waypt = Color.green;

        //New 2d Texture
        Texture2D t = new Texture2D(Screen.width, (int)hud.GetComponent<RectTransform>().sizeDelta.y);
        Texture2D tp = new Texture2D(t.width, t.height, TextureFormat.ARGB32, false);
        // Every pixel starts as bgErrorColor; only the BC columns painted next and the grid and
        // histogram pixels change it.
        Color[] resetColorArray = Enumerable.Repeat(bgErrorColor, t.width * t.height).ToArray();
        tp.SetPixels(resetColorArray);


        //uncertainty times
        int tallest = 1;
        // shim shifts ticks so timeline_from maps to 0, or to 1 when the start is at or below 0;
        // error_nA is the HUD width share of the BC part. Example: width 1000, timeline_from -250
        // and till 750 give shim 251 and error_nA 251, so columns 0 to 250 get bgColor. A positive
        // timeline_from makes error_nA negative and paints nothing.
        long shim = -timeline_from;
        if(timeline_from < 1L)
        {
            shim = -(timeline_from-1L);
        }
        int error_nA = (int)( (float)(shim) / timeline_range * t.width );
        for(int j=0; j < Mathf.Min(error_nA, t.width); j++)
        {
            for(int k=0; k<t.height; k++)
            {
                tp.SetPixel(j,k,bgColor);
                //time beginn
            }
        }

            // CE grid: walks from timeline_from, or from 0 when the start is BC, up to
            // timeline_till one unit at a time, adding a captioned HUD line and a world marker per
            // step.
            int i1 = 0;
            long timeline_from_range = 0L;
            if(timeline_from > 0L)
            {
                timeline_from_range = timeline_from;//this allows buffer so that the current date is not flush left when wokring it out
            }



            while(timeline_from_range <= timeline_till)
            {
            
                i1++;
                if(i1 >500)
                {
                    return;
                }
            
                //seconds increase at gridLineSecondTicks, then decades, millennia, & eons by so many ticks
                int gridLineXposition = (int)( ((float)timeline_from_range/timeline_till) * (t.width - error_nA));
                string caption = SuperTicksToDateString(timeline_from_range, units); 

                GameObject g =  Instantiate(hud.GridLine, hud.gridTray);
                g.GetComponent<RectTransform>().anchoredPosition = new Vector2(gridLineXposition+error_nA,0f);

                g.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = caption;
                //draw hud
                for(int j=0; j < t.height; j++)//vertical bar in grid
                {
                    tp.SetPixel( gridLineXposition+error_nA, j, gridLine);
                }

                    ////////////GRID WORLD IN TERRAIN
                    long gridTicks1 = timeline_from_range + shim;
                    // gridTicks1 equals the tick minus timeline_from when timeline_from is
                    // positive, matching the slide z formula in CreateTimeline, so world markers
                    // line up with the obelisks.
                    float Z1 = (float)(gridTicks1) * myTerra.terrainData.size.y*.5f/ timeline_range;
                    Z1 +=  ( myTerra.transform.position.z )*.5f;
                    float T1 = myTerra.SampleHeight(new Vector3(0, 0, Z1));

                    GameObject g1 =  Instantiate(WorldGridPrefab, new Vector3(0, T1, Z1), Quaternion.identity, WorldGridTray);
                    g1.name = caption;
                    g1.GetComponent<ObeliskDistanceMarker>().dolly = dolly;
                    g1.GetComponent<ObeliskDistanceMarker>().SetName(caption, gridTicks1);




                //go forward one unit 
                if(units=="eon")
                {
                    //if too close to bottom to add eon, move to start unit
                    if((new DateTime(timeline_from_range)).Year + 10000 <= 9999 )
                    {

                        // Year + 10000 can never be at most 9999, since Year is at least 1, so eon
                        // steps always add the fixed tick count below.
                        int z=10000;
                        if((new DateTime(timeline_from_range)).Year == 1 )
                        {
                            z=9999;
                        }
                        DateTime t1 = new DateTime(timeline_from_range);
                        t1=t1.AddYears(z);
                        timeline_from_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_from_range += 3153600009333637120L;
                    }
                }
                // For mil, cen and dec the step uses AddYears while the result stays within year
                // 9999. From year 1 it adds one year less, so later steps land on round years,
                // e.g. 1, 10, 20 for dec. Past that limit a fixed tick count is added instead.
                if(units=="mil")
                {
                    if((new DateTime(timeline_from_range)).Year + 1000 <= 9999 )
                    {

                        int z=1000;
                        if((new DateTime(timeline_from_range)).Year == 1 )
                        {z=999;}
                        DateTime t1 = new DateTime(timeline_from_range);
                        t1=t1.AddYears(z);
                        timeline_from_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_from_range += 315360000933363712L;
                    }
                }
                if(units=="cen")
                {

                    if((new DateTime(timeline_from_range)).Year + 100 <= 9999 )
                    {

                        int z=100;
                        if((new DateTime(timeline_from_range)).Year == 1 )
                        {
                            z=99;
                        }
                        DateTime t1 = new DateTime(timeline_from_range);
                        t1=t1.AddYears(z);
                        timeline_from_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_from_range += 31536001381826560L;
                    }
                }
                if(units=="dec")
                {
                    if((new DateTime(timeline_from_range)).Year + 10 <= 9999 )
                    {

                        int z=10;
                        if((new DateTime(timeline_from_range)).Year == 1 )
                        {
                            z=9;
                        }
                        DateTime t1 = new DateTime(timeline_from_range);
                        t1=t1.AddYears(z);
                        timeline_from_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_from_range += 3153600138182656L;
                    }
                }
                // These steps use DateTime arithmetic, which throws if the result passes
                // DateTime's maximum.
                if(units=="yea")
                {
                    DateTime t1 = new DateTime(timeline_from_range);
                    t1=t1.AddYears(1);
                    timeline_from_range = t1.Ticks;
                }
                if(units=="mon")
                {
                    DateTime t1 = new DateTime(timeline_from_range);
                    t1=t1.AddMonths(1);
                    timeline_from_range = t1.Ticks;
                }
                if(units=="day")
                {
                    DateTime t1 = new DateTime(timeline_from_range);
                    t1=t1.AddDays(1);
                    timeline_from_range = t1.Ticks;
                }
                if(units=="hou")
                {
                    DateTime t1 = new DateTime(timeline_from_range);
                    t1=t1.AddHours(1);
                    timeline_from_range = t1.Ticks;
                }
                if(units=="min")
                {
                    DateTime t1 = new DateTime(timeline_from_range);
                    t1=t1.AddMinutes(1);
                    timeline_from_range = t1.Ticks;
                }
                if(units=="sec")
                {
                    DateTime t1 = new DateTime(timeline_from_range);
                    t1=t1.AddSeconds(1);
                    timeline_from_range = t1.Ticks;
                }
                if(units=="tic")
                {
                    DateTime t1 = new DateTime(timeline_from_range);
                    t1=t1.AddTicks(1);
                    timeline_from_range = t1.Ticks;
                }


            }


            // BC grid: walks magnitudes from 0 up to -timeline_from with the same unit steps,
            // drawing lines leftward from column error_nA and captioning them with the negated
            // tick. With a positive timeline_from the bound is negative and no line is drawn.
            int j1 = 0;
            long timeline_bc_range = 0L ;
            while(timeline_bc_range <= -timeline_from)
            {
            
                j1++;
                if(j1 >500)
                {
                    return;
                }
            
                //seconds increase at gridLineSecondTicks, then decades, millennia, & eons by so many ticks
                int gridLineXposition = (int)( ((float)timeline_bc_range/-timeline_from) * error_nA);
                string caption = SuperTicksToDateString(-timeline_bc_range, units); 
                GameObject g = Instantiate(hud.GridLine, hud.gridTray);
                g.GetComponent<RectTransform>().anchoredPosition = new Vector2(error_nA-gridLineXposition,0f);

                g.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = caption;
                //draw hud
                for(int j=0; j < t.height; j++)//vertical bar in grid
                {
                    tp.SetPixel( error_nA-gridLineXposition, j, gridLine);
                }


                    ////////////GRID WORLD IN TERRAIN
                    long gridTicks2 = shim - timeline_bc_range;
                    // gridTicks2 is shim minus the magnitude, so magnitude 0 lands where tick 0
                    // lands on the CE side.
                    float Z2 = (float)(gridTicks2) * myTerra.terrainData.size.y*.5f/ timeline_range;
                    Z2 +=  ( myTerra.transform.position.z )*.5f;
                    float T2 = myTerra.SampleHeight(new Vector3(0, 0, Z2));

                    GameObject g2 =  Instantiate(WorldGridPrefab, new Vector3(0, T2, Z2), Quaternion.identity, WorldGridTray);
                    g2.name = caption;
                    g2.GetComponent<ObeliskDistanceMarker>().dolly = dolly;
                    g2.GetComponent<ObeliskDistanceMarker>().SetName(caption, gridTicks2);


                //go forward one unit 
                if(units=="eon")
                {
                    //if too close to bottom to add eon, move to start unit
                    if((new DateTime(timeline_bc_range)).Year + 10000 <= 9999 )
                    {

                        int z=10000;
                        if((new DateTime(timeline_bc_range)).Year == 1 )
                        {
                            z=9999;
                        }
                        DateTime t1 = new DateTime(timeline_bc_range);
                        t1=t1.AddYears(z);
                        timeline_bc_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_bc_range += 3153600009333637120L;
                    }
                }
                if(units=="mil")
                {
                    if((new DateTime(timeline_bc_range)).Year + 1000 <= 9999 )
                    {

                        int z=1000;
                        if((new DateTime(timeline_bc_range)).Year == 1 )
                        {z=999;}
                        DateTime t1 = new DateTime(timeline_bc_range);
                        t1=t1.AddYears(z);
                        timeline_bc_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_bc_range += 315360000933363712L;
                    }
                }
                if(units=="cen")
                {

                    if((new DateTime(timeline_bc_range)).Year + 100 <= 9999 )
                    {

                        int z=100;
                        if((new DateTime(timeline_bc_range)).Year == 1 )
                        {
                            z=99;
                        }
                        DateTime t1 = new DateTime(timeline_bc_range);
                        t1=t1.AddYears(z);
                        timeline_bc_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_bc_range += 31536001381826560L;
                    }
                }
                if(units=="dec")
                {
                    if((new DateTime(timeline_bc_range)).Year + 10 <= 9999 )
                    {

                        int z=10;
                        if((new DateTime(timeline_bc_range)).Year == 1 )
                        {
                            z=9;
                        }
                        DateTime t1 = new DateTime(timeline_bc_range);
                        t1=t1.AddYears(z);
                        timeline_bc_range = t1.Ticks;

                    }
                    else
                    {
                        timeline_bc_range += 3153600138182656L;
                    }
                }
                if(units=="yea")
                {
                    DateTime t1 = new DateTime(timeline_bc_range);
                    t1=t1.AddYears(1);
                    timeline_bc_range = t1.Ticks;
                }
                if(units=="mon")
                {
                    DateTime t1 = new DateTime(timeline_bc_range);
                    t1=t1.AddMonths(1);
                    timeline_bc_range = t1.Ticks;
                }
                if(units=="day")
                {
                    DateTime t1 = new DateTime(timeline_bc_range);
                    t1=t1.AddDays(1);
                    timeline_bc_range = t1.Ticks;
                }
                if(units=="hou")
                {
                    DateTime t1 = new DateTime(timeline_bc_range);
                    t1=t1.AddHours(1);
                    timeline_bc_range = t1.Ticks;
                }
                if(units=="min")
                {
                    DateTime t1 = new DateTime(timeline_bc_range);
                    t1=t1.AddMinutes(1);
                    timeline_bc_range = t1.Ticks;
                }
                if(units=="sec")
                {
                    DateTime t1 = new DateTime(timeline_bc_range);
                    t1=t1.AddSeconds(1);
                    timeline_bc_range = t1.Ticks;
                }
                if(units=="tic")
                {
                    DateTime t1 = new DateTime(timeline_bc_range);
                    t1=t1.AddTicks(1);
                    timeline_bc_range = t1.Ticks;
                }


            }

            //find the tallest grid width
            for(int j=0; j < t.width; j++)
            {
                //	find what the time is then
                long ticks = j*(timeline_range / t.width) + timeline_from;//ticks at that point
                // Column j covers timeline_range / width ticks from its left edge, e.g. 2 ticks
                // per column for a 1000-tick range on 500 columns. This first pass counts only
                // slides strictly inside a column; tallest starts at 1, so height below never
                // divides by zero.
                long ticks2 = ticks + (timeline_range / t.width) ;//ticks some point to the right
                int a=0;
                for(int k=0; k < slides.Count; k++)
                {
                    long ticksHere = 0L;
                    long.TryParse(slides[k].SelectSingleNode("when/ticks").InnerText, out ticksHere);
                    if(ticksHere > ticks && ticksHere < ticks2)
                    {
                        //	count slides that overlap those ticks
                        a++;
                    } 
                }
                if(a > tallest)
                {
                    tallest = a;
                }
            }

            // Pixels per slide, so the tallest column fills the HUD height.
            float height = ((float)(t.height) / tallest);
            //repeat and set it correspondingly to find actual ticks
            for(int j=0; j < t.width; j++)
            {
                //	find what the time is then
                long ticks = j*(timeline_range / t.width) + timeline_from;//ticks at that point
                long ticks2 = ticks + (timeline_range / t.width) ;//ticks some point to the right
                int a=0;
                for(int k=0; k < slides.Count; k++)
                {
                    long ticksHere = 0L;
                    long.TryParse(slides[k].SelectSingleNode("when/ticks").InnerText, out ticksHere);
                    // This pass also counts slides on a column's left edge, so a column's count
                    // can exceed tallest; each bar is painted three pixels wide.
                    if(ticksHere >= ticks && ticksHere < ticks2)
                    {
                        //	count slides that overlap those ticks
                        a++;
                    } 
                }
                int b = (int)(a*height);
                for(int k=0; k < b; k++)
                {
                    tp.SetPixel(j,k,waypt);
                    if(j-1>0){tp.SetPixel(j-1,k,waypt);}
                    if(j+1<t.width){tp.SetPixel(j+1,k,waypt);}
                }
            }


        // Apply uploads the pixel changes; the previous HUD texture is destroyed before the new
        // one takes its place.
        tp.Apply();
        Destroy(t);
        Destroy(hudRawImage.texture);
        hudRawImage.texture = tp;
        hudRawImage.enabled = true;
    }

    /// <summary>
    /// Formats ticks as a label at the granularity of units, showing negative ticks by magnitude,
    /// with "CE" or "BC" on year-level labels. "short" and "long" give full date and time strings.
    /// Any other value, including empty, falls back to year plus era.
    /// </summary>
    public string SuperTicksToDateString(long ticks, string units)
    {
        string[] months = "Jan,Feb,Mar,Apr,May,Jun,Jul,Aug,Sep,Oct,Nov,Dec".Split(",");
        string[] monthSuffix = "st,nd,rd,th,th,th,th,th,th,th,th,th,th,th,th,th,th,th,th,th,st,nd,rd,th,th,th,th,th,th,th,st,nd".Split(",");
        
        int sign = 1;//basically a negative year is the same calendar BCE/CE or CE/BCE so we invert 
        if(ticks < 0L)
        {
            sign = -1;
        }
        string era = "CE";
        if(sign<0){era="BC";}

        // Magnitudes beyond DateTime's range return "9999" plus the era rather than building a
        // DateTime.
        if(ticks*sign > DateTime.MaxValue.Ticks)
        {
            return  "9999"+era ;
        }
        if(units =="short")
        {
            return new DateTime(ticks*sign).ToShortDateString() + era + " " + new DateTime(ticks*sign).ToShortTimeString();
        }
        if(units =="long")
        {
            return new DateTime(ticks*sign).ToLongDateString() + era + " " + new DateTime(ticks*sign).ToLongTimeString();
        }


        if(units =="eon")
        {
            // eon, mil, cen, dec and yea share one format, the year of the magnitude plus era,
            // e.g. "1987CE".
            return new DateTime(ticks*sign).Year.ToString() + era;
        }
        if(units =="mil")
        {
            return new DateTime(ticks*sign).Year.ToString() + era;
        }
        if(units =="cen")
        {
            return new DateTime(ticks*sign).Year.ToString() + era;
        }
        if(units =="dec")
        {
            return new DateTime(ticks*sign).Year.ToString() + era;
        }
        if(units =="yea")
        {
            return new DateTime(ticks*sign).Year.ToString() + era;
        }
         
        if(units =="mon")
        {
            // Adding 1000 keeps at least two digits: year 1987 gives "2987", then "87", shown as
            // "'87/Jan"; year 5 gives "1005", then "05".
            string year2 = (1000+new DateTime(ticks*sign).Year).ToString();
            year2 = year2.Substring(year2.Length-2);
            return "'"+year2 + "/" + months[new DateTime(ticks*sign).Month-1];
        }
        if(units =="day")
        {
            // Example: the first of March gives "Mar 1st"; the suffix is looked up at day minus
            // one.
            return months[new DateTime(ticks*sign).Month-1] + " " + new DateTime(ticks*sign).Day.ToString() + monthSuffix[new DateTime(ticks*sign).Day-1];
        }
        if(units =="hou")
        {
            return new DateTime(ticks*sign).Hour.ToString() + "h:00m";
        }
        // Values are not zero-padded, so 14:05 shows as "14h:5m"; hou always shows "00m".
        if(units =="min")
        {
            return new DateTime(ticks*sign).Hour.ToString() + "h:" + new DateTime(ticks*sign).Minute.ToString() + "m";

        }
        if(units =="sec")
        {
            return new DateTime(ticks*sign).Minute.ToString() + "m:" + new DateTime(ticks*sign).Second.ToString() + "s";
        }
        if(units =="tic")
        {
            return new DateTime(ticks*sign).Ticks.ToString() + "t";
        }
        return new DateTime(ticks*sign).Year.ToString()+ era;

    }

    /// <summary>
    /// Moves the HUD "you are here" marker to match a world z position, updates its caption, and
    /// enables only the map markers of slides at or before the cursor's time.
    /// </summary>
    public void SetHudCursor(Vector3 position)
    {
        if(units == "")
        {
            return;
        }
        if(waypoints.Count < 1)
        {
            return;
        }
        if (slides.Count < 1)
        {
            return;
        }

        //turn obelisks on/off based on check line
        float percent = (position.z + myTerra.terrainData.heightmapResolution)/(2*myTerra.terrainData.heightmapResolution);
        // Maps z from -heightmapResolution..heightmapResolution to 0..1 of the screen width; the
        // time estimate below takes the same share of the rounded bounds.
        hud.YouAreHereRectTransform.anchoredPosition = new Vector2(percent*Screen.width,hud.YouAreHereRectTransform.anchoredPosition.y);
        long newTicks = (long)(percent * (timeline_till - timeline_from) + timeline_from);

        long compareTicks = 0L; //day offset 

        hud.YouAreHereText.text = "Slide "+ PAGE.ToString() +" of " +waypoints.Count.ToString() + " - "+SuperTicksToDateString(newTicks,units);

        for(int i = 0; i < waypoints.Count;i++)
        {
            long ticks = waypoints[i].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().ticks;
            OnlineMapsMarker m1 = waypoints[i].GetComponent<Obelisk>().Slider.GetComponent<SlideController>().omMarker2d;
            // With compareTicks 0, a marker is on exactly when its slide's ticks are at or before
            // the cursor time.
            if(ticks <= newTicks + compareTicks)
            {
                m1.enabled = true;
            }
            else
            {
                m1.enabled = false;
            }
            
        }

        // The child label moves left by the same share of its own width, so at the right edge it
        // sits wholly left of the cursor.
        percent = percent*(-hud.YouAreHereRectTransform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x);
        
        hud.YouAreHereRectTransform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(percent, hud.YouAreHereRectTransform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y);
   }

    /// <summary>
    /// Returns the text between the first &lt;name&gt; and the last &lt;/name&gt; in style, e.g.
    /// getStyle("sky", "&lt;sky&gt;a&lt;/sky&gt;") gives "a".
    /// </summary>
    public string getStyle(string name, string style)
    {
        string s0 = "<"+name+">";
        int start = style.IndexOf(s0) + s0.Length;
        int end = style.LastIndexOf("</"+name+">");


        return style.Substring(start, end - start);
    }


    /// <summary>
    /// Levels a square of heightmap samples around a world point to their mean height, so an
    /// obelisk placed there stands on flat ground.
    /// </summary>
    void Excavate(Vector3 point)
    {
        // Converts the point to a 0..1 share of the terrain size and then to heightmap indices,
        // with the heightmap y index taken from z. With the terrain at x -1026 and 2052 wide,
        // point x 0 lands on the middle heightmap column.
        Vector3 a = point - myTerra.gameObject.transform.position;
        Vector3 b;
        b.x = a.x / myTerra.terrainData.size.x;
        b.y = a.y / myTerra.terrainData.size.y;
        b.z = a.z / myTerra.terrainData.size.z;

        int x = (int)(b.x * myTerra.terrainData.heightmapResolution);
        int y = (int)(b.z * myTerra.terrainData.heightmapResolution);

        const int areaSize= 12;
        int s = areaSize;
        // Near the low z edge the patch shrinks to 2y, e.g. y 4 gives an 8-sample patch starting
        // at row 0, so the block's start index is not below 0.
        if(areaSize/2 > y)
        {
            s = y * 2;
        }

        // Replaced below by the patch average.
        float yVal = myTerra.SampleHeight(new Vector3(x, 0, y));

        int midPoint = s/2;//8/2 = 4
        // GetHeights takes x then y offsets and returns an array indexed [y, x]; every sample in
        // the s by s block is averaged and the mean written back.
        float[,] heights = myTerra.terrainData.GetHeights(x-(midPoint), y-(midPoint), s, s);
        float total = 0;
        int count = 0;
        for(int j=0;j<s;j++)
        {
            for(int k=0;k<s;k++)
            {
                total+=heights[j,k];
                count++;
            }
        }
        yVal = total/count;

        for(int j=0;j<s;j++)
        {
            for(int k=0;k<s;k++)
            {
                heights[j,k] = yVal;
            }
        }

        myTerra.terrainData.SetHeights(x-midPoint, y-midPoint, heights);
    }

    /// <summary>
    /// Waits one frame, then shows the current slide.
    /// </summary>
    IEnumerator Begin()
    {

        //load up 
        yield return null;
        ShowSlide();
    }
    /// <summary>
    /// Shows waypoints[PAGE-1]: sets ID from slide_order, sends the follow target the waypoint's
    /// position, map coordinates and zoom, and has the editor load slides[ID]. PAGE must lie in
    /// 1..waypoints.Count.
    /// </summary>
    public void ShowSlide()
    {
        Debug.Log("PAGE:"+PAGE.ToString() + " ID="+ ID.ToString());
        GameObject waypoint = waypoints[PAGE-1];

        ID = slide_order[PAGE-1];

        //3d sphere of earth in sky COMES ALIVE
        followTer.SetDestination( waypoints[PAGE-1].transform.position, waypoint);//for footsteps
        followTer.SetDestinationCoordinates(waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().lonlat);
        followTer.SetDestinationZoom(waypoint.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().zoom);

        editor.LoadSlide(ID, slides[ID], PAGE);
        ShownCnt ++;
    }

    /// <summary>
    /// Example: on page 5 of 5, PAGE becomes 6 and wraps to 1. With one waypoint or none, nothing
    /// happens.
    /// </summary>
    public void onNxtClick()
    {
        Debug.Log("onNxtClick"+waypoints.Count.ToString());
        if(waypoints.Count <= 1) //zero is error branch
        {
            return;
        }



        PAGE++;
        while(PAGE > waypoints.Count)
        {
            PAGE = PAGE - waypoints.Count;
        }

        ShowSlide();



    }

    /// <summary>
    /// Example: on page 1 of 5, PAGE becomes 0 and wraps to 5. With one waypoint or none, nothing
    /// happens.
    /// </summary>
    public void onPrvClick()
    {
        Debug.Log("onPrvClick"+waypoints.Count.ToString());
        if(waypoints.Count <= 1) //zero is error branch
        {
            return;
        }



        PAGE--;
        while(PAGE < 1)
        {
            PAGE = PAGE + waypoints.Count;
        }


        ShowSlide();
    }
}
