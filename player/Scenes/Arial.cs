// Scene "Arial": the aerial map at the place clicked in the Timeline's map, its elevation test and the sky's time of day (DESIGN.md "Scenes").
using UnityEngine;
using UnityEngine.AzureSky;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static void Arial()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject canvas = Canvas();
            // The map fills the screen, so its centre (the map position) is the screen's centre that GetCoords measures from.
            GameObject map = UI("Map", canvas.transform, 0, 0, typeof(RawImage), typeof(OnlineMaps), typeof(OnlineMapsControlBase), typeof(LoadCoords), typeof(ElevationTest));
            Stretch(map);
            map.GetComponent<ElevationTest>().map = map.GetComponent<OnlineMaps>();

            var sky = new GameObject("Sky");
            sky.AddComponent<AzureSliderToTime>().azureTimeController = sky.AddComponent<AzureTimeController>();
        }
    }
}
