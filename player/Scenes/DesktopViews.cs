// Scene "Desktop": the view prefabs that uiFile.SetUrl instantiates for each kind of file.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>One view a kind: the view component on the root, which is the window's direct child.</summary>
        static GameObject ViewPrefab(Common.Kind kind)
        {
            // uiFolder.OnPointerDown sets the Outline of each of the window's children.
            GameObject view = UI("ui" + kind, null, 300, 200, typeof(Outline));
            // t is the root that every child below is parented to.
            Transform t = view.transform;
            // Views that size their own rect (drag, resize, fit) keep centre anchors; the others fill the window.
            if (kind != Common.Kind.Folder && kind != Common.Kind.Image && kind != Common.Kind.Cam) Stretch(view);
            // A kind with no case below keeps only its Outline and the stretch.
            switch (kind)
            {
                case Common.Kind.Folder:
                    {
                        // The folder view gets a faint white background at 10% alpha.
                        view.AddComponent<RawImage>().color = new Color(1, 1, 1, 0.1f);
                        var folder = view.AddComponent<uiFolder>();
                        // The grid fills the view.
                        folder.grid = UI("Grid", t, 0, 0, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
                        Stretch(folder.grid.gameObject);
                        // These three are plain 64×64 textures, told apart only by name.
                        folder.textureFolder = new Texture2D(64, 64) { name = "folder" };
                        folder.textureFile = new Texture2D(64, 64) { name = "file" };
                        folder.texture404 = new Texture2D(64, 64) { name = "404" };
                        // Icons are a parentless 100×100 prefab.
                        GameObject icon = UI("uiFileIcon", null, 100, 100, typeof(RawImage), typeof(uiFileIcon));
                        icon.GetComponent<uiFileIcon>().caption = Text("Caption", icon.transform, "", 100, 20);
                        // The caption is pinned to the icon's bottom centre.
                        Pin(icon.GetComponent<uiFileIcon>().caption.gameObject, 0.5f, 0);
                        folder.uiFileIconPrefab = Prefab(icon);
                        // uiFolder's pointer handlers are reached through an EventTrigger, as wired in the inspector.
                        foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerMove })
                            Trigger(view, type, folder, "On" + type);
                        break;
                    }
                // No stretch, so the image view keeps its 300×200 size at centre anchors.
                case Common.Kind.Image: view.AddComponent<RawImage>(); view.AddComponent<uiImage>(); break;
                case Common.Kind.Audio:
                    {
                        var audio = view.AddComponent<uiAudio>();
                        // The root's RawImage is the loudness map; the audio component, the
                        // RawImage and the AudioSource all sit on the root.
                        audio.loudnessMap = view.AddComponent<RawImage>();
                        audio.source = view.AddComponent<AudioSource>();
                        // The out arguments write straight into audio's slider, label and progress
                        // fields.
                        Button[] b = Transport(audio, typeof(uiAudioScrub), out audio.slider, out audio.positionText, out audio.position);
                        (audio.rewindx2, audio.rewind, audio.play, audio.loop, audio.forward, audio.forwardx2) = (b[0], b[1], b[2], b[3], b[4], b[5]);
                        audio.rawImage = UI("Loudness", t, 20, 20, typeof(RawImage)).GetComponent<RawImage>();
                        // With the anchor and pivot at the top-right corner, the offset moves it 5
                        // left and 35 down.
                        Pin(audio.rawImage.gameObject, 1, 1, -5, -35);
                        break;
                    }
                case Common.Kind.Video:
                    {
                        var video = view.AddComponent<uiVideo>();
                        video.source = view.AddComponent<AudioSource>();
                        video.vPlayer = view.AddComponent<VideoPlayer>();
                        // playOnAwake is off, so nothing plays until the view starts it.
                        video.vPlayer.playOnAwake = false;
                        // Frames render into a 1280×720 texture with no depth buffer.
                        video.vPlayer.targetTexture = new RenderTexture(1280, 720, 0) { name = "VideoTexture" };
                        // The picture sits on top; RefreshVideo leaves the bottom 51 px to the controls.
                        video.rawImage = UI("Screen", t, 300, 149, typeof(RawImage)).GetComponent<RawImage>();
                        // Pinned top-centre: 149 + 51 = 200, the view's full height.
                        Pin(video.rawImage.gameObject, 0.5f, 1);
                        Button[] b = Transport(video, typeof(uiVideoScrub), out video.slider, out video.positionText, out video.position);
                        (video.rewindx2, video.rewind, video.play, video.loop, video.forward, video.forwardx2) = (b[0], b[1], b[2], b[3], b[4], b[5]);
                        video.titleText = Text("Title", t, "", 280, 20);
                        // The title sits at the top-left, 5 in and 30 down.
                        Pin(video.titleText.gameObject, 0, 1, 5, -30);
                        break;
                    }
                case Common.Kind.Xml:
                    {
                        // A scroll view: rows and attributes sit in Content, three levels under uiXml.
                        var xml = view.AddComponent<uiXml>();
                        // The ScrollRect sits on the root, with the viewport as its child and the
                        // content under the viewport.
                        var scroll = view.AddComponent<ScrollRect>();
                        scroll.viewport = Stretch(UI("Viewport", t, 0, 0, typeof(Image)));
                        scroll.content = Stretch(UI("Content", scroll.viewport, 0, 0, typeof(VerticalLayoutGroup)));
                        // Stretch returns the content's RectTransform, which uiXml fills with
                        // rows.
                        xml.tree = scroll.content;
                        xml.uiTreeRowPrefab = TreeRowPrefab();
                        xml.uiTreeAttributePrefab = TreeAttributePrefab();
                        break;
                    }
                case Common.Kind.App:
                    {
                        var app = view.AddComponent<uiApp>();
                        app.tree = Stretch(UI("Tree", t, 0, 0, typeof(VerticalLayoutGroup)));
                        // Children of the app tree are parentless 300×30 Image objects.
                        app.uiAppChildPrefab = Prefab(UI("uiAppChild", null, 300, 30, typeof(Image)));
                        break;
                    }
                case Common.Kind.Unknown: view.AddComponent<RawImage>(); view.AddComponent<uiUnknown>(); break;
                case Common.Kind.Cam:
                    {
                        var cam = view.AddComponent<uiCam>();
                        cam.rawImage = view.AddComponent<RawImage>();
                        // The source picker is 160 wide; its label text is the dropdown's caption.
                        cam.ddSource = UI("Source", t, 160, 30, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
                        cam.ddSource.captionText = Text("Label", cam.ddSource.transform, "", 160, 30);
                        // It is pinned top-left, 5 in and 35 down, so its right edge is at x 165.
                        Pin(cam.ddSource.gameObject, 0, 1, 5, -35);
                        On(cam.ddSource.onValueChanged, cam, "OnSelectSource");
                        for (int i = 1; i <= 4; i++)
                        {
                            Button b = Button("Rotate" + i, t, i.ToString(), 30, 30);
                            // x = 135 + 35 × i gives 170, 205, 240 and 275. With 30-wide buttons,
                            // that leaves 5 px gaps, starting just past the dropdown.
                            Pin(b.gameObject, 0, 1, 135 + 35 * i, -35);
                            // Each button calls its own handler, OnClickBtnRotate1 to
                            // OnClickBtnRotate4.
                            On(b.onClick, cam, "OnClickBtnRotate" + i);
                            // Only the first button is kept in btnRotate.
                            if (i == 1) cam.btnRotate = b;
                        }
                        break;
                    }
                case Common.Kind.Vivox:
                    {
                        var vivox = view.AddComponent<uiVivox>();
                        // Both are 400×98. The roster hangs 102 (34 × 3) below the top centre; the
                        // chat sits 102 above the bottom centre.
                        vivox.roster = Pin(UI("Roster", t, 400, 98, typeof(Image)), 0.5f, 1, 0, -34 * 3);
                        vivox.chat = Pin(UI("Chat", t, 400, 98, typeof(Image)), 0.5f, 0, 0, 34 * 3);
                        break;
                    }
            }
            // The view is stored as a prefab, and its Outline is on every kind.
            return Prefab(view);
        }

        /// <summary>
        /// The players' controls: six buttons wired to the view's OnClick* handlers, the volume slider
        /// (OnValueChange), the label, and the scrub bar (a direct child) with its left-pivoted progress.
        /// </summary>
        static Button[] Transport(MonoBehaviour view, Type scrub, out Slider volume, out TMP_Text label, out RectTransform progress)
        {
            // The controls become children of the view component's own GameObject.
            Transform t = view.transform;
            // names and labels are parallel arrays. Each handler is "OnClick" + name, e.g.
            // OnClickRewindx2.
            string[] names = { "Rewindx2", "Rewind", "Play", "Loop", "Forward", "Forwardx2" }, labels = { "<<", "<", ">", "loop", ">", ">>" };
            var buttons = new Button[6];
            for (int i = 0; i < 6; i++)
            {
                buttons[i] = Button(names[i], t, labels[i], 35, 25);
                // Buttons run along the bottom at x = 5 + 38 × i (5 to 195), 35 wide with 3 px
                // gaps. At y 23 they sit above the 20-high scrub bar.
                Pin(buttons[i].gameObject, 0, 0, 5 + 38 * i, 23);
                On(buttons[i].onClick, view, "OnClick" + names[i]);
            }
            volume = UI("Volume", t, 60, 20, typeof(Slider)).GetComponent<Slider>();
            // The volume slider sits at the bottom-right, 5 in and 26 up.
            Pin(volume.gameObject, 1, 0, -5, 26);
            // The value is set before the listener is added, so this starting value never reaches
            // OnValueChange.
            volume.value = 1;
            On(volume.onValueChanged, view, "OnValueChange");
            label = Text("Label", t, "", 200, 40);
            // The label sits at the top-left, 5 in and 50 down.
            Pin(label.gameObject, 0, 1, 5, -50);
            // The scrub component type (audio or video) comes from the caller.
            GameObject bar = UI("Scrub", t, 0, 20, typeof(Image), scrub);
            bar.GetComponent<Image>().color = Color.gray;
            var rt = (RectTransform)bar.transform;
            // Anchors x 0..1 at the bottom with a 0 width make the bar span the full width, 20
            // high along the bottom edge.
            rt.anchorMin = Vector2.zero; rt.anchorMax = new Vector2(1, 0); rt.pivot = new Vector2(0.5f, 0); rt.anchoredPosition = Vector2.zero;
            // The progress bar starts at 0 width, with a left-middle pivot, so giving it a width
            // grows it rightward from the bar's left end.
            progress = Pin(UI("Position", bar.transform, 0, 20, typeof(Image)), 0, 0.5f);
            return buttons;
        }

        /// <summary>uiXml's row of one child element: title and count buttons go into that child (BtnsOnClick).</summary>
        static GameObject TreeRowPrefab()
        {
            GameObject go = UI("uiTreeRow", null, 300, 30, typeof(Image), typeof(uiTreeRow));
            var row = go.GetComponent<uiTreeRow>();
            // Buttons sit at x 0, 155, 200 and 245 with widths 150, 40, 40 and 40. They end at
            // 150, 195, 240 and 285, leaving 5 px gaps in the 300-wide row.
            row.title = RowButton(go, "Title", row, 0, 150);
            row.rowBtn = RowButton(go, "Row", row, 155, 40);
            row.childBtn = RowButton(go, "Children", row, 200, 40);
            row.attributeBtn = RowButton(go, "Attributes", row, 245, 40);
            return Prefab(go);
        }

        /// <summary>uiXml's row of one attribute of top: rename (title, then its field), value field, count buttons, delete.</summary>
        static GameObject TreeAttributePrefab()
        {
            GameObject go = UI("uiTreeAttribute", null, 300, 30, typeof(Image), typeof(uiTreeAttribute));
            var attr = go.GetComponent<uiTreeAttribute>();
            // The title is a button; its TMP_Text child shows the attribute name, and a click
            // starts renaming.
            Button title = Button("Title", go.transform, "", 100, 30);
            Pin(title.gameObject, 0, 0.5f);
            attr.title = title.GetComponentInChildren<TMP_Text>();
            On(title.onClick, attr, "OnClickAttributeEdit");
            // The name field overlaps the title at the same spot and starts hidden.
            attr.titleInput = Input("TitleInput", go.transform, 100, 30);
            Pin(attr.titleInput.gameObject, 0, 0.5f);
            attr.titleInput.gameObject.SetActive(false);
            On(attr.titleInput.onEndEdit, attr, "OnEndEditAttributeName");
            attr.value = Text("Value", go.transform, "", 100, 30);
            Pin(attr.value.gameObject, 0, 0.5f, 105, 0);
            // The value field shares the value text's spot at x 105.
            attr.valueInput = Input("ValueInput", go.transform, 100, 30);
            Pin(attr.valueInput.gameObject, 0, 0.5f, 105, 0);
            On(attr.valueInput.onEndEdit, attr, "OnEndEditAttributeValue");
            // The count buttons run at x 210, 235 and 260, each 25 wide, ending at 285.
            attr.rowBtn = RowButton(go, "Row", attr, 210, 25);
            attr.childBtn = RowButton(go, "Children", attr, 235, 25);
            attr.attributeBtn = RowButton(go, "Attributes", attr, 260, 25);
            Button delete = Button("Delete", go.transform, "x", 15, 30);
            // With the pivot at the right edge, delete fills the last 15 px, from 285 to 300.
            Pin(delete.gameObject, 1, 0.5f);
            On(delete.onClick, attr, "OnClickAttributeDelete");
            return Prefab(go);
        }

        /// <summary>A row's button: its label is the row's text field, a click calls BtnsOnClick(the button).</summary>
        static TMP_Text RowButton(GameObject row, string name, MonoBehaviour target, float x, float width)
        {
            Button b = Button(name, row.transform, "", width, 30);
            Pin(b.gameObject, 0, 0.5f, x, 0);
            // The extra argument hands the button's own GameObject to BtnsOnClick, so the target
            // can tell which button was pressed.
            On(b.onClick, target, "BtnsOnClick", b.gameObject);
            // GetComponentInChildren checks the button itself before its children, so this returns
            // the label that Button created.
            return b.GetComponentInChildren<TMP_Text>();
        }

        /// <summary>Anchors and pivots a UI object at one point of its parent (0..1 each way), offset by x, y.</summary>
        static RectTransform Pin(GameObject go, float ax, float ay, float x = 0, float y = 0)
        {
            var rt = (RectTransform)go.transform;
            // Anchor and pivot share one point, so the offset is measured in pixels from that
            // point of the parent.
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(ax, ay);
            rt.anchoredPosition = new Vector2(x, y);
            return rt;
        }
    }
}
