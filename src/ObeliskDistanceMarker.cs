using TMPro;
using UnityEngine;

public class ObeliskDistanceMarker : MonoBehaviour
{
    string caption = "";

    long ticks;

    public TMP_Text label;
    public GameObject dolly;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        // Alpha is distance over 2.5% of terrain height, capped at 1. Example: height 600 gives
        // full opacity at 15 units and 0.5 at 7.5, so labels fade as the dolly nears.
        float lerp = Vector3.Distance(dolly.transform.position, transform.position) / (dolly.GetComponent<FollowTerrain>().myTerra.terrainData.size.y * 0.025f);

        lerp = Mathf.Min(1, lerp);
        label.color = new Color(1, 1, 1, lerp);

    }

    public void SetName(string wha, long ticks)
    {

        caption = wha;
        this.ticks = ticks;

        label.text = caption;

    }
}
