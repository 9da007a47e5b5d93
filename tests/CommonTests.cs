/*
 * Checks Common's helpers without a scene. It parses vectors and colours from Unity's ToString
 * text, bare text and hex text, and splits urls into parent and file name. It also maps extensions
 * and player.* names to a Kind, reads the editor's date text as ticks with BC dates negated, and
 * tells place text from numbers.
 */
using System;
using UnityEngine;
using Xunit;

// Common's rules: the text forms the code writes read back, url rules, file kinds, dates, names.
public class CommonTests
{
    [Fact]
    public void VectorsReadBackTheirToString()
    {
        // Vector2.ToString writes two decimals, as in (1.50, -2.25), so the values are chosen to
        // be exact at two decimals and read back equal.
        Vector2 v2 = Common.StringToVector2(new Vector2(1.5f, -2.25f).ToString());
        Assert.Equal(new float[] { 1.5f, -2.25f }, new float[] { v2.x, v2.y });
        Vector3 v3 = Common.StringToVector3(new Vector3(-0.75f, 2f, 300.5f).ToString());
        Assert.Equal(new float[] { -0.75f, 2f, 300.5f }, new float[] { v3.x, v3.y, v3.z });
        // The bare comma form, without parentheses, is read too.
        Vector2 bare = Common.StringToVector2("0.5,4");
        Assert.Equal(new float[] { 0.5f, 4f }, new float[] { bare.x, bare.y });
    }

    [Fact]
    public void ColorsReadBackToStringAndHex()
    {
        // Color.ToString writes three decimals, as in RGBA(1.000, 0.500, 0.250, 0.125), which all
        // four values fit.
        Color c = Common.StringToColor(new Color(1f, 0.5f, 0.25f, 0.125f).ToString());
        Assert.Equal(new float[] { 1f, 0.5f, 0.25f, 0.125f }, new float[] { c.r, c.g, c.b, c.a });
        // Eight hex digits read as RGBA bytes: FF gives 1, 80 gives 128/255, 40 gives 64/255, and
        // 00 gives an alpha of 0.
        Color h = Common.StringToColor("FF804000");
        Assert.Equal(new float[] { 1f, 128 / 255f, 64 / 255f, 0f }, new float[] { h.r, h.g, h.b, h.a });
    }

    [Theory]
    [InlineData("/tmp/t/timeline.xml?3", "/tmp/t/timeline.xml")]
    [InlineData("/tmp/t/timeline.xml", "/tmp/t/timeline.xml")]
    public void UrlToUriStripsTheQuery(string url, string uri)
    {
        Assert.Equal(uri, Common.UrlToUri(url));
        // Parent plus "/" plus the file name rebuilds the path, whether or not the url had a
        // query.
        Assert.Equal("/tmp/t/timeline.xml", Common.UrlToParent(uri) + "/" + Common.UrlToFilename(uri));
    }

    [Theory]
    [InlineData("/a/p.png", Common.Kind.Image)]
    [InlineData("/a/p.JPG", Common.Kind.Image)]
    [InlineData("/a/p.jpeg", Common.Kind.Image)]
    [InlineData("/a/p.gif", Common.Kind.Image)]
    [InlineData("/a/p.bmp", Common.Kind.Image)]
    [InlineData("/a/p.webp", Common.Kind.Image)]
    [InlineData("/a/t.txt", Common.Kind.Text)]
    [InlineData("/a/s.mp3", Common.Kind.Audio)]
    [InlineData("/a/v.mp4", Common.Kind.Video)]
    [InlineData("/a/v.mov", Common.Kind.Video)]
    [InlineData("/a/x.xml", Common.Kind.Xml)]
    [InlineData("player.login", Common.Kind.Login)]
    [InlineData("player.app", Common.Kind.App)]
    [InlineData("player.cam", Common.Kind.Cam)]
    [InlineData("player.vivox", Common.Kind.Vivox)]
    [InlineData("/a/d.doc", Common.Kind.Unknown)]
    [InlineData("/a/noext", Common.Kind.Unknown)]
    public void FileTypeGivesKind(string url, Common.Kind kind)
    {
        // The upper-case JPG still maps to Image, each player.* name maps to its own kind, and an
        // unknown extension or no extension gives Unknown.
        Assert.Equal(kind, Common.FileTypeToKind(Common.UrlToFileType(url)));
    }

    [Theory]
    [InlineData(2000, 1, 2, 10, 30, false)]
    [InlineData(500, 3, 15, 8, 0, true)]
    public void StringToTicksReadsTheEditorsDateText(int y, int mo, int d, int h, int mi, bool bc)
    {
        // As CanvasEditorManager.StockForm writes it.
        DateTime date = new DateTime(y, mo, d, h, mi, 0);
        // Built with the current culture's short date and time forms; with BC, the expected result
        // is the negated tick count.
        string text = date.ToShortDateString() + (bc ? " BC" : "") + " " + date.ToShortTimeString();
        Assert.Equal(bc ? -date.Ticks : date.Ticks, Common.StringToTicks(text));
    }

    [Theory]
    [InlineData("Paris", true)]
    [InlineData("10 Downing Street, London", true)]
    [InlineData("-12.5", false)]
    [InlineData("48", false)]
    public void IsAlphaNumericTellsPlacesFromNumbers(string text, bool place)
    {
        // Text with letters counts as a place, and plain or signed numbers do not.
        Assert.Equal(place, Common.isAlphaNumeric(text));
    }
}
