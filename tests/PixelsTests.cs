/*
 * Drives the Pixels scene through the player's command language and checks layer import, paste,
 * crop, scale, alpha, flip, rotate, merge, save and delete, plus the image, audio and camera
 * widgets. Tests that need the clipboard helper start a python script. When a clipboard image is
 * given, the script runs on a fresh Xvfb display whose clipboard xclip has filled with a PNG.
 * Every process started this way is recorded and killed in Dispose. Each instance takes an
 * exclusive lock file when it is constructed, so test processes on one machine take turns using
 * the helper's fixed folders. Until polls frame by frame for results that arrive asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PixelsTests : SceneTest, IDisposable
{
    /// <summary>
    /// E prefixes a "set" command aimed at the pixEditor component, so E + "doLayerPath true" sets
    /// that member. L is the path an instantiated layer gets under Layers. C is the crop rectangle.
    /// </summary>
    const string E = "set Canvas/Editor pixEditor.", L = "Canvas/Editor/Layers/Layer(Clone)", C = "Canvas/Editor/Crop";
    /// <summary>
    /// Holds every process Spawn starts, so Dispose can kill each one with its children.
    /// </summary>
    readonly List<Process> m_Procs = new List<Process>();
    // The helper's folders (/Users/.../AI/clipboard) are fixed by the code and shared by every test run on
    // this machine: one run's helper would answer another's trigger. A test holds this lock while it runs
    // (an flock, let go when the process ends however it ends).
    readonly FileStream m_Lock = Lock();
    /// <summary>
    /// Opening with FileShare.None throws IOException while any other handle on the file is open.
    /// The loop therefore waits with no limit, trying again every 50 ms.
    /// </summary>
    static FileStream Lock()
    {
        // The file sits in the shared temp folder, so every test process on the machine contends
        // for the same lock.
        string path = Path.Combine(Path.GetTempPath(), "carpet-clipboard-folders.lock");
        while (true)
            try { return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
            catch (IOException) { System.Threading.Thread.Sleep(50); }
    }
    Transform Layers => Find("Canvas/Editor/Layers").transform;
    pixEditor Editor => Find("Canvas/Editor").GetComponent<pixEditor>();
    /// <summary>
    /// The RawImage texture is cast, so a texture of another type throws InvalidCastException here
    /// rather than giving null.
    /// </summary>
    static Texture2D Tex(string path) => (Texture2D)Find(path).GetComponent<RawImage>().texture;
    static RectTransform R(string path) => (RectTransform)Find(path).transform;

    // A w x h PNG, red left of column split, green from it on.
    string Png(string name, int w, int h, int split = 99)
    {
        var t = new Texture2D(w, h);
        // Index i maps to column i % w and row i / w. With split 5 on a 10-wide image, columns 0–4
        // are red and 5–9 green. Split 0 makes the image all green, and the default of 99 makes
        // any narrower image all red.
        for (int i = 0; i < w * h; i++) t.SetPixel(i % w, i / w, i % w < split ? Color.red : Color.green);
        // The assignment inside the call turns name into the full path under Data, and that path
        // is what is returned.
        System.IO.File.WriteAllBytes(name = Path.Combine(Data, name), t.EncodeToPNG());
        return name;
    }
    Process Spawn(string exe, string args, string display, bool read = true)
    {
        // With read false, stdout is not redirected. That is used for xclip, which is only waited
        // on. The other spawns read one line from their output.
        var si = new ProcessStartInfo(exe, args) { RedirectStandardOutput = read };
        // A null display leaves the inherited environment untouched.
        if (display != null) si.Environment["DISPLAY"] = display;
        Process p = Process.Start(si); m_Procs.Add(p); return p;
    }
    // The helper replacement (stubs/), on an X display whose clipboard holds the given image.
    void Helper(string clipboard, params string[] files)
    {
        string display = null;
        if (clipboard != null)
        {
            // With -displayfd 1, Xvfb writes the display number it picked to stdout once it is
            // serving. Reading that line both waits for the server and yields the ":N" passed on
            // as DISPLAY.
            display = ":" + Spawn("Xvfb", "-displayfd 1 -nolisten tcp", null).StandardOutput.ReadLine();
            // xclip is waited on before the helper starts, so the clipboard already holds the
            // image/png data when the helper can first be asked.
            Spawn("xclip", "-selection clipboard -t image/png -i " + clipboard, display, false).WaitForExit();
        }
        // Each file becomes its own --file argument. Reading one line blocks until the helper
        // prints something, so the test goes on only after that first output.
        Spawn("python3", Script() + string.Concat(files.Select(f => " --file " + f)), display).StandardOutput.ReadLine();
    }
    /// <summary>
    /// CallerFilePath fills in this source file's path at compile time, so the script is found
    /// beside the tests folder whatever the working directory is.
    /// </summary>
    static string Script([System.Runtime.CompilerServices.CallerFilePath] string me = "") => Path.Combine(Path.GetDirectoryName(me), "../stubs/clipboard_helper.py");
    void Until(Func<bool> done)
    {
        // At most 500 rounds of one frame plus 10 ms. The assertion below calls done again, so a
        // timeout fails the test rather than passing silently.
        for (int i = 0; i < 500 && !done(); i++) { Run("frames 1"); System.Threading.Thread.Sleep(10); }
        Assert.True(done());
    }
    // The editor with one layer per file, imported through doLayerPath.
    void Imported(params string[] files)
    {
        // With no clipboard, no Xvfb is started and the helper runs without a DISPLAY set.
        Helper(null, files);
        Start("Pixels");
        Run(E + "doLayerPath true");
        // Waits for one layer per file whose texture is no longer 100 wide. The condition relies
        // on no imported PNG being exactly 100 pixels wide.
        Until(() => Layers.childCount == files.Length && Layers.Cast<Transform>().All(t => t.GetComponent<RawImage>().texture.width != 100));
    }
    // Shift-press on the object, move 100 right, hold still: the size reached stays.
    void ShiftDragThenHold(string at, string scaled)
    {
        Vector2 p = Player.Player.ScreenPoint(Find(at));
        // Presses on the object itself, then moves 100 screen pixels right of that point while
        // Shift and the button stay down.
        Run(MouseOn(at), "hold LeftShift", "hold Mouse0", FormattableString.Invariant($"mouse {p.x + 100} {p.y}"));
        // The size right after the move is kept. The five still frames that follow must leave it
        // unchanged, showing that scaling stops when the pointer stops.
        Vector2 moved = R(scaled).sizeDelta;
        Run("frames 5", "release Mouse0", "release LeftShift");
        Assert.Equal(moved, R(scaled).sizeDelta);
    }
    /// <summary>
    /// PixelsTests lists IDisposable again in its base list, so the interface maps to this method
    /// and not to the hidden SceneTest.Dispose. That is why base.Dispose is called explicitly.
    /// </summary>
    public new void Dispose()
    {
        // Kill(true) kills the whole process tree. An exception, for example from a process that
        // has already exited, is swallowed so the remaining processes are still killed.
        foreach (Process p in m_Procs) try { p.Kill(true); p.WaitForExit(); } catch { }
        base.Dispose();
        // The lock is released last, after the player has quit and Data is gone, so the next
        // waiting test starts with no player of this test still running.
        m_Lock.Dispose();
    }

    [Fact]
    public void CtrlVPastesIntoANewSelectedLayer()
    {
        Helper(Png("c.png", 30, 20));
        Start("Pixels");
        // The paste goes through the helper, which reads the 30x20 image from the Xvfb clipboard,
        // so the result is polled for below.
        Run("key LeftControl+V");
        Until(() => Tex(L).width == 30);
        Assert.Same(Layers.GetChild(0).GetComponent<pixImageLayer>(), Editor.selectedLayer);
        // The new layer's rect takes the pasted image's pixel size.
        Assert.Equal(new Vector2(30, 20), R(L).sizeDelta);
    }

    [Fact]
    public void PathImportsTheChosenFilesStalkIsAnswered()
    {
        string last = Png("b.png", 4, 3);
        Imported(Png("a.png", 8, 6), last);
        // The last imported file's layer ends up selected, and its path becomes the editor's path.
        Assert.Same(Layers.GetChild(1).GetComponent<pixImageLayer>(), Editor.selectedLayer);
        Assert.Equal(last, Editor.path);
        Run(E + "stalkClipboard true");
        // The test takes the trigger.in file disappearing to mean the helper has picked up the
        // request.
        Until(() => !System.IO.File.Exists("/Users/sampleuser/AI/clipboard/trigger.in"));
    }

    [Fact]
    public void PathRequestWaitsForItsOwnAnswer()
    {
        const string Dir = "/Users/sampleuser/AI/clipboard/";
        Directory.CreateDirectory(Dir);
        System.IO.File.WriteAllText(Dir + "trigger.out", Png("old.png", 8, 6) + "\n"); // an earlier request's answer
        Start("Pixels");
        Run(E + "doLayerPath true");
        System.IO.File.Delete(Dir + "trigger.in"); // the helper takes the request; the user is still choosing
        Run("frames 3");
        System.IO.File.WriteAllText(Dir + "trigger.out", Png("new.png", 4, 3) + "\n");
        Until(() => Layers.childCount > 0 && Tex(L).width != 100);
        // A width of 4, not 8, shows that the stale answer written before the request was not
        // taken as its reply.
        Assert.Equal(4, Tex(L).width);
    }

    [Fact]
    public void PressSelectsDragMovesShiftDragScalesLayerAndCrop()
    {
        Imported(Png("a.png", 40, 10), Png("b.png", 4, 4));
        // The click selects the first layer and the drag moves it by (100,50). The Shift-drag of
        // 40 doubles the 40x10 layer to 80x20, keeping its aspect.
        Run("click " + L, "drag " + L + " 100 50", "hold LeftShift", "drag " + L + " 40 0", "release LeftShift");
        Assert.Same(Layers.GetChild(0).GetComponent<pixImageLayer>(), Editor.selectedLayer);
        Assert.Equal(new Rect(100, 50, 80, 20), new Rect(R(L).anchoredPosition, R(L).sizeDelta));
        Run("drag " + C + " 110 60", "hold LeftShift", "drag " + C + " -80 -90", "release LeftShift");
        Assert.Equal(new Rect(110, 60, 20, 10), new Rect(R(C).anchoredPosition, R(C).sizeDelta));
        // Going by the assertion below, the tuple is read as width, height, x, y: (4,3,103,52)
        // gives a 4x3 crop at (103,52).
        Run(E + "cropSizePos (4,3,103,52)", E + "doSizeCrop true");
        Assert.Equal(new Rect(103, 52, 4, 3), new Rect(R(C).anchoredPosition, R(C).sizeDelta));
    }

    [Fact]
    public void CropCutsSaveWritesDeleteRemoves()
    {
        Imported(Png("a.png", 10, 10, 5));
        // With the layer moved to (100,50) and the crop at (103,52), the cut starts 3 columns and
        // 2 rows into the texture.
        Run("drag " + L + " 100 50", E + "cropSizePos (4,3,103,52)", E + "doSizeCrop true", E + "doLayerCrop true");
        Until(() => Tex(L).width == 4);
        Assert.Equal(new Vector2(103, 52), R(L).anchoredPosition);
        // On row 1 the cut's columns 0–3 are texture columns 3–6. With split 5 that gives red,
        // red, green, green.
        Assert.Equal(new[] { Color.red, Color.red, Color.green, Color.green }, Enumerable.Range(0, 4).Select(x => Tex(L).GetPixel(x, 1)));
        string saved = Path.Combine(Data, "out.png");
        Run(E + "path " + saved, E + "doLayerSave true");
        // Saving writes exactly the PNG encoding of the layer's current texture.
        Assert.Equal(Tex(L).EncodeToPNG(), System.IO.File.ReadAllBytes(saved));
        Run("key Delete", "key Delete"); // the second with no layer selected
        Assert.Equal(0, Layers.childCount);
        // The second Delete, with nothing selected, must not log an exception.
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void CropPastTheTextureEdgeKeepsPixelsInPlace()
    {
        Imported(Png("a.png", 10, 10, 5));
        // The layer stays where it was imported and the crop is 8x4 at (5,3), so on row 1 the cut
        // reads texture columns 5 to 12 of a 10-wide texture.
        Run(E + "cropSizePos (8,4,5,3)", E + "doSizeCrop true", E + "doLayerCrop true");
        Until(() => Tex(L).width == 8);
        // Cut columns 0 and 4 are texture columns 5 and 9, both green. Cut column 5 falls past the
        // edge and comes out clear, not shifted or stretched.
        Assert.Equal(new[] { Color.green, Color.green, Color.clear }, new[] { 0, 4, 5 }.Select(x => Tex(L).GetPixel(x, 1)));
    }

    [Fact]
    public void ScaleAlphaFlipRotateMerge()
    {
        // Layer a is red on its left half and green on its right. Layer b, with split 0, is all
        // green.
        Imported(Png("a.png", 10, 6, 5), Png("b.png", 10, 6, 0));
        // A Shift-drag of 10 takes the 10x6 layer to 20x12, and doLayerScale then resamples the
        // texture to that size.
        Run("hold LeftShift", "drag " + L + " 10 0", "release LeftShift", E + "doLayerScale true");
        Assert.Equal(new Vector2(20, 12), new Vector2(Tex(L).width, Tex(L).height));
        Run(E + "doLayerAlpha true", E + "doLayerFlipH true");
        // Alpha is halved, and the horizontal flip brings the green right edge to column 0.
        Assert.Equal(new Color(0, 1, 0, 0.5f), Tex(L).GetPixel(0, 0));
        Run(E + "doLayerRotate true");
        // Rotation swaps the rect's width and height, and pixel (0,0) now comes from a red part of
        // the image.
        Assert.Equal(new Vector2(12, 20), R(L).sizeDelta);
        Assert.Equal(new Color(1, 0, 0, 0.5f), Tex(L).GetPixel(0, 0));
        // With the green channel left out of the merge, the merged pixel's G is 0.
        Run(E + "mergeMethod average", E + "mergeChannelG false", E + "doLayerMerge true");
        Assert.Equal(new Color(0.5f, 0, 0, 0.75f), Tex(L).GetPixel(0, 0));
        Run(E + "doLayerFlipV true");
        // The vertical flip brings a green pixel to (0,0) and keeps the merged alpha.
        Assert.Equal(new Color(0, 1, 0, 0.75f), Tex(L).GetPixel(0, 0));
    }

    [Fact]
    public void ImageLayerAndClipboardTestPaste()
    {
        Directory.CreateDirectory("/Users/bramevik/AI/clipboard");
        // An 8x6 PNG is put where the helper keeps clipboard.png, so ImageLayer and the
        // ClipboardTest view show it when the scene starts.
        System.IO.File.Copy(Png("old.png", 8, 6), "/Users/bramevik/AI/clipboard/clipboard.png", true);
        Helper(Png("c.png", 30, 20));
        Start("Pixels");
        Run("frames 3");
        Assert.Equal(new Vector2(8, 6), R("Canvas/ImageLayer").sizeDelta);
        Assert.Equal(8, Tex("Canvas/ClipboardTest/Clipboard").width);
        // The screenshot texture is as wide as the screen.
        Assert.Equal(Screen.width, Tex("Canvas/ClipboardTest/Screenshot").width);
        // Command+V makes the helper read the 30x20 image from the Xvfb clipboard, and both views
        // switch to it.
        Run("key LeftCommand+V");
        Until(() => Tex("Canvas/ImageLayer").width == 30 && Tex("Canvas/ClipboardTest/Clipboard").width == 30);
        Run("drag Canvas/ImageLayer 50 20");
        Assert.Equal(new Vector2(-550, 320), R("Canvas/ImageLayer").anchoredPosition);
        Run("hold LeftShift", "drag Canvas/ImageLayer 100 0", "release LeftShift");
        // A Shift-drag of 100 only has to grow the width past the pasted 30.
        Assert.True(R("Canvas/ImageLayer").sizeDelta.x > 30);
        ShiftDragThenHold("Canvas/ImageLayer", "Canvas/ImageLayer");
    }

    [Fact]
    public void ImageCanvasImageEditorImageMaker()
    {
        Start("Pixels");
        Run("drag Canvas/ImageCanvas 50 20");
        // Dragging ImageCanvas moves its Background child by the drag amount.
        Assert.Equal(new Vector2(50, 20), R("Canvas/ImageCanvas/Background").anchoredPosition);
        Run("hold LeftShift", "drag Canvas/ImageCanvas 100 0", "release LeftShift");
        Assert.True(R("Canvas/ImageCanvas/Background").sizeDelta.x > 400);
        ShiftDragThenHold("Canvas/ImageCanvas", "Canvas/ImageCanvas/Background");
        // takeIt captures into the crop texture, and one frame later the capture is there.
        Run("set Canvas/ImageEditor ImageEditor.takeIt true", "frames 1");
        // An untouched crop captures a 200x100 area that is entirely black.
        Assert.Equal(200 * 100, Tex("Canvas/ImageEditor/Crop").GetPixels().Count(c => c == Color.black));
        // The crop is moved so that only 50 of its columns are still on screen.
        Run("set Canvas/ImageEditor/Crop RectTransform.anchoredPosition (" + (Screen.width - 50) + ",20)", "set Canvas/ImageEditor ImageEditor.takeIt true", "frames 1");
        // Column 49 is the last captured screen column. Column 50 lies off screen and is left
        // clear.
        Assert.Equal(new[] { Color.black, Color.clear }, new[] { 49, 50 }.Select(x => Tex("Canvas/ImageEditor/Crop").GetPixel(x, 0)));
        Texture2D made = Tex("Canvas/ImageMaker");
        Assert.Equal(new Vector2(Screen.width, 50), new Vector2(made.width, made.height));
        Assert.Equal(Color.red, made.GetPixel(7, 7));
        // The made texture is screen-wide and 50 high. Pixel (7,7) is red and the one above it is
        // not.
        Assert.NotEqual(Color.red, made.GetPixel(7, 8));
    }

    [Fact]
    public void MicrophoneLevelAndMouthFollowTheLoudness()
    {
        Start("Pixels");
        var mic = Find("Canvas/Microphone").GetComponent<uiMicrophone>();
        // The dropdown lists the devices in the same order Microphone.devices gives them.
        Assert.Equal(Microphone.devices, mic.dropdown.options.Select(o => o.text));
        // microphoneClip is private, so reflection reads it in order to write samples into it.
        var clip = (AudioClip)typeof(uiMicrophone).GetField("microphoneClip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mic);
        // Every sample is set to 0.5.
        clip.SetData(Enumerable.Repeat(0.5f, clip.samples).ToArray(), 0); // someone speaks
        Texture mouth = Tex("Canvas/Microphone/Mouth");
        Run("frames 2");
        // Unity's overloaded == reports a destroyed object as null. The texture taken before the
        // two frames has therefore been destroyed.
        Assert.True(mouth == null); // each frame's mouth lets go of the last
        Assert.Equal(150, R("Canvas/Microphone/Meter/Level").sizeDelta.x);
        Assert.Equal(256, mic.mouthAtlasX);
    }

    [Fact]
    public void VisualizerBarsFollowTheBands()
    {
        Start("Pixels");
        const string V = "Canvas/Visualizer/View/Content/Spectrum";
        GameObject s = Find(V);
        var vis = s.GetComponent<uiAudioVisualizer>();
        Assert.Equal(Microphone.devices, vis.dropdown.options.Select(o => o.text));
        AudioClip clip = s.GetComponent<AudioSource>().clip;
        // A sine of amplitude 0.8, advancing 0.3 radians per sample, gives the spectrum energy to
        // sort into bands.
        clip.SetData(Enumerable.Range(0, clip.samples).Select(i => Mathf.Sin(i * 0.3f) * 0.8f).ToArray(), 0);
        Run("frames 3");
        float[] bars = Enumerable.Range(0, 16).Select(i => ((RectTransform)s.transform.GetChild(i)).sizeDelta.y).ToArray();
        // Each nonzero band sets its bar to 300 times its value, to 3 decimal places. Zero bands
        // are not checked.
        for (int i = 0; i < 16; i++) if (vis.audioBandBuffer[i] > 0) Assert.Equal(vis.audioBandBuffer[i] * 300, bars[i], 3);
        Assert.Contains(bars, h => h > 0);
        // After refresh, the VideoPlayer sends its audio to this AudioSource, which outputs to the
        // "Master" mixer group.
        Run("set " + V + " uiAudioVisualizer.refresh true");
        Assert.Same(s.GetComponent<AudioSource>(), s.GetComponent<UnityEngine.Video.VideoPlayer>().GetTargetAudioSource(0));
        Assert.Equal("Master", s.GetComponent<AudioSource>().outputAudioMixerGroup.name);
    }

    [Fact]
    public void MicrophonesFallBackFromAnUnpluggedDeviceAndSilenceGivesZeroBands()
    {
        // A fresh player is made without loading a scene, so the prefs below are in place before
        // Pixels starts.
        P = new Player.Player(Data);
        Run("pref uiMicrophone 2", "pref uiAudioVisualizer 2", "scene Pixels"); // saved when a third microphone was in
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
        // A saved device index with no device behind it falls back to the named device, and no
        // exception is logged.
        Assert.Equal("Stand-in Microphone", Find("Canvas/Microphone").GetComponent<uiMicrophone>().microphoneName);
        var vis = Find("Canvas/Visualizer/View/Content/Spectrum").GetComponent<uiAudioVisualizer>();
        Assert.Equal("Stand-in Microphone", vis.selectedDevice);
        // Every band stays at exactly 0 while the device gives no sound.
        Assert.All(vis.audioBandBuffer, b => Assert.Equal(0f, b)); // the stand-in microphone is silent
    }

    [Fact]
    public void WebCamOnTheRenderer()
    {
        Start("Pixels");
        // The log line names the camera that was found.
        Assert.Contains("Webcam available: Stand-in Camera", Log);
        var cam = (WebCamTexture)Find("WebCam/Screen").GetComponent<Renderer>().material.mainTexture;
        // The renderer's material has a playing WebCamTexture that is 640 wide.
        Assert.True(cam.isPlaying && cam.width == 640);
    }
}
