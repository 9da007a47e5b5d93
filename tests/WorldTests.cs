/*
 * Checks the 3D world behind the desktop: flags planted for windows, the Dolly camera rig, the
 * Marker and the physics bodies. Saved writes a memory file with the given windows before Start
 * loads the Desktop scene, and Planted adds a double-click that plants a flag for window _100.
 * Positions are judged against the terrain through Ground, which casts the main camera's ray for a
 * screen point onto the World collider, and Over, which compares only x and z within 0.05. The
 * remaining tests read flags, the dolly and the log after scripted keys and mouse input.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
    /// <summary>
    /// The same memory file that Cmd+S writes and Start reads.
    /// </summary>
    string Memory => Path.Combine(Data, "carpet", "memory_carpet.xml");
    static Transform T(string path) => Find(path).transform;
    static WorldFlag Flag(string name) => Find("World/" + name).GetComponent<WorldFlag>();
    /// <summary>
    /// Passes when a lies within tol of b on either side, e.g. Near(1.04f, 1) passes and
    /// Near(1.06f, 1) fails.
    /// </summary>
    static void Near(float a, float b, float tol = 0.05f) => Assert.InRange(a, b - tol, b + tol);

    // A saved desktop: each window is (name, url, screen x, screen y).
    void Saved(params (string, string, int, int)[] windows)
    {
        // Windows are concatenated as children of desktop; each gets uid 1, size 320x240 and an
        // empty flag element.
        string d = "";
        foreach (var (n, url, x, y) in windows)
            d += $"<{n}><url>{url}</url><uid>1</uid><position>({x}.00, {y}.00, 0.00)</position><sizeDelta>(320.00, 240.00)</sizeDelta><flag /></{n}>";
        Directory.CreateDirectory(Path.Combine(Data, "carpet"));
        System.IO.File.WriteAllText(Memory, "<carpet><birth>1</birth><xp>3</xp><desktop>" + d + "</desktop><world /></carpet>");
    }
    /// <summary>
    /// Double-clicking the window plants its flag; the test then waits 0.3 s before looking up
    /// World/_100.
    /// </summary>
    void Planted() { Saved(("_100", File("a.bin", "x"), 500, 400)); Start("Desktop"); Run("click Canvas/Desktop/_100 2", "wait 0.3"); }

    // The terrain point under a screen point, as the main camera sees it.
    static Vector3 Ground(Vector2 screen)
    {
        // Fails the test if the ray misses the World collider, so every screen point checked must
        // lie over the terrain.
        Assert.True(Find("World").GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(screen), out RaycastHit hit, Mathf.Infinity));
        return hit.point;
    }
    /// <summary>
    /// Only x and z are compared, since a flag may stand above the ground point.
    /// </summary>
    static void Over(Vector3 at, Vector2 screen) { Vector3 g = Ground(screen); Near(at.x, g.x); Near(at.z, g.z); }

    [Fact]
    public void DoubleClickPlantsAFlagThatCmdSSavesAndARestartRestores()
    {
        Planted();
        WorldFlag flag = Flag("_100");
        Assert.Same(flag, Find("Canvas/Desktop/_100").GetComponent<uiFile>().flag);
        Over(flag.transform.position, new Vector2(500, 400));
        // >= lets the flag sit on or above the terrain under the window.
        Assert.True(flag.transform.position.y >= Ground(new Vector2(500, 400)).y);
        Vector3 at = flag.transform.position;
        Run("key LeftCommand+S");
        // The saved text is the position's ToString, so the restart check below compares the same
        // formatted text.
        Assert.Contains("<flag><position>" + at.ToString() + "</position>", System.IO.File.ReadAllText(Memory));
        Start("Desktop");
        Assert.Equal(at.ToString(), T("World/_100").position.ToString());
    }

    [Fact]
    public void FlagsShowTheCamPictureAndTheAudioLoudnessThenHopWithIt()
    {
        Saved(("_1", "player.cam", 500, 400), ("_2", File("a.mp3", "x"), 1300, 300));
        Start("Desktop");
        Run("click Canvas/Desktop/_1 2", "click Canvas/Desktop/_2 2", "frames 2");
        uiFile cam = Find("Canvas/Desktop/_1").GetComponent<uiFile>(), audio = Find("Canvas/Desktop/_2").GetComponent<uiFile>();
        // The cam flag takes the picture's aspect for x, 1 for y and a thin 0.125 depth, and shows
        // the live picture texture.
        Assert.Equal(new Vector3(cam._cam.aspect, 1, 0.125f), T("World/_1").localScale);
        Assert.Same(cam._cam.rawImage.texture, T("World/_1").GetComponent<MeshRenderer>().material.mainTexture);
        Material m = T("World/_2").GetComponent<MeshRenderer>().material;
        // The audio flag shows the loudness map as its main texture and the view's picture as
        // emission.
        Assert.Same(audio._audio.loudnessMap.texture, m.GetTexture("_MainTex"));
        Assert.Same(audio._audio.rawImage.texture, m.GetTexture("_EmissionMap"));
        Assert.True(m.IsKeywordEnabled("_EMISSION"));
        Assert.Equal(MaterialGlobalIlluminationFlags.None, m.globalIlluminationFlags);

        float rest = T("World/_2").position.y;
        // Forcing loudness to 1.5 for a second lifts the flag more than 0.5 above its rest height.
        Run("set Canvas/Desktop/_2/_audio uiAudio.loudness 1.5", "wait 1");
        Assert.True(T("World/_2").position.y > rest + 0.5f);
    }

    [Fact]
    public void DraggingAnUnplantedFlagMovesItOverTheTerrain()
    {
        Planted();
        // The drag starts at the flag's screen point, so the drop point is that plus (200, -50).
        Vector2 from = Player.Player.ScreenPoint(Find("World/_100"));
        Run("drag World/_100 200 -50");
        Over(T("World/_100").position, from + new Vector2(200, -50));
    }

    [Fact]
    public void DoubleClickOnAFlagFocusesItsWindowAndTogglesPlanting()
    {
        Planted();
        WorldFlag flag = Flag("_100");
        // The carpet is clicked first; then a double-click on the flag plants it, turns it blue,
        // focuses it in uiWorld and selects its window on the desktop.
        Run("click Canvas/Carpet", "click World/_100 2");
        Assert.True(flag.planted);
        Assert.Equal(Color.blue, flag.GetComponent<MeshRenderer>().material.color);
        Assert.Same(flag, Find("World").GetComponent<uiWorld>().focused);
        Assert.Equal("_100", Find("Canvas/Desktop").GetComponent<uiDesktop>().selected.name);
        Vector3 at = flag.transform.position;
        // A planted flag ignores drags, so x stays where it was.
        Run("drag World/_100 200 0");
        Near(flag.transform.position.x, at.x);
        // A second double-click unplants it, after which the same drag moves it more than 1 unit.
        Run("click World/_100 2", "drag World/_100 200 0");
        Assert.False(flag.planted);
        Assert.Equal(Color.white, flag.GetComponent<MeshRenderer>().material.color);
        Assert.True(flag.transform.position.x > at.x + 1);
    }

    [Fact]
    public void DollyFliesWithArrowsPitchesWithinLimitsAndIgnoresKeysWhileAWindowIsSelected()
    {
        Saved(("_100", File("a.bin", "x"), 500, 400));
        Start("Desktop");
        Transform dolly = T("Dolly");
        Run("hold UpArrow", "wait 1", "release UpArrow");
        float z = dolly.position.z;
        // One second of UpArrow moves the dolly along -z.
        Assert.InRange(z, -35, 0); // a usable speed: 5 to 40 m in a second
        Run("hold LeftShift", "hold UpArrow", "wait 3");
        // Shift with UpArrow pitches instead of flying, stopping at 80 degrees however long it is
        // held.
        Near(dolly.localEulerAngles.x, 80, 0.5f);
        Run("release UpArrow", "hold DownArrow", "wait 4", "release DownArrow", "release LeftShift");
        // DownArrow stops at 340, which is -20 in Unity's 0 to 360 Euler angles.
        Near(dolly.localEulerAngles.x, 340, 0.5f);
        // With a window selected, arrow keys leave the dolly at the z it had.
        Run("set Canvas/Carpet uiCarpet.selected Canvas/Desktop/_100", "hold UpArrow", "frames 3", "release UpArrow");
        Near(dolly.position.z, z);
    }

    [Fact]
    public void DollyThrustBurstsForTwoSecondsAndWeatherDrifts()
    {
        Start("Desktop");
        var dolly = Find("Dolly").GetComponent<DollyController>();
        // Setting doThrust starts a burst at once and logs a THRUSTU line.
        Run("set Dolly DollyController.doThrust true");
        Assert.True(dolly.thrusting);
        Assert.Contains(Log, l => l.StartsWith("THRUSTU d="));
        // 2.1 s outlasts the 2 s burst, after which thrusting is off and speedThruster is zero.
        Run("wait 2.1");
        Assert.False(dolly.thrusting);
        Assert.Equal(Vector3.zero, dolly.speedThruster);
        // A weather speed of 30 on y turns the dolly: after 1 s its yaw lies between 30 and 40
        // degrees.
        Run("set Dolly DollyController.speedWeather (0,30,0)", "wait 1");
        Assert.InRange(dolly.transform.eulerAngles.y, 30, 40);
    }

    [Fact]
    public void MarkerFollowsTheMouseOnTheTerrainWhenDraggedRightPressedOrFlagged()
    {
        Start("Desktop");
        Vector2 from = Player.Player.ScreenPoint(Find("Marker"));
        Run("drag Marker 300 -100");
        Over(T("Marker").position, from + new Vector2(300, -100));
        // A right click places the marker under the mouse; moving the mouse afterwards leaves it
        // there.
        Run("mouse 700 300", "hold Mouse1", "release Mouse1");
        Over(T("Marker").position, new Vector2(700, 300));
        Run("mouse 1200 500");
        Over(T("Marker").position, new Vector2(700, 300));
        // With dragFlag set, the marker follows the mouse without any button held.
        Run("set Marker TerrainTouch.dragFlag true", "mouse 1300 200");
        Over(T("Marker").position, new Vector2(1300, 200));
    }

    [Fact]
    public void RightDragTurnsTheCameraAndTheHolderFollowsItsMount()
    {
        Start("Desktop");
        // Right-drag from screen centre by (100, -40); the move to (0, 0) after release is
        // expected to leave the angles unchanged.
        Run("mouse 960 540", "hold Mouse1", "mouse 1060 500", "release Mouse1", "mouse 0 0");
        Transform cam = T("Dolly/CameraHolder/Main Camera");
        Near(cam.localEulerAngles.x, 55, 0.5f);
        Near(cam.localEulerAngles.y, 25, 0.5f);
        // Orientation takes the camera's yaw.
        Near(T("Dolly/Orientation").eulerAngles.y, 25, 0.01f);
        // Moving Mount moves CameraHolder to the same world position.
        Run("set Dolly/Mount Transform.localPosition (0,2,-5)");
        Assert.Equal(T("Dolly/Mount").position, T("Dolly/CameraHolder").position);
    }

    [Fact]
    public void BodiesThrustLiftAndReportTheirCollisions()
    {
        Start("Desktop");
        float top = 0;
        // Samples every 6 frames for 180 frames and keeps the highest Elevator y, so the check
        // passes if it rose above 1.5 at any sample.
        for (int i = 0; i < 30; i++) { Run("frames 6"); top = Mathf.Max(top, T("Elevator").position.y); }
        Assert.True(T("Thruster").position.x > -29.8f);
        Assert.True(top > 1.5f);
        // A collision report from Cube against World must appear in the log.
        Assert.Contains("Cube said OnCollisionEnter:World", Log);
        Assert.Contains("World", Log);
    }
}
