/*
 * Requests elevation data from the OnlineMaps Google and Bing services and logs what comes back. A
 * map click sends a Google lookup for the clicked coordinates and a Bing request over a small box
 * at that spot. Setting refresh sends a Google lookup for the current map position. OnComplete and
 * OnRequestComplete parse the responses.
 */
using UnityEngine;

public class ElevationTest : MonoBehaviour
{

    public OnlineMaps map;
    public bool refresh;

    public string key = "YOUR_BING_MAPS_KEY";
   


    // Start is called before the first frame update
    void Start()
    {
        // Falls back to the scene's OnlineMaps instance when none is assigned. The click handler
        // is attached once, here.
        if (map == null) map = OnlineMaps.instance;
        map.control.OnMapClick += OnMapClick;
    }

    private void OnMapClick()
    {
        Vector2 pos = map.control.GetCoords();
        var r = OnlineMapsGoogleElevation.Find(pos);
        r.OnComplete += OnComplete;

        // The box spans 0.003 on each axis from the clicked coordinates, and key is passed to Bing
        // with every request.
        var result = OnlineMapsBingMapsElevation.GetElevationByBounds(key, pos.x, pos.y, pos.x + 0.003f, pos.y + 0.003f, 32, 32);
        result.OnComplete += OnRequestComplete;
    }

    // Update is called once per frame
    void Update()
    {
        if (refresh)
        {
            refresh = false;
            Vector2 pos = OnlineMaps.instance.position;
            Debug.Log("h:" + pos.x);
            var r = OnlineMapsGoogleElevation.Find(pos);
            r.OnComplete += OnComplete;



        }

        

    }

    private void OnRequestComplete(string response)
    {
        Debug.Log(response);

        OnlineMapsBingMapsElevationResult result = OnlineMapsBingMapsElevation.GetResult(response, OnlineMapsBingMapsElevation.Output.json);

        if (result != null)
        {
            // Only the number of elevations in the first resource of the first set is logged.
            Debug.Log(result.resourceSets[0].resources[0].elevations.Length);

        }
        else Debug.Log("Result is null");

    }


    private void OnComplete(string response)
    {
        OnlineMapsGoogleElevationResult[] rs = OnlineMapsGoogleElevation.GetResults(response);
        // A null from GetResults is logged; otherwise only the first result is printed.
        if (rs == null) Debug.Log("Null result");

        else Debug.Log(rs[0].elevation + "," + rs[0]);
    }



    private void OnRequestComplete2(string response)
    {
        Debug.Log(response);

        OnlineMapsBingMapsElevationResult result = OnlineMapsBingMapsElevation.GetResult(response, OnlineMapsBingMapsElevation.Output.json);

        if (result != null)
        {
            Debug.Log(result.resourceSets[0].resources[0].elevations.Length);

        }
        else Debug.Log("Result is null");

    }
}
