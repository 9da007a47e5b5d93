/*
 * Spawns a slide prefab next to the dolly and leaves it in the world when the dolly moves on.
 */
using UnityEngine;

public class Desktop : MonoBehaviour
{
    public DollyController dolly;
    public GameObject slidePrefab;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void LoadUrl(string url)
    {
        Debug.Log("LoadUrl:" + url);
        GameObject myslide = Instantiate(slidePrefab, dolly.transform);
        // The slide starts 5 units along the dolly's negative local z. Setting parent keeps its
        // world position, so it stays where it spawned.
        myslide.transform.localPosition = new Vector3(0,0,-5f);
        myslide.transform.parent = this.transform;

    }
}
