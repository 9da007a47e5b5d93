/*
 * Drives the desktop scene through scripted input to check each kind of window view: image, text,
 * audio, video, webcam, app, XML, folder, unknown file and chat. Each test saves a desktop whose
 * one window _1 points at a URL, mostly a file it writes under Data. It then starts the scene and
 * inspects the view child the window builds, such as _image or _audio. Audio and video inputs are
 * generated in memory as minimal MP3 frames and an MP4 header. Commands passed to Run press, drag,
 * click, type and set fields, and each assertion reads back component state or the saved file.
 */
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The window views: each test opens a saved window _1 (320x240) on a file it makes.
public class ViewsTests : SceneTest
{
    /// <summary>
    /// Path of the one saved window; every view child is looked up beneath it, e.g. W + "/_audio".
    /// </summary>
    const string W = "Canvas/Desktop/_1";
    T Get<T>(string path) => Find(path).GetComponent<T>();
    Vector2 Size(string path) => ((RectTransform)Find(path).transform).sizeDelta;

    void Open(string url)
    {
        // The saved desktop lives in carpet/memory_carpet.xml, so the folder must exist before the
        // file is written.
        Directory.CreateDirectory(Path.Combine(Data, "carpet"));
        // The window is saved at screen (500, 400) with size 320x240; the move and resize checks
        // below start from these numbers.
        File("carpet/memory_carpet.xml", $"<carpet><birth>1</birth><xp>3</xp><desktop><_1><url>{url}</url><uid>1</uid><position>(500.00, 400.00, 0.00)</position><sizeDelta>(320.00, 240.00)</sizeDelta><flag /></_1></desktop><world /></carpet>");
        Start("Desktop");
        // Ten frames pass so the scene loads the memory file and builds the window's view before
        // any assertion runs.
        Run("frames 10");
    }
    // The video header is read off the main thread: runs frames until the view is playing.
    void Until(System.Func<bool> ok) { for (int i = 0; i < 300 && !ok(); i++) Run("frames 1"); Run("frames 2"); }
    /// <summary>
    /// Holding LeftControl turns the window drag into a resize: dx and dy are added to the window
    /// size, as the image test's width going from 320 to 420 shows.
    /// </summary>
    void Resize(int dx, int dy) => Run("hold LeftControl", $"drag {W} {dx} {dy}", "release LeftControl");
    static string Read(string file) => System.IO.File.ReadAllText(file);
    /// <summary>
    /// Writes raw bytes and returns the full path, which Open then stores as the window's url.
    /// </summary>
    string Bytes(string name, byte[] b) { string p = Path.Combine(Data, name); System.IO.File.WriteAllBytes(p, b); return p; }

    // A 2 s tone: MPEG-1 Layer III mono frames (32 kb/s, 44.1 kHz), each granule holding one spectral line.
    internal static byte[] Mp3()
    {
        string g = "000000000101" + new string('0', 9) + "11010010" + new string('0', 29) + "1";
        // Each frame body is 18 zero bits, two copies of the granule g, a fixed tail, and zero
        // padding up to 800 bits, which is 100 bytes.
        string bits = (new string('0', 18) + g + g + "0111001110").PadRight(800, '0');
        // 104 bytes per frame: the four header bytes plus the 100-byte body; at 32 kb/s and 44.1
        // kHz a Layer III frame is 144 × 32000 / 44100 ≈ 104 bytes.
        byte[] f = new byte[104]; new byte[] { 0xFF, 0xFB, 0x10, 0xC0 }.CopyTo(f, 0);
        // Packs the bit string most significant bit first: bit i goes to body byte i / 8 under
        // mask 0x80 >> (i % 8), so bit 9 sets 0x40 in the second body byte.
        for (int i = 0; i < 800; i++) if (bits[i] == '1') f[4 + i / 8] |= (byte)(0x80 >> (i % 8));
        // 77 identical frames of 1152 samples at 44100 Hz last about 77 × 0.0261 ≈ 2.01 s, which
        // the audio label shows as 2.
        return Enumerable.Repeat(f, 77).SelectMany(x => x).ToArray();
    }
    // A 5 s 640x360 MP4 header: moov with mvhd and a trak's tkhd.
    static byte[] Mp4()
    {
        byte[] mvhd = new byte[100], tkhd = new byte[84];
        // mvhd's timescale at offset 12 is 1000 units per second and its duration at offset 16 is
        // 5000 units, so 5 s; tkhd's width and height at offsets 76 and 80 are 16.16 fixed point,
        // hence the << 16.
        BE(mvhd, 12, 1000); BE(mvhd, 16, 5000); BE(tkhd, 76, 640 << 16); BE(tkhd, 80, 360 << 16);
        return Box("moov", Box("mvhd", mvhd), Box("trak", Box("tkhd", tkhd)));
    }
    /// <summary>
    /// Big-endian write of four bytes: 5000 becomes 00 00 13 88.
    /// </summary>
    static void BE(byte[] b, int at, int v) { for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i)); }
    static byte[] Box(string type, params byte[][] parts)
    {
        // A box's size counts its own 8-byte header plus every part, e.g. tkhd with 84 payload
        // bytes is 92 long.
        byte[] b = new byte[8]; BE(b, 0, 8 + parts.Sum(p => p.Length)); Encoding.ASCII.GetBytes(type).CopyTo(b, 4);
        return b.Concat(parts.SelectMany(p => p)).ToArray();
    }

    [Fact]
    public void ImageShowsAtItsAspectAndRefitsWhenTheWindowIsResized()
    {
        // An 8x4 texture has aspect 2:1, so in a 320-wide window it shows at 320x160.
        Open(Bytes("pic.png", new Texture2D(8, 4).EncodeToPNG()));
        Assert.Equal(8, Get<RawImage>($"{W}/_image").texture.width);
        Assert.Equal("(320.00, 160.00)", Size($"{W}/_image").ToString());
        // Widening the window by 100 px refits the image to 420 wide with the same aspect,
        // 420x210.
        Resize(100, 0);
        Assert.Equal("(420.00, 210.00)", Size($"{W}/_image").ToString());
    }

    [Fact]
    public void TextShowsAndEditShowsTheField()
    {
        Open(File("a.txt", "hello"));
        Assert.Equal("hello", Get<TMP_Text>($"{W}/_text/Text").text);
        // Setting the edit field directly is enough to turn on the Edit child.
        Run($"set {W}/_text uiText.edit true");
        Assert.True(Find($"{W}/_text/Edit").activeSelf);
    }

    [Fact]
    public void AudioPlaysWithItsButtonsLabelBarAndLoudness()
    {
        Open(Bytes("t.mp3", Mp3()));
        string a = $"{W}/_audio";
        AudioSource s = Get<AudioSource>(a);
        Assert.True(s.isPlaying);
        // The label starts with the file name, then the current and total whole seconds.
        Assert.StartsWith("t.mp3\n0 of 2", Get<TMP_Text>($"{a}/Label").text);
        Assert.True(Size($"{a}/Scrub/Position").x > 0);
        Assert.True(Get<RawImage>($"{a}/Loudness").color.b > 0.1f);
        Assert.Equal(Color.white, ((Texture2D)Get<RawImage>(a).texture).GetPixel(320, 240));
        // Play toggles, so pressing it on a playing clip pauses; Loop turns looping on.
        Run($"press {a}/Play", $"press {a}/Loop");
        Assert.False(s.isPlaying);
        Assert.True(s.loop);
        Assert.Equal(Color.gray, Get<Image>($"{a}/Play").color);
        float t = s.time, l = s.clip.length;
        Run($"press {a}/Forwardx2", $"press {a}/Forward");
        // Both seeks together move the time by 0.11 of the clip length, checked to three decimals.
        Assert.Equal(t + 0.11f * l, s.time, 3);
        Run($"press {a}/Rewind", $"press {a}/Rewindx2", $"press {a}/Rewindx2", $"slide {a}/Volume 0.5");
        // Three rewinds from there end at 0, so rewinding is expected to stop at the start rather
        // than go negative.
        Assert.Equal(0, s.time);
        Assert.Equal(0.5f, s.volume);
        Texture map = Get<RawImage>(a).texture;
        Resize(100, 0);
        // The new width 420 is stored in PlayerPrefs, and the map texture is redrawn at 840, twice
        // that width.
        Assert.Equal(420, PlayerPrefs.GetInt("uiAudioWidth"));
        Assert.Same(map, Get<RawImage>(a).texture); // the map is redrawn in its own texture
        Assert.Equal(840, map.width);
    }

    [Fact]
    public void AudioScrubDragSeeksAndDoubleClickJumps()
    {
        Open(Bytes("t.mp3", Mp3()));
        string a = $"{W}/_audio";
        AudioSource s = Get<AudioSource>(a);
        Run($"press {a}/Play");
        // w is the expected fill width after the drag: the current bar plus the 64 px dragged.
        float w = Size($"{a}/Scrub/Position").x + 64;
        Run($"drag {a}/Scrub 64 0");
        // The scrub maps its 320 px to the whole clip, so the time is w / 320 of the length.
        Assert.Equal(w / 320 * s.clip.length, s.time, 3);
        // A double-click on the scrub is expected to jump to half the clip.
        Run($"click {a}/Scrub 2");
        Assert.Equal(s.clip.length / 2, s.time, 3);
    }

    [Fact]
    public void VideoTakesItsSizeOrTheSavedOneAndItsButtonsAct()
    {
        string clip = Bytes("clip.mp4", Mp4());
        Open(clip);
        // The saved size wins over the video's own, so the window stays 320x240.
        Assert.Equal(new Vector2(320, 240), Size(W));
        // login is the desktop's second child, a window with no saved size, used below to load the
        // same clip.
        string v = $"{W}/_video", login = "Canvas/Desktop/" + Find("Canvas/Desktop").transform.GetChild(1).name;
        var player = Get<UnityEngine.Video.VideoPlayer>(v);
        Until(() => player.isPlaying);
        Assert.StartsWith("0 of 5", Get<TMP_Text>($"{v}/Label").text);
        Assert.True(Size($"{v}/Scrub/Position").x > 0);
        Run($"press {v}/Play", $"press {v}/Forward", $"slide {v}/Volume 0.25");
        Assert.False(player.isPlaying);
        Assert.True(player.time > 1);
        Assert.Equal(0.25f, Get<AudioSource>(v).volume);
        // Setting test and go on that window loads the clip into it, where the window takes the
        // header's 640x360.
        Run($"set {login} uiFile.test " + clip, $"set {login} uiFile.go true");
        Until(() => Find($"{login}/_video").GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying);
        Assert.Equal(new Vector2(640, 360), Size(login));
    }

    [Fact]
    public void VideoScrubDragFollowsAndDoubleClickJumps()
    {
        Open(Bytes("clip.mp4", Mp4()));
        string v = $"{W}/_video";
        var player = Get<UnityEngine.Video.VideoPlayer>(v);
        Until(() => player.isPlaying);
        // The clip is paused before the drag, yet the drag is expected to leave it playing.
        Run($"press {v}/Play");
        float w = Size($"{v}/Scrub/Position").x + 64;
        Run($"drag {v}/Scrub 64 0");
        Assert.True(player.isPlaying);
        Assert.True(Size($"{v}/Scrub/Position").x >= w);
        // The upper bound leaves 0.2 s for playback after the seek; 5 is the header's duration in
        // seconds.
        Assert.InRange(player.time, w / 320 * 5, w / 320 * 5 + 0.2);
        Run($"press {v}/Play", $"click {v}/Scrub 2");
        // The double-click jumps to half of the 5 s clip.
        Assert.Equal(2.5, player.time, 3);
    }

    [Fact]
    public void WebcamShowsAt960x540WithItsDevicesAndFlips()
    {
        Open("player.cam");
        // The cam view is 960x540 even though the saved window is 320x240.
        Assert.Equal(new Vector2(960, 540), Size($"{W}/_cam"));
        Assert.Equal("Stand-in Camera", Get<TMP_Dropdown>($"{W}/_cam/Source").options[0].text);
        Run($"press {W}/_cam/Rotate2");
        // Rotate2 flips the picture vertically through uvRect's negative height; Rotate4 flips
        // both axes.
        Assert.Equal(new Rect(0, 1, 1, -1), Get<RawImage>($"{W}/_cam").uvRect);
        Run($"press {W}/_cam/Rotate4");
        Assert.Equal(new Rect(1, 1, -1, -1), Get<RawImage>($"{W}/_cam").uvRect);
        WebCamTexture first = Get<uiCam>($"{W}/_cam").tex;
        Run($"pick {W}/_cam/Source 1"); // the source chosen again: the stand-in has one camera
        Assert.False(first.isPlaying);
        // first == null uses Unity's overloaded equality, which is true once the old texture has
        // been destroyed.
        Assert.True(first == null && Get<uiCam>($"{W}/_cam").tex.isPlaying);
    }

    [Fact]
    public void AppMakesOneChildPerNode()
    {
        Open(File("my.app", "<app><one/><two/></app>"));
        // Children of Tree follow the top-level elements in document order.
        Assert.Equal(new[] { "one", "two" }, Find($"{W}/_app/Tree").transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void XmlRowsNavigateAndAttributeEditsSaveTheFile()
    {
        string file = File("d.xml", "<root a=\"1\"><x/><x q=\"3\"/><y/></root>");
        Open(file);
        string c = $"{W}/_xml/Viewport/Content";
        Transform rows = Find(c).transform;
        // Element rows come first, and the root's attribute a follows them.
        Assert.Equal(new[] { "x", "x", "y", "a" }, rows.Cast<Transform>().Select(t => t.name));
        // Rows are stacked 30 units apart in world position.
        Assert.Equal(rows.GetChild(0).position.y - 30, rows.GetChild(1).position.y); // one under another
        P.Click(rows.GetChild(1).Find("Title").gameObject);
        Run("frames 1");
        // Clicking the second x's title makes it the top node, addressed by the 1-based XPath
        // /root/x[2], and its attribute q becomes its only row.
        Assert.Equal("/root/x[2]", Get<uiXml>($"{W}/_xml").top);
        Assert.Equal("3", Get<TMP_Text>($"{c}/q/Value").text);
        // Clicking an attribute title opens TitleInput; typing renames q to r and writes the file
        // at once.
        Run($"click {c}/q/Title", $"type {c}/q/TitleInput r", "frames 1");
        Assert.Contains("<x r=\"3\" />", Read(file));
        Run($"type {c}/r/ValueInput 7", "frames 1");
        Assert.Contains("<x r=\"7\" />", Read(file));
        // Deleting the last attribute removes r= from the file and leaves the node with no rows.
        Run($"press {c}/r/Delete", "frames 1");
        Assert.DoesNotContain("r=", Read(file));
        Assert.Equal(0, rows.childCount);
    }

    [Fact]
    public void FolderViewMovesResizesAndScalesItsGrid()
    {
        Directory.CreateDirectory(Path.Combine(Data, "f", "sub"));
        File("f/a.txt", "");
        Open(Path.Combine(Data, "f"));
        string f = $"{W}/_folder";
        Assert.Equal(new[] { "sub", "a.txt" }, Find($"{f}/Grid").GetComponentsInChildren<TMP_Text>().Select(t => t.text));
        Run($"drag {f} 40 20");
        // A plain drag moves the view by (40, 20) from the saved (500, 400).
        Assert.Equal(new Vector3(540, 420, 0), Find(f).transform.position);
        // Shift-drag resizes the view by the drag instead of moving it.
        Run("hold LeftShift", $"drag {f} 50 10", "release LeftShift");
        Assert.Equal("(350.00, 210.00)", Size(f).ToString());
        Assert.Equal(100, Find($"{f}/Grid/a.txt").transform.position.x - Find($"{f}/Grid/sub").transform.position.x, 3); // side by side in 100 px cells
        // Alt-drag widens by 35 and scales the grid cells with the width.
        Run("hold LeftAlt", $"drag {f} 35 0", "release LeftAlt");
        Assert.Equal(385, Size(f).x, 3);
        Assert.Equal(110, Get<GridLayoutGroup>($"{f}/Grid").cellSize.x, 3); // 100 x 385 / 350, not compounded per move
        // Each icon is sized to exactly the grid cell.
        Assert.Equal(Get<GridLayoutGroup>($"{f}/Grid").cellSize, Size($"{f}/Grid/a.txt"));
    }

    [Fact]
    public void FolderIconsLoadIntoTheWindowOrGo()
    {
        Directory.CreateDirectory(Path.Combine(Data, "f", "sub"));
        string dir = Path.Combine(Data, "f");
        File("f/a.txt", "");
        Open(dir);
        // Shift double-click on a folder icon loads that folder into the same window.
        Run("hold LeftShift", $"click {W}/_folder/Grid/sub 2", "release LeftShift");
        Assert.Equal($"{dir}/sub", Get<uiFile>(W)._folder.url);
        // A plain double-click on a file icon puts its path into the main go field instead.
        Run($"click {W}/_folder/Grid/a.txt 2");
        Assert.Equal($"{dir}/a.txt", Find("Main").GetComponent<uiMain>().go.path.text);
    }

    [Fact]
    public void UnknownShowsThePlaceholder()
    {
        Open(File("x.bin", "?"));
        Assert.NotNull(Get<uiUnknown>($"{W}/_unknown"));
    }

    [Fact]
    public void ChatIs400x400AndItsAreasShareTheRest()
    {
        Open("player.vivox");
        // A chat window opens at 400x400 rather than the saved 320x240.
        Assert.Equal(new Vector2(400, 400), Size(W));
        Assert.Equal(98, Size($"{W}/_vivox/Roster").y);
        Resize(0, 100);
        Assert.Equal(148, Size($"{W}/_vivox/Chat").y, 3);
    }
}
