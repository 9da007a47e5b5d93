/*
 * Builds one slide from XML nodes assigned before Start: title and caption text, a background that
 * is an image, a video or an mp3, and two image layers in front of it, each with optional scale,
 * position and color attributes. The extension of the background URL picks the loading coroutine,
 * and shared flags (bg_loaded, waiting_to_play, isOpen, isFinished) tie loading, playback and
 * progress tracking together. Start also applies two style strings in turn, a default and then the
 * slide's own, which can swap layer shaders and set the Rainmaker component's style. ShowSlide and
 * HideSlide move the slide and its layers with SlideTranslate coroutines, whose end starts or
 * pauses media, and in auto tour mode a finished, still open slide is reported to the
 * CanvasNavManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.Networking;
using TMPro;
using System;
using System.Xml;
using System.IO;

/// <summary>
/// Start reads the XML node fields and the style strings, so they must be set before it runs.
/// </summary>
public class SlideController : MonoBehaviour {
    public GameObject assets;

    public bool is_video = false;
    public bool is_image = false;


    public Light pLight;
    public AudioSource aSource;
    public VideoPlayer vPlayer;


    public GameObject Rainmaker;
    public GameObject ShadowTray;

    public Renderer bgRenderer;
    public Renderer fgRenderer;
    public Renderer fg2Renderer;

    public GameObject textObject;
    public GameObject textObject2;
    public GameObject captionPlane;
    public GameObject caption;

    /// <summary>
    /// Set to (0, -6, 0) in Start; ShowSlide moves the whole slide from here up by 12 to (0, 6, 0),
    /// and HideSlide brings it back.
    /// </summary>
    public Vector3 origin_transform;
    /// <summary>
    /// Resting local positions are captured in Start after the XML setters have run; the layer
    /// animations move out from and back to these.
    /// </summary>
    Vector3 origin_fg;
    Vector3 origin_fg2;
    Vector3 origin_to2;
    Vector3 origin_bp2;

    //Globals
    public long ticks;
    public int uid;
    public string title;
    public string bg_url;
    public string fg_url;
    public string fg2_url;
    public string style;
    public string styleDefault;

    //Implied Globals
    public bool bg_loaded = false;
    public bool fg_loaded = false;
    public bool fg2_loaded = false;
    /// <summary>
    /// Checked by the load coroutines, so a Play request made before media finished loading can
    /// start playback once it has; PlayVideoCoroutine clears it.
    /// </summary>
    public bool waiting_to_play = false;
    /// <summary>
    /// True between ShowSlide and HideSlide; it decides whether loaded foreground layers become
    /// visible and whether WaitForFinishCoroutine reports to nav.
    /// </summary>
    public bool isOpen = false;
    /// <summary>
    /// Set by the video loop point, by WaitForVideoToPlay, by the still-slide timer or by
    /// HideSlide; any of these ends WaitForFinishCoroutine.
    /// </summary>
    public bool isFinished = false;

    //World Globals
    public Vector2 lonlat;
    public int zoom;

    //Canvas Nav
    public CanvasNavManager nav;

    //Markers
    public OnlineMapsMarker omMarker2d;

    //XmlData
    public XmlNode titleXml;
    public Color titleColor = Color.white;

    public Color backgroundColor = Color.black;

    public XmlNode bgXml;
    public Vector3 titleScale = Vector3.one;
    public Vector3 titlePosition = Vector3.zero;
    public Vector3 bgScale = Vector3.one;
    public Vector3 bgPosition = Vector3.zero;
    public Color bgColor = Color.black;
    public Color bgColor2 = Color.black;

    public XmlNode fgXml;
    public Vector3 fgScale = Vector3.one;
    public Vector3 fgPosition = Vector3.zero;
    public Color fgColor = Color.black;
    public Color fgColor2 = Color.black;

    public XmlNode fg2Xml;
    public Vector3 fg2Scale = Vector3.one;
    public Vector3 fg2Position = Vector3.zero;
    public Color fg2Color = Color.black;
    public Color fg2Color2 = Color.black;

    public XmlNode captionXml;
    public Vector2 captionScale = Vector2.one;
    public Vector2 captionPosition = Vector2.zero;
    /// <summary>
    /// Upper bound for the caption's font size, passed to TMP_Text.fontSizeMax.
    /// </summary>
    public float captionFontMax = 144;
    public Color captionFontColor = Color.white;
    public Color captionBackgroundColor = Color.black;

    //AutoTour
    public float progress = 0f;
    /// <summary>
    /// Multiplies the duration of the three layer animations in ShowSlide and HideSlide; the
    /// whole-slide move always takes 0.333 s.
    /// </summary>
    public float timeScale = 1.0f;
    /// <summary>
    /// Multiplies the z distance each layer travels: 0.399, 0.699 and 0.999 at scale 1.
    /// </summary>
    public float translateScale = 1.0f;
    /// <summary>
    /// Its parent object is the progress bar: hidden by Start and HideSlide, shown by Play, and
    /// stretched in x by UpdateProgress.
    /// </summary>
    public Renderer progressRenderer;

    //Caption
    public void SetCaption(string text) {
        // An empty string hides the caption object, yet the text below is still written.
        if(text == "") {
            caption.SetActive(false);
        } else {
            caption.SetActive(true);
        }
        textObject2.GetComponent<TMP_Text>().text = text;
    }
    public void SetCaptionScale(Vector2 inV) {
        captionScale = inV;
        // Scale is read as a percent of a 1920 by 1080 frame for the text box, and a tenth of that
        // for the backing object: (50, 20) gives a 960 by 216 box and a local scale of (96, 1,
        // 21.6).
        textObject2.GetComponent<RectTransform>().sizeDelta = new Vector2(1920.0f * captionScale.x * 0.01f, 1080.0f * captionScale.y* 0.01f);
        captionPlane.transform.localScale = new Vector3(1920.0f* captionScale.x * 0.001f, 1.0f, 1080.0f * captionScale.y * 0.001f);
    }
    public void SetCaptionPosition(Vector2 inV) {
        captionPosition = inV;
        // Text and backing get the same x and y so they stay aligned; the backing keeps its own z.
        textObject2.GetComponent<RectTransform>().anchoredPosition = new Vector2(captionPosition.x, captionPosition.y);
        captionPlane.transform.localPosition = new Vector3(captionPosition.x, captionPosition.y, captionPlane.transform.localPosition.z);
    }
    public void SetCaptionFontMax(float inV) {
        captionFontMax = inV;
        textObject2.GetComponent<TMP_Text>().fontSizeMax = captionFontMax;
    }
    public void SetCaptionFontColor(Color inV) {
        captionFontColor = inV;
        textObject2.GetComponent<TMP_Text>().faceColor = captionFontColor;
    }
    public void SetCaptionBackgroundColor(Color inV) {
        captionBackgroundColor = inV;
        captionPlane.GetComponent<MeshRenderer>().material.color = captionBackgroundColor;
    }
    /// <summary>
    /// Needs a non-null node. Its inner text becomes the caption, and each attribute that is
    /// present overrides one setting; absent attributes keep the current field value.
    /// </summary>
    public void SetCaptionXml(XmlNode inNode) {
        captionXml = inNode;

        SetCaption(captionXml.InnerText);

        if (captionXml.Attributes.GetNamedItem("scale") != null)
            SetCaptionScale(Common.StringToVector2(captionXml.Attributes.GetNamedItem("scale").Value));
        if (captionXml.Attributes.GetNamedItem("position") != null)
            SetCaptionPosition(Common.StringToVector2(captionXml.Attributes.GetNamedItem("position").Value));
        if (captionXml.Attributes.GetNamedItem("font-max") != null)
            SetCaptionFontMax(Common.StringToFloat(captionXml.Attributes.GetNamedItem("font-max").Value));
        if (captionXml.Attributes.GetNamedItem("font-color") != null)
            SetCaptionFontColor(Common.StringToColor(captionXml.Attributes.GetNamedItem("font-color").Value));
        if (captionXml.Attributes.GetNamedItem("background-color") != null)
            SetCaptionBackgroundColor(Common.StringToColor(captionXml.Attributes.GetNamedItem("background-color").Value));
    }

    //Title
    public void SetTitle(string text) {
        title = text;
        textObject.GetComponent<TMP_Text>().text = title;
    }
    public void SetTitleColor(Color inC) {
        titleColor = inC;
        textObject.GetComponent<TMP_Text>().color = titleColor;
    }
    public void SetTitleScale(Vector2 inV) {
        titleScale = inV;
        // Uses the same percent rule as the caption box: (100, 10) gives a 1920 by 108 box. The
        // Vector2 fills titleScale with z = 0.
        textObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1920.0f * titleScale.x* 0.01f, 1080.0f * titleScale.y*0.01f);
    }
    public void SetTitlePosition(Vector2 inV) {
        titlePosition = inV;
        // The Vector2 becomes a Vector3 with z = 0, so the title is moved to local z 0.
        textObject.transform.localPosition = titlePosition;
    }
    /// <summary>
    /// The text is set first, then the color, scale and position attributes, each only when
    /// present.
    /// </summary>
    public void SetTitleXml(XmlNode inNode) {
        titleXml = inNode;

        SetTitle(titleXml.InnerText);

        if (titleXml.Attributes.GetNamedItem("color") != null)
            SetTitleColor(Common.StringToColor(titleXml.Attributes.GetNamedItem("color").Value));
        if (titleXml.Attributes.GetNamedItem("scale") != null)
            SetTitleScale(Common.StringToVector2(titleXml.Attributes.GetNamedItem("scale").Value));
        if (titleXml.Attributes.GetNamedItem("position") != null)
            SetTitlePosition(Common.StringToVector2(titleXml.Attributes.GetNamedItem("position").Value));

    }
    
    //BG
    public void SetBgUrl(string text) {
        // Child 0 of the video player is switched off for every URL and switched back on below
        // only for an mp3.
        vPlayer.transform.GetChild(0).gameObject.SetActive(false);

        // Both media flags are reset so the new URL decides them afresh; the foreground setters
        // can set is_image again later.
        is_image = false;
        is_video = false;
        bg_url = text;
        // The extension is the text after the last dot, lowercased: "clips/Intro.MP4" gives "mp4".
        // A URL with no dot yields the whole string and matches nothing. An empty URL, or one
        // ending in a dot, yields "", which hides the background.
        string ext = bg_url.Split('.')[bg_url.Split('.').Length - 1].ToLower();

        if(ext == "")
            bgRenderer.gameObject.SetActive(false);
        else 
            bgRenderer.gameObject.SetActive(true);

        if (ext == "webp" ||
            ext == "jpg" ||
            ext == "png" ||
            ext == "gif" ||
            ext == "jpeg") {
            is_image = true;
            StartCoroutine(LoadBgImgCoroutine());
        } else if( ext == "mp4" ||
                    ext == "mov"  ) {
            is_video = true;
            StartCoroutine(LoadVideoCoroutine());
        } else if(ext == "mp3") {
            is_video = true;
            vPlayer.transform.GetChild(0).gameObject.SetActive(true);
            StartCoroutine(LoadMp3Coroutine());
        }
   }
    public void SetBgScale(Vector2 inV) {
        bgScale = inV;
        // Width and depth follow a 1.92 by 1.08 ratio times the scale: (1, 1) gives a local scale
        // of (1.92, 1, 1.08), and (2, 0.5) gives (3.84, 1, 0.54).
        bgRenderer.transform.localScale = new Vector3(1.92f * bgScale.x, 1.0f, 1.08f * bgScale.y);
    }
    public void SetBgPosition(Vector2 inV) {
        bgPosition = inV;
        // The Vector2 becomes a Vector3 with z = 0.
        bgRenderer.transform.localPosition = bgPosition;
    }
    public void SetBgColor(Color inC) {
        bgColor = inC;
        // Going through renderer.material gives this renderer its own material instance, so the
        // change does not reach other renderers sharing the material asset.
        bgRenderer.material.color = bgColor;

    }
    public void SetBgColor2(Color inC) {
        bgColor2 = inC;
        bgRenderer.material.SetColor("_EmissionColor", bgColor2);
    }
    /// <summary>
    /// The inner text is the background URL and is applied first, which starts its load; the scale,
    /// position, color and color2 attributes then override settings when present.
    /// </summary>
    public void SetBgXml(XmlNode inNode) {
        bgXml = inNode;

        SetBgUrl(bgXml.InnerText);

        if (bgXml.Attributes.GetNamedItem("scale") != null)
            SetBgScale(Common.StringToVector2(bgXml.Attributes.GetNamedItem("scale").Value));
        if (bgXml.Attributes.GetNamedItem("position") != null)
            SetBgPosition(Common.StringToVector2(bgXml.Attributes.GetNamedItem("position").Value));
        if (bgXml.Attributes.GetNamedItem("color") != null)
            SetBgColor(Common.StringToColor(bgXml.Attributes.GetNamedItem("color").Value));
        if (bgXml.Attributes.GetNamedItem("color2") != null)
            SetBgColor2(Common.StringToColor(bgXml.Attributes.GetNamedItem("color2").Value));
    }

    //FG
    public void SetFgUrl(string text) {
        fg_url = text;
        // Uses the same extension rule as SetBgUrl: an empty URL hides the layer, and only image
        // extensions start a load.
        string ext = fg_url.Split('.')[fg_url.Split('.').Length - 1].ToLower();

        if (ext == "")
            fgRenderer.gameObject.SetActive(false);
        else
            fgRenderer.gameObject.SetActive(true);

        if (ext == "webp" ||
            ext == "jpg" ||
            ext == "png" ||
            ext == "gif" ||
            ext == "jpeg")
        {
            // Sets the shared is_image flag even when the background is a video.
            is_image = true;
            StartCoroutine(LoadFgImgCoroutine());
        }
    }
    public void SetFgScale(Vector2 inV) {
        fgScale = inV;
        fgRenderer.transform.localScale = new Vector3(1.92f * fgScale.x, 1.0f, 1.08f * fgScale.y);
    }
    public void SetFgPosition(Vector2 inV) {
        fgPosition = inV;
        fgRenderer.transform.localPosition = fgPosition;
    }
    public void SetFgColor(Color inC) {
        fgColor = inC;
        fgRenderer.material.color = fgColor;
    }
    public void SetFgColor2(Color inC) {
        fgColor2 = inC;
        // Refreshes the environment lighting, then enables the material's _EMISSION keyword before
        // writing _EmissionColor.
        DynamicGI.UpdateEnvironment();
        fgRenderer.material.EnableKeyword("_EMISSION");
        fgRenderer.material.SetColor ("_EmissionColor", fgColor2);
    }
    public void SetFgXml(XmlNode inNode) {
        fgXml = inNode;

        // The URL is applied first, starting the load, then the optional scale, position, color
        // and color2 attributes.
        SetFgUrl(fgXml.InnerText);

        if (fgXml.Attributes.GetNamedItem("scale") != null)
            SetFgScale(Common.StringToVector2(fgXml.Attributes.GetNamedItem("scale").Value));
        if (fgXml.Attributes.GetNamedItem("position") != null)
            SetFgPosition(Common.StringToVector2(fgXml.Attributes.GetNamedItem("position").Value));
        if (fgXml.Attributes.GetNamedItem("color") != null)
            SetFgColor(Common.StringToColor(fgXml.Attributes.GetNamedItem("color").Value));
        if (fgXml.Attributes.GetNamedItem("color2") != null)
            SetFgColor2(Common.StringToColor(fgXml.Attributes.GetNamedItem("color2").Value));
    }

    //FG2
    public void SetFg2Url(string text) {
        fg2_url = text;
        // Uses the same extension rule as SetBgUrl; only image extensions start a load.
        string ext = fg2_url.Split('.')[fg2_url.Split('.').Length - 1].ToLower();

        if (ext == "")
            fg2Renderer.gameObject.SetActive(false);
        else
            fg2Renderer.gameObject.SetActive(true);

        if (ext == "webp" ||
           ext == "jpg" ||
           ext == "png" ||
           ext == "gif" ||
           ext == "jpeg")
        {
            is_image = true;
            StartCoroutine(LoadFg2ImgCoroutine());
        }
    }
    public void SetFg2Scale(Vector2 inV) {
        fg2Scale = inV;
        fg2Renderer.transform.localScale = new Vector3(1.92f * fg2Scale.x, 1.0f, 1.08f * fg2Scale.y);
    }
    public void SetFg2Position(Vector2 inV) {
        fg2Position = inV;
        fg2Renderer.transform.localPosition = fg2Position;
    }
    public void SetFg2Color(Color inC) {
        fg2Color = inC;
        fg2Renderer.material.color = fg2Color;
    }
    public void SetFg2Color2(Color inC) {
        fg2Color2= inC;
        fg2Renderer.material.SetColor("_EmissionColor", fg2Color2);
    }
    public void SetFg2Xml(XmlNode inNode) {
        fg2Xml = inNode;

        SetFg2Url(fg2Xml.InnerText);

        if (fg2Xml.Attributes.GetNamedItem("scale") != null)
            SetFg2Scale(Common.StringToVector2(fg2Xml.Attributes.GetNamedItem("scale").Value));
        if (fg2Xml.Attributes.GetNamedItem("position") != null)
            SetFg2Position(Common.StringToVector2(fg2Xml.Attributes.GetNamedItem("position").Value));
        if (fg2Xml.Attributes.GetNamedItem("color") != null)
            SetFg2Color(Common.StringToColor(fg2Xml.Attributes.GetNamedItem("color").Value));
        if (fg2Xml.Attributes.GetNamedItem("color2") != null)
            SetFg2Color2(Common.StringToColor(fg2Xml.Attributes.GetNamedItem("color2").Value));
    }

    /// <summary>
    /// The XML setters run first so that the positions they apply are the ones captured as
    /// animation origins below. All five XML nodes must be assigned beforehand, because each setter
    /// reads InnerText and Attributes. The load coroutines they start only resume after Start
    /// returns.
    /// </summary>
    void Start() {
        SetTitleXml(titleXml);
        SetCaptionXml(captionXml);
        SetBgXml(bgXml);
        SetFgXml(fgXml);
        SetFg2Xml(fg2Xml);

        origin_transform = new Vector3(0, -6f, 0);
        origin_fg = fgRenderer.transform.localPosition;
        origin_fg2 = fg2Renderer.transform.localPosition;
        origin_to2 = textObject2.transform.localPosition;
        // The caption's origin is taken from the caption plane's parent, and ShowSlide and
        // HideSlide move the caption object between this point and a point 0.999 units along z
        // from it.
        origin_bp2 = captionPlane.transform.parent.localPosition;

        // Yellow at half intensity before the slide is shown; SlideTranslate turns it white at
        // full intensity on arrival and red at half intensity on leaving.
        pLight.color = Color.yellow;
        pLight.intensity = 0.5f;

        // The default style is applied first and the slide's own style second, so a tag present in
        // both ends with the slide's value. Each shader swap copies the renderer's current shared
        // material, which the setters above already instanced through renderer.material, so their
        // colors are kept and only the shader changes.
        string defStyle = styleDefault;
        if (defStyle.Contains("<bg_shader>")) {
            Material newMat = new Material(bgRenderer.sharedMaterial);
            // The text between the tags is used as a shader name, for example
            // "<bg_shader>Unlit/Texture</bg_shader>" gives "Unlit/Texture".
            newMat.shader = Shader.Find(getStyle("bg_shader", defStyle));
            bgRenderer.sharedMaterial = newMat;
        }
        if (defStyle.Contains("<fg_shader>")) {
            Material newMat = new Material(fgRenderer.sharedMaterial);
            newMat.shader = Shader.Find(getStyle("fg_shader", defStyle));
            fgRenderer.sharedMaterial = newMat;
        }
        if (defStyle.Contains("<fg2_shader>")) {
            Material newMat = new Material(fg2Renderer.sharedMaterial);
            newMat.shader = Shader.Find(getStyle("fg2_shader", defStyle));
            fg2Renderer.sharedMaterial = newMat;
        }
        if (defStyle.Contains("<rainmaker>")) {
            Rainmaker.GetComponent<Rainmaker>().style = getStyle("rainmaker", defStyle);
        }

        string newStyle = style;
        if (newStyle.Contains("<bg_shader>")) {
            Material newMat = new Material(bgRenderer.sharedMaterial);
            newMat.shader = Shader.Find(getStyle("bg_shader", newStyle));
            bgRenderer.sharedMaterial = newMat;
        }
        if (newStyle.Contains("<fg_shader>")) {
            Material newMat = new Material(fgRenderer.sharedMaterial);
            newMat.shader = Shader.Find(getStyle("fg_shader", newStyle));
            fgRenderer.sharedMaterial = newMat;
        }
        if (newStyle.Contains("<fg2_shader>")) {
            Material newMat = new Material(fg2Renderer.sharedMaterial);
            newMat.shader = Shader.Find(getStyle("fg2_shader", newStyle));
            fg2Renderer.sharedMaterial = newMat;
        }
        if (newStyle.Contains("<rainmaker>")) {
            Rainmaker.GetComponent<Rainmaker>().style = getStyle("rainmaker", newStyle);
        }
        // The shadow tray, caption and progress bar start hidden; ShowSlide reveals the first two,
        // and Play reveals the progress bar.
        ShadowTray.SetActive(false);
        caption.SetActive(false);

        progressRenderer.transform.parent.gameObject.SetActive(false);
    }
    /// <summary>
    /// Returns the text between the first opening tag and the last closing tag. For
    /// "&lt;rainmaker&gt;heavy&lt;/rainmaker&gt;", the opening tag is 11 characters at index 0, so
    /// tagIndex is 11; the closing tag starts at 16, so the result is the 5 characters "heavy".
    /// Callers check Contains for the opening tag first.
    /// </summary>
    public string getStyle(string name, string style) {
        string tag = "<" + name + ">";
        int tagIndex = style.IndexOf(tag) + tag.Length;
        int tag2Index = style.LastIndexOf("</" + name + ">");
        return style.Substring(tagIndex, tag2Index - tagIndex);
    }
    /// <summary>
    /// Resets progress and the finished flag, makes the caption and all three layers visible, and
    /// starts four SlideTranslate coroutines at once.
    /// </summary>
    public void ShowSlide() {
        progress = 0;
        isFinished = false;
        caption.SetActive(true);
        bgRenderer.enabled = true;
        fgRenderer.enabled = true;
        fg2Renderer.enabled = true;

        // Reapplying the stored position puts the first foreground layer back at its configured
        // place, with z = 0, before it is animated.
        SetFgPosition(fgPosition);

        ShadowTray.SetActive(true);
        // Rainmaker is switched on only when the slide's own style names it; a tag found only in
        // the default style does not enable it here.
        if (style.Contains("<rainmaker>")) {
            Rainmaker.GetComponent<Rainmaker>().enabled = true;
        }

        isOpen = true; 
        // Direction 0 moves the whole slide from y -6 to y 6 in 0.333 s with no end action. The
        // three layer moves use direction 1, so each of them, on finishing, sets the light and
        // starts playback for media slides.
        StartCoroutine(SlideTranslate(0, transform, origin_transform, origin_transform + new Vector3(0f, 12, 0f), 0.333f));
        // Each layer moves toward negative local z by its own distance (0.399, 0.699 and 0.999
        // times translateScale) over 0.499 s times timeScale.
        StartCoroutine(SlideTranslate(1, fgRenderer.transform, origin_fg, origin_fg + new Vector3(0f, 0f, -0.399f) * translateScale, (0.5f - 0.001f) * timeScale));
        StartCoroutine(SlideTranslate(1, fg2Renderer.transform, origin_fg2, origin_fg2 + new Vector3(0f, 0f, -0.699f) * translateScale, (0.5f - 0.001f) * timeScale));
        StartCoroutine(SlideTranslate(1, caption.transform, origin_bp2, origin_bp2 + new Vector3(0f, 0f, -0.999f) * translateScale, (0.5f - 0.001f) * timeScale));

        // Completion is watched and reported to nav only in auto tour mode.
        if (nav.autoTour) {
            StartCoroutine(WaitForFinishCoroutine());
        }
    }
    /// <summary>
    /// Setting isFinished here also ends a running WaitForFinishCoroutine, and because isOpen is
    /// cleared at the same time, that coroutine does not report the slide to nav.
    /// </summary>
    public void HideSlide() {
        progressRenderer.transform.parent.gameObject.SetActive(false);
        ShadowTray.SetActive(false);
        isFinished = true;
        if (style.Contains("<rainmaker>")) {
            Rainmaker.GetComponent<Rainmaker>().enabled = false;
        }
        isOpen = false;
        // The slide returns from wherever it is now, while each layer move starts from its fully
        // moved position.
        StartCoroutine(SlideTranslate(0, transform, transform.localPosition, origin_transform, 0.333f));
        StartCoroutine(SlideTranslate(-1, fgRenderer.transform, origin_fg + new Vector3(0f, 0f, -0.399f) * translateScale, origin_fg, (0.5f - 0.001f) * timeScale));
        StartCoroutine(SlideTranslate(-1, fg2Renderer.transform, origin_fg2 + new Vector3(0f, 0f, -0.699f) * translateScale, origin_fg2, (0.5f - 0.001f) * timeScale));
        StartCoroutine(SlideTranslate(-1, caption.transform, origin_bp2 + new Vector3(0f, 0f, -0.999f) * translateScale, origin_bp2, (0.5f - 0.001f) * timeScale));
    }
    /// <summary>
    /// Moves who from origin to target over duration seconds of frame time, then runs an end action
    /// chosen by dir: 1 for arriving, -1 for leaving, any other value for none.
    /// </summary>
    IEnumerator SlideTranslate(int dir, Transform who, Vector3 origin, Vector3 target, float duration) {
        float journey = 0;
        while (journey <= duration) {
            
            // Time is added before interpolating and percent is clamped, so the last pass lands
            // exactly on target. At 60 frames per second a 0.333 s move takes about 20 frames; a
            // zero duration gives infinity, which is clamped to 1, and finishes in one frame.
            journey += Time.deltaTime;
            float percent = Mathf.Clamp01(journey / duration);

            who.localPosition = Vector3.Lerp(origin, target, percent);

            yield return null;
        }
        if (dir == 1) {
            pLight.color = Color.white;
            pLight.intensity = 1f;

            if (is_video) {
                Play();
            }
        }
        // On leaving, media is paused and the caption and layers are hidden only after the move
        // completes.
        if(dir == -1) {
            pLight.color = Color.red;
            pLight.intensity = 0.5f;

            if (is_video) {
                Pause();
            }

            caption.SetActive(false);
            bgRenderer.enabled = false;
            fgRenderer.enabled = false;
            fg2Renderer.enabled = false;
        }
        yield return null;
    }
    /// <summary>
    /// Polls once per frame until isFinished. Media slides wait for playback code or HideSlide to
    /// set the flag. Other slides finish once more than nav.autoTourPause seconds of Time.fixedTime
    /// have passed: with a pause of 5, the first frame after 5 s ends the loop.
    /// </summary>
    IEnumerator WaitForFinishCoroutine() {
        float start = Time.fixedTime;
        while (!isFinished) {
            if (is_video) {
                Debug.Log("AUTOTOUR PROGRESS: "+progress);
            }
            if (!is_video) {
                //while paused, reset timer
                if (nav.followTer.PausedObject.activeSelf) {
                    start = Time.fixedTime;
                }
                if (Time.fixedTime - start > nav.autoTourPause) {
                    isFinished = true;
                }
            }
            yield return null;
        }
        Debug.Log("SLIDE iS NOW DONE!");
        // Progress is forced to 1 however the loop ended.
        progress = 1;
        // A slide hidden in the meantime is not reported, so only an open slide advances the tour.
        if (isOpen) nav.SlideFinished(gameObject);
        yield return null;
    }
    /// <summary>
    /// Waits for bg_loaded, which vPrepareCompleted sets, before starting the player.
    /// </summary>
    IEnumerator PlayVideoCoroutine() {
        while (!bg_loaded) {
            yield return null;
        }
        waiting_to_play = false;
        vPlayer.Play();

        // Reaching the end of the clip sets isFinished through vLoopPointReached.
        vPlayer.loopPointReached += vLoopPointReached;

        StartCoroutine(WaitForVideoToPlay());
        yield return null;
    }
    IEnumerator PlayMp3Coroutine() {
        while (!bg_loaded) {
            yield return null;
        }
        // Restarts the clip from the beginning without looping, so aSource.isPlaying turns false
        // at its end and WaitForVideoToPlay can finish.
        aSource.time = 0;
        aSource.Play();
        aSource.loop = false;
        
        StartCoroutine(WaitForVideoToPlay());
        yield return null;
    }
    /// <summary>
    /// Prepares the video from bg_url and waits for vPrepareCompleted to set bg_loaded.
    /// </summary>
    IEnumerator LoadVideoCoroutine() {
        vPlayer.url = bg_url;
        vPlayer.prepareCompleted += vPrepareCompleted;
        vPlayer.Prepare();

        while (!bg_loaded) {
            yield return null;
        }
        vPlayer.time = 0;


        //we need to unique-ify the targetTexture
        RenderTexture copyTexture = Instantiate(vPlayer.targetTexture);
        // The copy becomes both the player's output and the background texture, so this slide
        // draws into its own render texture instead of the one in the asset.
        vPlayer.targetTexture = copyTexture;
        bgRenderer.material.mainTexture = copyTexture;

        // Playback is started and paused straight away; it continues now only if waiting_to_play
        // was set.
        vPlayer.Play();
        vPlayer.Pause();
        if (waiting_to_play) {
            Play();
        }
    }
    /// <summary>
    /// Only raises the shared bg_loaded flag; the parameter hides the field of the same name and is
    /// not used.
    /// </summary>
    void vPrepareCompleted(VideoPlayer vPlayer) {
        bg_loaded = true;
    }
    /// <summary>
    /// Raised when the clip reaches its end.
    /// </summary>
    void vLoopPointReached(VideoPlayer vPlayer) {

        isFinished = true;
    }
    /// <summary>
    /// Loads an mp3 through UnityWebRequestMultimedia. An existing local path, relative ones too,
    /// is loaded by its full path; anything else is taken as a URL. If the request fails, the slide
    /// is no longer treated as media, so an auto tour moves on after its pause as for a still.
    /// </summary>
    IEnumerator LoadMp3Coroutine() {
        bg_loaded = false;

        Uri uri = new Uri(new Uri(Environment.CurrentDirectory + "/"), bg_url);
        if (File.Exists(bg_url)) {
            Debug.Log("Doesn't Work");
            uri = new Uri(Path.GetFullPath(bg_url));
        }

        Debug.Log("_uri=" + uri);
        using (var uwr = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.MPEG)) {
            yield return uwr.SendWebRequest();

            if (uwr.result != UnityWebRequest.Result.Success) {
                Debug.Log("error=" + uwr.error);
                is_video = false;
            } else {
                // The clip is stored, and bg_loaded is then set, which releases PlayMp3Coroutine.
                aSource.clip = DownloadHandlerAudioClip.GetContent(uwr);
                //play if clip is loaded and told to play
                if (waiting_to_play)
                    Play();
                bg_loaded = true;
            }
        }
        yield return null;
    }
    /// <summary>
    /// Stretches the bar's parent in x to 1.92 times p and keeps its y and z: p = 0.5 gives 0.96.
    /// </summary>
    void UpdateProgress(float p) {
        progressRenderer.transform.parent.localScale = new Vector3(1.92f * p, progressRenderer.transform.parent.localScale.y, progressRenderer.transform.parent.localScale.z);
    }
    /// <summary>
    /// With an audio clip, polls while the source plays, with progress = time / length: 30 s into a
    /// 120 s clip gives 0.25 and a bar width of 0.48. Otherwise it polls the video player until
    /// isFinished. Each reading comes after a yield, and the final isFinished ends
    /// WaitForFinishCoroutine.
    /// </summary>
    IEnumerator WaitForVideoToPlay() {
        if (aSource.clip != null) {
            while (aSource.isPlaying) {
                yield return null;
                progress = aSource.time / aSource.clip.length;
                UpdateProgress(progress);
            }
        }else
            while(!isFinished) {
                yield return null;
                progress = (float)vPlayer.time / (float)vPlayer.length;
                UpdateProgress(progress);
            }
        isFinished = true;
    }
    /// <summary>
    /// Shows the progress bar and picks the mp3 or video playback coroutine from the extension,
    /// using the same rule as SetBgUrl; each coroutine waits for loading itself.
    /// </summary>
    public void Play() {
        progressRenderer.transform.parent.gameObject.SetActive(true);
        string ext = bg_url.Split('.')[bg_url.Split('.').Length - 1].ToLower();
        if (ext == "mp3") {
            StartCoroutine(PlayMp3Coroutine());
        } else
            StartCoroutine(PlayVideoCoroutine());
    }
    /// <summary>
    /// Pauses the audio source for an mp3 URL and the video player for any other extension.
    /// </summary>
    public void Pause() {
        string ext = bg_url.Split('.')[bg_url.Split('.').Length - 1].ToLower();
        if (ext.ToLower() == "mp3") {
            if (aSource != null)
                aSource.Pause();
        } else {
            vPlayer.Pause();
        }
    }
    /// <summary>
    /// Tries a web request first. If it fails and bg_url names an existing file, the bytes are
    /// decoded directly, and LoadImage replaces the 2 by 2 size with the image's own. If both fail,
    /// bg_loaded stays false and the material keeps its texture.
    /// </summary>
    IEnumerator LoadBgImgCoroutine() {

        bg_loaded = false;

        using (var uwr = UnityWebRequestTexture.GetTexture(bg_url)) {
            yield return uwr.SendWebRequest();

            if (uwr.result != UnityWebRequest.Result.Success) {
                if (File.Exists(bg_url)) {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(bg_url));
                    bg_loaded = true;
                    bgRenderer.material.mainTexture = tex;
                }
            } else {
                bg_loaded = true;
                bgRenderer.material.mainTexture = DownloadHandlerTexture.GetContent(uwr);
            }
        }
    }
    IEnumerator LoadFgImgCoroutine() {

        fg_loaded = false;
        using (var uwrfg = UnityWebRequestTexture.GetTexture(fg_url)) {
            yield return uwrfg.SendWebRequest();

            if (uwrfg.result != UnityWebRequest.Result.Success) {
                if (File.Exists(fg_url)) {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(fg_url));
                    fg_loaded = true;
                    // The material color is set to black, and the same texture is used as both the
                    // main map and the emission map.
                    fgRenderer.material.color = Color.black;
                    fgRenderer.material.SetTexture("_MainTex", tex);
                    fgRenderer.material.SetTexture("_EmissionMap", tex);

                    // Only the local-file path adjusts tiling, with x = 1920 / (width * 1080 /
                    // height): a 1920 by 1080 image gives 1, a 960 by 1080 image gives 2, and a
                    // 1000 by 500 image gives about 0.89.
                    float textureScaleH = 1080.0f/tex.height;
                    fgRenderer.material.mainTextureScale = new Vector2(1920f/(tex.width*textureScaleH), 1f);
                }
            } else {
                fg_loaded = true;
                fgRenderer.material.color = Color.black;
                fgRenderer.material.SetTexture("_MainTex", DownloadHandlerTexture.GetContent(uwrfg));
                fgRenderer.material.SetTexture("_EmissionMap", DownloadHandlerTexture.GetContent(uwrfg));
            }
            // The layer stays hidden until ShowSlide enables it, unless the slide is already open.
            fgRenderer.enabled = isOpen;
        }

    }
    /// <summary>
    /// Follows the same steps as LoadFgImgCoroutine for the second foreground layer, including the
    /// tiling change on the local-file path.
    /// </summary>
    IEnumerator LoadFg2ImgCoroutine() {

        fg2_loaded = false;
        using (var uwrfg2 = UnityWebRequestTexture.GetTexture(fg2_url)) {
            yield return uwrfg2.SendWebRequest();

            if (uwrfg2.result != UnityWebRequest.Result.Success) {
                if (File.Exists(fg2_url)) {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(fg2_url));
                    fg2_loaded = true;
                    fg2Renderer.material.color = Color.black;
                    fg2Renderer.material.SetTexture("_MainTex", tex);
                    fg2Renderer.material.SetTexture("_EmissionMap", tex);

                    float textureScaleH = 1080.0f/tex.height;
                    fg2Renderer.material.mainTextureScale = new Vector2(1920f/(tex.width*textureScaleH), 1f);
                }
            } else {
                fg2_loaded = true;
                fg2Renderer.material.color = Color.black;
                fg2Renderer.material.SetTexture("_MainTex", DownloadHandlerTexture.GetContent(uwrfg2));
                fg2Renderer.material.SetTexture("_EmissionMap", DownloadHandlerTexture.GetContent(uwrfg2));
            }

            // A layer that finishes loading while the slide is open appears at once; otherwise
            // ShowSlide enables it later.
            fg2Renderer.enabled = isOpen;
        }
    }
}
