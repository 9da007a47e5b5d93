/*
 * Reads the map coordinates stored in PlayerPrefs and applies them once to the map's shared
 * instance. Space loads the "Timeline" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadCoords : MonoBehaviour
{

    public bool reload;
    public bool goback;


    public GameObject aircraft;

    // Start is called before the first frame update
    void Start()
    {
        // Setting this in Start makes the first Update apply the stored coordinates.
        // PlayerPrefs.GetFloat returns 0 for a missing key.
        reload = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SceneManager.LoadScene("Timeline");
            goback = false;
        }

        if (reload)
        {

            reload = false;
            Debug.Log(PlayerPrefs.GetFloat("CoordsX").ToString() + "," + PlayerPrefs.GetFloat("CoordsY").ToString());

            OnlineMaps.instance.position = new Vector2(PlayerPrefs.GetFloat("CoordsX"), PlayerPrefs.GetFloat("CoordsY"));
            OnlineMaps.instance.SetPosition(PlayerPrefs.GetFloat("CoordsX"), PlayerPrefs.GetFloat("CoordsY"), true);

        }
    }
}
