// Scene "Desktop": the carpet's folder and file panels, their entry prefabs, the drop cube and the drag prototypes.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static partial void DesktopCarpet(uiMain main, GameObject canvas)
        {
            var carpet = canvas.transform.Find("Carpet").GetComponent<uiCarpet>();
            GameObject folderExterior = EntryPrefab(true), fileExterior = EntryPrefab(false), fileInterior = FileInteriorPrefab();
            carpet.uiFileInteriorPrefab = fileInterior;
            carpet.uiFolderInteriorPrefab = Prefab(FolderInterior(null, folderExterior, fileExterior, fileInterior));
            // The folder panel lists the carpet's home folder. It sits on the canvas beside the carpet, not
            // among uiDesktop's windows: Cmd+S (uiDesktop.RecordDesktop) reads a uiFile from each of those.
            GameObject folder = At(FolderInterior(canvas.transform, folderExterior, fileExterior, fileInterior), -500, 150);
            folder.GetComponent<uiNode>().url = Application.persistentDataPath + "/carpet";

            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.name = "DropCube";
            cube.transform.position = new Vector3(0, 1, 5);
            cube.AddComponent<DropCube>().main = main;

            // The drag prototypes: uiFile2 items beside a uiFolder2, and a tutorial item with two slots.
            GameObject protos = At(UI("Prototypes", canvas.transform, 400, 100, typeof(HorizontalLayoutGroup)), 500, -300);
            for (int i = 0; i <= 2; i++)
            {
                GameObject go = UI(i == 0 ? "Folder" : "File" + i, protos.transform, 60, 60, typeof(Image), i == 0 ? typeof(uiFolder2) : typeof(uiFile2));
                if (i == 0) go.GetComponent<uiFolder2>().image = go.GetComponent<Image>(); else go.GetComponent<uiFile2>().image = go.GetComponent<Image>();
            }
            GameObject slot1 = UI("Slot1", protos.transform, 70, 70, typeof(Image), typeof(tutInventorySlot));
            UI("Slot2", protos.transform, 70, 70, typeof(Image), typeof(tutInventorySlot));
            GameObject item = UI("Item", slot1.transform, 60, 60, typeof(Image), typeof(tutDraggableItem));
            item.GetComponent<tutDraggableItem>().image = item.GetComponent<Image>();
        }

        /// <summary>A folder panel: uiNode, uiFolderInterior and its drop target, a caption to rename it, and the entries' grid.</summary>
        static GameObject FolderInterior(Transform parent, GameObject folderExterior, GameObject fileExterior, GameObject fileInterior)
        {
            GameObject panel = UI("Folder", parent, 420, 320, typeof(Image), typeof(Outline), typeof(uiNode), typeof(uiDragDropO), typeof(uiFolderInterior));
            var folder = panel.GetComponent<uiFolderInterior>();
            folder.data = panel.GetComponent<uiNode>();
            folder.caption = Caption(panel, folder.data);
            folder.content = At(UI("Content", panel.transform, 420, 290, typeof(GridLayoutGroup)), 0, -15).transform;
            (folder.uiFolderExteriorPrefab, folder.uiFileExteriorPrefab, folder.uiFileInteriorPrefab) = (folderExterior, fileExterior, fileInterior);
            return panel;
        }

        /// <summary>The caption child of a panel: its text and the field that renames the entry.</summary>
        static uiFileFolderCaption Caption(GameObject panel, uiNode data)
        {
            var caption = At(UI("caption", panel.transform, 200, 30, typeof(uiFileFolderCaption)), 0, ((RectTransform)panel.transform).sizeDelta.y / 2 - 15).GetComponent<uiFileFolderCaption>();
            caption.data = data;
            caption.caption = Text("Text", caption.transform, "", 200, 30);
            caption.captionEdit = Input("Edit", caption.transform, 200, 30);
            caption.captionEdit.gameObject.SetActive(false);
            On(caption.captionEdit.onEndEdit, caption, "OnEndEdit");
            On(caption.captionEdit.onValueChanged, caption, "OnValueChanged");
            On(caption.captionEdit.onSelect, caption, "OnSelect");
            On(caption.captionEdit.onDeselect, caption, "OnDeselect");
            return caption;
        }

        /// <summary>A folder icon (also a drop target) or a file icon: image, caption, uiNode and the drag source.</summary>
        static GameObject EntryPrefab(bool isFolder)
        {
            GameObject icon = UI(isFolder ? "uiFolderExterior" : "uiFileExterior", null, 80, 80, typeof(Image), typeof(uiNode), typeof(uiDragDropI));
            var image = icon.GetComponent<Image>();
            icon.GetComponent<uiDragDropI>().bg = image;
            TMP_Text caption = Text("Caption", icon.transform, "", 80, 20);
            if (isFolder)
            {
                icon.AddComponent<uiDragDropO>();
                var folder = icon.AddComponent<uiFolderExterior>();
                (folder.image, folder.caption, folder.data) = (image, caption, icon.GetComponent<uiNode>());
            }
            else
            {
                var file = icon.AddComponent<uiFileExterior>();
                (file.image, file.caption, file.data) = (image, caption, icon.GetComponent<uiNode>());
            }
            return Prefab(icon);
        }

        /// <summary>A file panel: its picture (RawImage), caption, text body with its editor, and the app area.</summary>
        static GameObject FileInteriorPrefab()
        {
            GameObject panel = UI("uiFileInterior", null, 200, 150, typeof(RawImage), typeof(Outline), typeof(uiNode), typeof(uiFileInterior));
            var file = panel.GetComponent<uiFileInterior>();
            file.data = panel.GetComponent<uiNode>();
            file.bg = panel.GetComponent<RawImage>();
            file.texture404 = new Texture2D(64, 64) { name = "404" };
            file.caption = Caption(panel, file.data);

            var body = UI("body", panel.transform, 200, 120, typeof(uiFileEdit)).GetComponent<uiFileEdit>();
            body.data = file.data;
            body.body = Text("Text", body.transform, "", 200, 120);
            body.bodyEdit = Input("Edit", body.transform, 200, 120);
            body.bodyEdit.gameObject.SetActive(false);
            body.btns = UI("Btns", body.transform, 200, 30);
            body.btns.SetActive(false);
            On(body.bodyEdit.onEndEdit, body, "OnEndEdit");
            On(body.bodyEdit.onValueChanged, body, "OnValueChanged");
            On(body.bodyEdit.onSelect, body, "OnSelect");
            On(body.bodyEdit.onDeselect, body, "OnDeselect");
            file.body = body;
            file.app = Stretch(UI("app", panel.transform, 0, 0));

            // The microphone spectrum view an XML file with <prefab> gets: the analyser, its device list and 16 bars.
            GameObject vis = UI("uiAudioVisualizer", null, 200, 120, typeof(AudioSource), typeof(uiAudioVisualizer));
            var analyser = vis.GetComponent<uiAudioVisualizer>();
            analyser.dropdown = UI("Device", vis.transform, 160, 30, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            analyser.dropdown.captionText = Text("Label", analyser.dropdown.transform, "", 160, 30);
            On(analyser.dropdown.onValueChanged, analyser, "OnValueChanged");
            for (int i = 0; i < 16; i++)
            {
                var bar = At(UI("Bar" + i, vis.transform, 10, 0, typeof(Image), typeof(uiAudioVisualizerChild)), -90 + 12 * i, 0).GetComponent<uiAudioVisualizerChild>();
                (bar.bandFrequency, bar.audioController) = (i, analyser);
            }
            file.uiAudioVisualizer = Prefab(vis);
            return Prefab(panel);
        }
    }
}
