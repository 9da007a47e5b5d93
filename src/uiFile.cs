/*
 * Turns a filesystem path into an on-screen item. SetUrl records the path and its filename, then
 * picks a kind: a folder when the path is an existing directory, otherwise one taken from the
 * file's type. It instantiates the matching view prefab as a child and keeps a reference in that
 * kind's field, then moves the caption last so it draws above the view. The crop step in Update
 * relies on that order to find the view as the second-to-last child. RemoveAll destroys whichever
 * view children are referenced, and Update polls three public flags each frame, running crop, then
 * removal, then loading the path in test.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class uiFile : MonoBehaviour
{
    public uiMain main;
    public string url; // public because determine its static variable eventually
    public long uid;
    /// <summary>
    /// Nullable: it stays null until SetUrl classifies a path.
    /// </summary>
    public Common.Kind? kind;
    /// <summary>
    /// Declared here, this field hides the inherited object name, so assigning it in SetUrl does
    /// not rename the GameObject.
    /// </summary>
    public string name;

    public GameObject caption;
    public GameObject uiFolderPrefab;
    public GameObject uiImagePrefab;
    public GameObject uiTextPrefab;
    public GameObject uiAudioPrefab;
    public GameObject uiVideoPrefab;
    public GameObject uiXmlPrefab;
    public GameObject uiAppPrefab;
    public GameObject uiUnknownPrefab;
    public GameObject uiCamPrefab;
    public GameObject uiVivoxPrefab;
    public GameObject uiLoginPrefab;

    /// <summary>
    /// Each view field is set only when SetUrl creates a view of that kind; the others keep
    /// whatever they held before.
    /// </summary>
    public uiFolder _folder;
    public uiImage _image;
    public uiText _text;
    public uiAudio _audio;
    public uiVideo _video;
    public uiXml _xml;
    public uiApp _app;
    public uiUnknown _unknown;
    public uiCam _cam;
    public uiVivox _vivox;
    public uiLogin _login;
    public WorldFlag flag;

    public bool go = false;
    public bool remove = false;
    public bool crop = false;
    public string test;

    private void Awake()
    {
        if (main == null)
        {
            // The uiMain is looked up by the MAIN tag only when none was assigned; with no such
            // tagged object the GetComponent call fails.
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
    }
    
    public void EditCaption(bool on)
    {
        caption.GetComponent<uiFileCaption>().EditCaption(on);
    }

    /// <summary>
    /// SetFlag only stores the given flag; nothing in this class reads it.
    /// </summary>
    public void SetFlag(WorldFlag worldFlag)
    {
        flag = worldFlag;
    }

    public void SetUID(long ticks)
    {
        uid = ticks;
    }

    public void SetUrl(string path)
    {
        url = path;
        name = Common.UrlToFilename(url);

        // determine the kind
        if (Directory.Exists(url))
        {
            kind = Common.Kind.Folder;
        }
        else
        {
            kind = Common.FileTypeToKind(Common.UrlToFileType(url));
        }

        // instantiate the necessary kind
        if (kind == Common.Kind.Folder)
        {
            // Each view is parented to this item, and its GameObject is named after its field.
            var view = Instantiate(uiFolderPrefab, this.transform);
            view.name = "_folder";
            _folder = view.GetComponent<uiFolder>();
        }
        if (kind == Common.Kind.Image)
        {
            var view = Instantiate(uiImagePrefab, this.transform);
            view.name = "_image";
            _image = view.GetComponent<uiImage>();
        }
        if (kind == Common.Kind.Text)
        {
            var view = Instantiate(uiTextPrefab, this.transform);
            view.name = "_text";
            _text = view.GetComponent<uiText>();
        }
        if (kind == Common.Kind.Audio)
        {
            // An audio view left from an earlier SetUrl is destroyed before the new one is made.
            if (_audio != null) {
                Destroy(_audio.gameObject);
            }
            var view = Instantiate(uiAudioPrefab, this.transform);
            view.name = "_audio";
            _audio = view.GetComponent<uiAudio>();
        }
        if (kind == Common.Kind.Video)
        {
            var view = Instantiate(uiVideoPrefab, this.transform);
            view.name = "_video";
            _video = view.GetComponent<uiVideo>();
        }
        if (kind == Common.Kind.Xml)
        {
            var view = Instantiate(uiXmlPrefab, this.transform);
            view.name = "_xml";
            _xml = view.GetComponent<uiXml>();
        }
        if (kind == Common.Kind.App)
        {
            var view = Instantiate(uiAppPrefab, this.transform);
            view.name = "_app";
            _app = view.GetComponent<uiApp>();
        }
        if (kind == Common.Kind.Unknown)
        {
            var view = Instantiate(uiUnknownPrefab, this.transform);
            view.name = "_unknown";
            _unknown = view.GetComponent<uiUnknown>();
        }
        if (kind == Common.Kind.Cam)
        {
            var view = Instantiate(uiCamPrefab, this.transform);
            view.name = "_cam";
            _cam = view.GetComponent<uiCam>();
        }
        if (kind == Common.Kind.Vivox)
        {
            var view = Instantiate(uiVivoxPrefab, this.transform);
            view.name = "_vivox";
            _vivox = view.GetComponent<uiVivox>();
        }
        if (kind == Common.Kind.Login)
        {
            var view = Instantiate(uiLoginPrefab, this.transform);
            view.name = "_login";
            _login = view.GetComponent<uiLogin>();
        }

        // move caption to last sibling to draw it above others
        caption.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Destroys every view child that SetUrl created.
    /// </summary>
    public void RemoveAll()
    {
        if (_audio != null) {
            Destroy(_audio.gameObject);
        }
        if (_folder != null)
        {
            Destroy(_folder.gameObject);
        }
        if (_image != null)
        {
            Destroy(_image.gameObject);
        }
        if (_text != null)
        {
            Destroy(_text.gameObject);
        }
        if (_video != null)
        {
            Destroy(_video.gameObject);
        }
        if (_xml != null)
        {
            Destroy(_xml.gameObject);
        }
        if (_app != null)
        {
            Destroy(_app.gameObject);
        }
        if (_unknown != null)
        {
            Destroy(_unknown.gameObject);
        }
        if (_cam != null)
        {
            Destroy(_cam.gameObject);
        }
        if (_vivox != null)
        {
            Destroy(_vivox.gameObject);
        }
        if (_login != null)
        {
            Destroy(_login.gameObject);
        }
    }

    private void Update()
    {
        // crop, remove and go are one-shot requests: each is cleared as soon as it is handled, so
        // its action runs once per setting.
        if (crop)
        {
            crop = false;

            // Takes the size of the view, the child just before the caption that SetUrl keeps last.
            GetComponent<RectTransform>().sizeDelta = transform.GetChild(transform.childCount - 2).GetComponent<RectTransform>().sizeDelta;
        }
        if (remove)
        {
            remove = false;
            // Removal runs before go in the same frame, so setting both clears the old views and
            // then loads test.
            RemoveAll();
        }
        if (go)
        {
            SetUrl(test);
            go = false;
        }
    }
}
