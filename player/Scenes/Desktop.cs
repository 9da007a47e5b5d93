// Scene "Desktop": the desktop of file windows (DESIGN.md "Scenes").
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static void Desktop()
        {
            var mainObject = new GameObject("Main") { tag = "MAIN" };
            var main = mainObject.AddComponent<uiMain>();
            var style = mainObject.AddComponent<uiStyle>();
            style.path = Path.Combine(Player.DataDir, "uiStyle.xml");
            main.style = style;
            new GameObject("EventSystem").AddComponent<EventSystem>();

            GameObject canvas = Canvas();
            // The carpet is the background, behind the desktop: the panels dropped on it and its pasted
            // windows are its children. A press on it drops its focus and, through the trigger, the
            // desktop's (uiDesktop.OnPointerDown takes a press on a uiCarpet).
            GameObject carpetObject = UI("Carpet", canvas.transform, 0, 0, typeof(Image), typeof(uiCarpet));
            Stretch(carpetObject);
            carpetObject.GetComponent<Image>().color = new Color(0, 0, 0, 0.2f);
            // uiDesktop's windows are its children; its background lets presses through to the carpet.
            GameObject desktopObject = UI("Desktop", canvas.transform, 0, 0, typeof(Image), typeof(uiDesktop));
            Stretch(desktopObject);
            desktopObject.GetComponent<Image>().color = new Color(0, 0, 0, 0.2f);
            desktopObject.GetComponent<Image>().raycastTarget = false;
            Trigger(carpetObject, EventTriggerType.PointerDown, desktopObject.GetComponent<uiDesktop>(), "OnPointerDown");
            GameObject filePrefab = FilePrefab();
            desktopObject.GetComponent<uiDesktop>().uiFilePrefab = filePrefab;
            carpetObject.GetComponent<uiCarpet>().uiFilePrefab = filePrefab;

            GameObject console = At(UI("Console", canvas.transform, 600, 200, typeof(Image)), 0, -Screen.height / 2f + 100);
            TMP_InputField log = Input("Log", console.transform, 600, 200);
            log.readOnly = true;
            console.AddComponent<uiConsole>().log = log;

            // uiCarpet answers Cmd+V with the same paste as uiClipboard, so uiClipboard stays in the
            // scene disabled: one press makes one window.
            new GameObject("Clipboard").AddComponent<uiClipboard>().enabled = false;

            // The other parts of the scene, one partial file each.
            DesktopNet(main, canvas);
            DesktopWorld(main, canvas);
            DesktopCarpet(main, canvas);
            DesktopMenus(main, canvas);
            DesktopNav(main, canvas);
            // uGUI draws later siblings on top: the menu bar comes last, so an open drop-down covers the bars and panels under it.
            canvas.transform.Find("Menus").SetAsLastSibling();
        }
        static partial void DesktopNet(uiMain main, GameObject canvas);
        static partial void DesktopWorld(uiMain main, GameObject canvas);
        static partial void DesktopCarpet(uiMain main, GameObject canvas);
        static partial void DesktopMenus(uiMain main, GameObject canvas);
        static partial void DesktopNav(uiMain main, GameObject canvas);

        /// <summary>uiDesktop's window: a picture frame with its outline and drag handler, a caption, and one view prefab per kind.</summary>
        static GameObject FilePrefab()
        {
            GameObject window = UI("uiFile", null, 300, 200, typeof(RawImage), typeof(Shadow), typeof(Outline), typeof(uiFileDragDropI), typeof(uiFile));
            var drag = window.GetComponent<uiFileDragDropI>();
            drag.outline = window.GetComponent<Outline>();
            drag.shadow = window.GetComponent<Shadow>(); // the plain Shadow comes first, before the Outline
            drag.shadow.enabled = false;
            var file = window.GetComponent<uiFile>();

            GameObject caption = UI("caption", window.transform, 300, 30, typeof(uiFileCaption), typeof(Outline)); // uiFolder.OnPointerDown sets each child's Outline
            ((RectTransform)caption.transform).anchorMin = new Vector2(0, 1);
            ((RectTransform)caption.transform).anchorMax = new Vector2(1, 1);
            ((RectTransform)caption.transform).sizeDelta = new Vector2(0, 30);
            var fileCaption = caption.GetComponent<uiFileCaption>();
            fileCaption._file = file;
            fileCaption.caption = Text("Text", caption.transform, "", 300, 30);
            TMP_InputField edit = Input("Edit", caption.transform, 300, 30);
            edit.gameObject.SetActive(false);
            On(edit.onEndEdit, fileCaption, "OnEndEdit");
            On(edit.onSelect, fileCaption, "OnSelect");
            On(edit.onDeselect, fileCaption, "OnDeselect");
            On(edit.onValueChanged, fileCaption, "OnValueChanged");
            fileCaption.captionEdit = edit;
            file.caption = caption;

            file.uiFolderPrefab = ViewPrefab(Common.Kind.Folder);
            file.uiImagePrefab = ViewPrefab(Common.Kind.Image);
            file.uiTextPrefab = TextView();
            file.uiAudioPrefab = ViewPrefab(Common.Kind.Audio);
            file.uiVideoPrefab = ViewPrefab(Common.Kind.Video);
            file.uiXmlPrefab = ViewPrefab(Common.Kind.Xml);
            file.uiAppPrefab = ViewPrefab(Common.Kind.App);
            file.uiUnknownPrefab = ViewPrefab(Common.Kind.Unknown);
            file.uiCamPrefab = ViewPrefab(Common.Kind.Cam);
            file.uiVivoxPrefab = ViewPrefab(Common.Kind.Vivox);
            file.uiLoginPrefab = LoginView();
            return Prefab(window);
        }

        static GameObject TextView()
        {
            GameObject view = UI("uiText", null, 300, 170, typeof(Image), typeof(uiText));
            Stretch(view);
            var text = view.GetComponent<uiText>();
            text.image = view.GetComponent<Image>();
            text.tmpText = Text("Text", view.transform, "", 300, 170);
            text.tmpInputField = Input("Edit", view.transform, 300, 170);
            text.tmpInputField.gameObject.SetActive(false);
            return Prefab(view);
        }

        static GameObject LoginView()
        {
            GameObject view = UI("uiLogin", null, 300, 170, typeof(Image));
            Stretch(view);
            var login = view.AddComponent<uiLogin>();
            Set(login, "_role", Text("Role", view.transform));
            Set(login, "hostedBy", Text("HostedBy", view.transform));
            Set(login, "lob", Text("Lob", view.transform, "-"));
            Set(login, "since", Text("Since", view.transform));
            Set(login, "lobServer", Text("LobServer", view.transform));
            Set(login, "joinCode", Input("JoinCode", view.transform));
            Set(login, "joinCodeServer", Text("JoinCodeServer", view.transform));
            Set(login, "alias", Input("Alias", view.transform));
            Button host = Button("Host", view.transform, "Host");
            On(host.onClick, login, "JoinAsHost");
            Set(login, "hostButton", host.gameObject);
            Button client = Button("Join", view.transform, "Join");
            On(client.onClick, login, "JoinAsClient");
            Set(login, "clientButton", client.gameObject);
            Button exit = Button("Exit", view.transform, "Exit");
            On(exit.onClick, login, "Shutdown");
            Set(login, "exitButton", exit.gameObject);
            return Prefab(view);
        }

        /// <summary>Sets a [SerializeField] private field, as the inspector does.</summary>
        static void Set(Component c, string field, object value)
        {
            c.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(c, value);
        }
    }
}
