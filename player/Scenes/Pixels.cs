// Scene "Pixels": the pixel layer editor, the image prototypes, the microphone widgets and the webcam test (DESIGN.md "Scenes").
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The builder that Register lists under "Pixels". Unlike DesktopWorld, it takes no main or
        /// canvas, so it makes its own event system and canvas.
        /// </summary>
        static void Pixels()
        {
            // Unity UI sends pointer, click and drag events only while an EventSystem exists, so
            // it is made before any widget.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject canvas = Canvas();

            // The layer editor fills the screen; its layers and the crop frame are anchored at its
            // lower-left corner with that pivot, so anchoredPosition is one space for both (pixEditor.SetCrop).
            GameObject editorObject = UI("Editor", canvas.transform, 0, 0, typeof(pixEditor));
            Stretch(editorObject);
            var editor = editorObject.GetComponent<pixEditor>();
            GameObject layers = UI("Layers", editorObject.transform, 0, 0, typeof(pixLayers));
            Stretch(layers);
            // The link runs both ways: pixLayers gets the editor, and the editor gets the Layers
            // transform as the parent for its layers.
            layers.GetComponent<pixLayers>().editor = editor;
            editor.layers = layers.transform;
            // Layer gets no parent because it is not shown itself; it becomes the editor's
            // imageLayerPrefab, the template for each image layer.
            GameObject layer = Corner(UI("Layer", null, 100, 100, typeof(RawImage), typeof(pixImageLayer)));
            // The texture is 100 x 100 pixels, the same as the layer's own 100 x 100 size.
            layer.GetComponent<RawImage>().texture = new Texture2D(100, 100);
            layer.GetComponent<pixImageLayer>().layerImage = layer.GetComponent<RawImage>();
            editor.imageLayerPrefab = Prefab(layer);
            GameObject crop = Corner(UI("Crop", editorObject.transform, 100, 100, typeof(RawImage), typeof(pixToolLayer)));
            // White at 0.3 alpha, so the layers under the crop frame stay visible through it.
            crop.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.3f);
            editor.crop = crop.GetComponent<pixToolLayer>();

            // The older prototypes.
            GameObject imageLayer = At(UI("ImageLayer", canvas.transform, 100, 100, typeof(RawImage), typeof(ImageLayer)), -600, 300);
            // ImageLayer's layerImage is the RawImage on its own object, not on a child.
            imageLayer.GetComponent<ImageLayer>().layerImage = imageLayer.GetComponent<RawImage>();
            GameObject imageCanvas = At(UI("ImageCanvas", canvas.transform, 400, 300, typeof(ImageCanvas)), -600, -200);
            GameObject background = UI("Background", imageCanvas.transform, 400, 300, typeof(RawImage));
            // The background texture is 400 x 300, the same as the ImageCanvas and Background
            // rects.
            background.GetComponent<RawImage>().texture = new Texture2D(400, 300);
            imageCanvas.GetComponent<ImageCanvas>().background = background.GetComponent<RawImage>();
            GameObject imageEditor = UI("ImageEditor", canvas.transform, 0, 0, typeof(ImageEditor));
            Stretch(imageEditor);
            // Corner runs before At, so the crop's anchors and pivot are already at the editor's
            // lower-left corner when it is placed.
            imageEditor.GetComponent<ImageEditor>().crop = At(Corner(UI("Crop", imageEditor.transform, 200, 100, typeof(RawImage))), 10, 20).GetComponent<RawImage>();
            GameObject maker = At(UI("ImageMaker", canvas.transform, 400, 50, typeof(RawImage), typeof(imageMaker)), 0, 400);
            maker.GetComponent<imageMaker>().foo = maker.GetComponent<RawImage>();
            var clip = UI("ClipboardTest", canvas.transform, 600, 300, typeof(ClipboardTest)).GetComponent<ClipboardTest>();
            clip.clipboardTextureImage = UI("Clipboard", clip.transform, 100, 100, typeof(RawImage)).GetComponent<RawImage>();
            clip.screenshotTextureImage = UI("Screenshot", clip.transform, 100, 100, typeof(RawImage)).GetComponent<RawImage>();
            clip.testTextureImage = UI("Test", clip.transform, 100, 100, typeof(RawImage)).GetComponent<RawImage>();

            // The microphone widget: the level bar's grandparent gives the full width; the mouth
            // atlas is a strip of eight square frames.
            var mic = At(UI("Microphone", canvas.transform, 300, 120, typeof(Image), typeof(uiMicrophone)), 600, 300).GetComponent<uiMicrophone>();
            mic.level = UI("Level", UI("Meter", mic.transform, 300, 20).transform, 0, 20, typeof(Image)).GetComponent<Image>();
            mic.mouth = UI("Mouth", mic.transform, 64, 64, typeof(RawImage)).GetComponent<RawImage>();
            // Eight square frames of 64 x 64 side by side: 8 x 64 = 512 wide, 64 high.
            mic.mouthAtlas = new Texture2D(512, 64);
            mic.dropdown = UI("Dropdown", mic.transform, 300, 30, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            On(mic.dropdown.onValueChanged, mic, "OnValueChanged");

            // The spectrum sits three levels under its panel, whose height it takes, with 16 bars.
            GameObject panel = At(UI("Visualizer", canvas.transform, 400, 334, typeof(Image)), 600, -200);
            // The Spectrum object holds the AudioSource, the VideoPlayer and the visualizer, so
            // all three share one object for the bars to read from.
            GameObject spectrum = UI("Spectrum", UI("Content", UI("View", panel.transform, 400, 300).transform, 400, 300).transform, 400, 300, typeof(AudioSource), typeof(VideoPlayer), typeof(uiAudioVisualizer));
            spectrum.GetComponent<AudioSource>().loop = true;
            spectrum.GetComponent<VideoPlayer>().playOnAwake = false;
            var vis = spectrum.GetComponent<uiAudioVisualizer>();
            vis.audioGroupMaster = new AudioMixerGroup { name = "Master" };
            vis.audioGroupMicrophone = new AudioMixerGroup { name = "Microphone" };
            vis.dropdown = UI("Dropdown", panel.transform, 400, 30, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            On(vis.dropdown.onValueChanged, vis, "OnValueChanged");
            // The bars are 20 wide and spaced every 25, so bar i starts at x = i * 25. Bar 15
            // starts at 375 and ends at 395, inside the 400-wide spectrum.
            for (int i = 0; i < 16; i++)
            {
                // The bars start 0 high; Corner puts each bar's anchor and pivot at the spectrum's
                // lower-left corner.
                var bar = At(Corner(UI("Bar" + i, spectrum.transform, 20, 0, typeof(Image), typeof(uiAudioVisualizerChild))), i * 25, 0).GetComponent<uiAudioVisualizerChild>();
                // The band is the bar's index, from 0 to 15.
                bar.bandFrequency = i;
                bar.audioController = vis;
            }

            // The 3D webcam test: a screen whose renderer gets the camera's picture.
            GameObject cam = new GameObject("WebCam", typeof(DisplayWebCam));
            // Passing false keeps the screen's zero local position, so it sits at the WebCam
            // object's origin.
            new GameObject("Screen", typeof(MeshFilter), typeof(MeshRenderer)).transform.SetParent(cam.transform, false);
        }

        /// <summary>Anchors and pivots a UI object at its parent's lower-left corner.</summary>
        static GameObject Corner(GameObject go)
        {
            // The cast throws if the object has a plain Transform, so Corner works only on UI
            // objects.
            var rt = (RectTransform)go.transform;
            // With both anchors at one point, sizeDelta is the real size, and anchoredPosition is
            // the offset from the parent's lower-left corner to the object's own lower-left
            // corner.
            rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.zero;
            // Corner returns the same object so that calls can nest, as in At(Corner(UI(...))).
            return go;
        }
    }
}
