// Stand-in for the OnlineMaps asset: Google and Bing Maps elevation requests answered from a small height table.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

internal static class OnlineMapsHeights
{
    // Heights in metres on a grid: rows are latitudes -90..90 every 30 degrees, columns longitudes -180..180 every 45.
    private static readonly float[,] Table =
    {
        { 2800, 2700, 2600, 2900, 3000, 3200, 3100, 2900, 2800 },
        { -3800, -4200, -3500, -4000, -4500, -4100, -3900, -3700, -3800 },
        { -4500, -4200, -3900, -4000, -4800, -4500, -4600, 300, -4700 },
        { -5000, -4300, -3000, 150, -4800, 200, -4200, 800, -5200 },
        { -4600, -4200, 10, -5000, 800, 300, 4500, -4000, -5500 },
        { -3000, 600, -100, -2500, -200, 150, 100, 500, 400 },
        { -4200, -4200, -4200, -4200, -4200, -4200, -4200, -4200, -4200 },
    };

    public static float At(double lng, double lat)
    {
        // Real services return measured heights; here a height is a bilinear blend of the four
        // surrounding table cells. For example, lng 0 and lat 0 give x = 4 and y = 3, with both
        // fractions 0, so the result is Table[3,4] = -4800.
        double x = Math.Clamp((lng + 180) / 45, 0, 8), y = Math.Clamp((lat + 90) / 30, 0, 6);
        int x0 = Math.Min((int)x, 7), y0 = Math.Min((int)y, 5);
        double fx = x - x0, fy = y - y0;
        double s = Table[y0, x0] * (1 - fx) + Table[y0, x0 + 1] * fx, n = Table[y0 + 1, x0] * (1 - fx) + Table[y0 + 1, x0 + 1] * fx;
        return (float)(s * (1 - fy) + n * fy);
    }
}

public class OnlineMapsGoogleElevationResult
{
    public float elevation;
    public Vector2 location;
}

public class OnlineMapsGoogleElevation : OnlineMapsTextWebService
{
    // Replies in the JSON form of Google's elevation service.
    public static OnlineMapsGoogleElevation Find(Vector2 location, string key = null)
    {
        OnlineMapsGoogleElevation r = new OnlineMapsGoogleElevation();
        // The key is ignored and no request leaves the process; the JSON is built from the height
        // table.
        r.Reply(() => JsonSerializer.Serialize(new
        {
            results = new[] { new { elevation = OnlineMapsHeights.At(location.x, location.y), location = new { lat = location.y, lng = location.x } } },
            status = "OK"
        }));
        return r;
    }

    public static OnlineMapsGoogleElevationResult[] GetResults(string response)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(response))
            {
                if (doc.RootElement.GetProperty("status").GetString() != "OK") return null;
                List<OnlineMapsGoogleElevationResult> list = new List<OnlineMapsGoogleElevationResult>();
                foreach (JsonElement e in doc.RootElement.GetProperty("results").EnumerateArray())
                {
                    JsonElement l = e.GetProperty("location");
                    list.Add(new OnlineMapsGoogleElevationResult
                    {
                        elevation = e.GetProperty("elevation").GetSingle(),
                        location = new Vector2(l.GetProperty("lng").GetSingle(), l.GetProperty("lat").GetSingle())
                    });
                }
                return list.ToArray();
            }
        }
        catch (Exception) { return null; }
    }
}

public class OnlineMapsBingMapsElevationResult
{
    public ResourceSet[] resourceSets;

    public class ResourceSet
    {
        public Resource[] resources;
    }

    public class Resource
    {
        public int[] elevations;
    }
}

public class OnlineMapsBingMapsElevation : OnlineMapsTextWebService
{
    public enum Output { json, xml }

    // rows x cols heights over the box, from its south-west corner west to east, then south to north.
    public static OnlineMapsBingMapsElevation GetElevationByBounds(string key, double leftLongitude, double bottomLatitude, double rightLongitude, double topLatitude, int rows, int cols)
    {
        OnlineMapsBingMapsElevation r = new OnlineMapsBingMapsElevation();
        r.Reply(() =>
        {
            int[] heights = new int[Math.Max(rows, 0) * Math.Max(cols, 0)];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    double lat = bottomLatitude + (rows > 1 ? (topLatitude - bottomLatitude) * i / (rows - 1) : 0);
                    double lng = leftLongitude + (cols > 1 ? (rightLongitude - leftLongitude) * j / (cols - 1) : 0);
                    heights[i * cols + j] = (int)Math.Round(OnlineMapsHeights.At(lng, lat));
                }
            return JsonSerializer.Serialize(new
            {
                resourceSets = new[] { new { estimatedTotal = 1, resources = new[] { new { elevations = heights, zoomLevel = 14 } } } },
                statusCode = 200
            });
        });
        return r;
    }

    public static OnlineMapsBingMapsElevationResult GetResult(string response, Output outputType)
    {
        try
        {
            // outputType is ignored, so an xml reply is still read as JSON; any parse failure
            // gives null.
            return JsonSerializer.Deserialize<OnlineMapsBingMapsElevationResult>(response, new JsonSerializerOptions { IncludeFields = true });
        }
        catch (Exception) { return null; }
    }
}
