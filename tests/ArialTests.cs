/*
 * Tests the Arial scene: it centres the map on the point stored in the CoordsX and CoordsY prefs,
 * logs elevation results for a map refresh and a click, goes back to the Timeline on Space, and
 * sets the sky's time from a slider value.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AzureSky;
using UnityEngine.SceneManagement;
using Xunit;

public class ArialTests : SceneTest
{
    // Opens the Arial scene after the Timeline's map left this clicked point in PlayerPrefs.
    void Open(string x, string y) { P = new Player.Player(Data); Run("pref CoordsX " + x, "pref CoordsY " + y, "scene Arial"); }
    /// <summary>
    /// Takes the log lines ending in ",OnlineMapsGoogleElevationResult" and parses the text before
    /// the first comma with the invariant culture, so a decimal point reads the same in any locale.
    /// </summary>
    float[] Elevations => Log.Where(l => l.EndsWith(",OnlineMapsGoogleElevationResult")).Select(l => float.Parse(l.Split(',')[0], CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void StartCentresTheMapOnTheStoredPointAndSpaceGoesBackToTheTimeline()
    {
        Start("Arial");
        // The log shows 0,0 before Open sets the coordinate prefs.
        Assert.Contains("0,0", Log);
        Open("12.5", "41.9");
        Assert.Contains("12.5,41.9", Log);
        Assert.Equal(new Vector2(12.5f, 41.9f), Find("Canvas/Map").GetComponent<OnlineMaps>().position);
        Run("key Space");
        Assert.Equal("Timeline", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClickLogsTheElevationAndTheGridCountRefreshLogsTheCentre()
    {
        Open("-45", "30"); // a node of the height table: 5000 m below sea level
        Run("set Canvas/Map ElevationTest.refresh true", "frames 2");
        Assert.Contains("h:-45", Log);
        Assert.InRange(Assert.Single(Elevations), -5001f, -4999f);
        Run("click Canvas/Map", "frames 2");
        // The click adds a second elevation result, which again reads as the node's height.
        Assert.Equal(2, Elevations.Length);
        Assert.InRange(Elevations[1], -5001f, -4999f);
        Assert.Contains("1024", Log);
    }

    [Fact]
    public void TodSetsTheTimeOfDay()
    {
        Start("Arial");
        Run("set Sky AzureSliderToTime.tod 18.5");
        Assert.Equal(18.5f, Find("Sky").GetComponent<AzureTimeController>().timeline);
    }
}
