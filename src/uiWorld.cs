using UnityEngine;

/// <summary>
/// The 3D world behind the desktop (object tagged "WORLD"): plants the windows' flags on the
/// terrain and keeps the focused one. It registers itself on uiMain during Awake.
/// </summary>
public class uiWorld : MonoBehaviour
{
    public GameObject terrain;
    public uiMain main;
    public GameObject flagPrefab;
    public WorldFlag focused;

    private void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
        main.world = this;
    }

    /// <summary>
    /// Plants the flag on the terrain behind the window as the main camera sees it, or mid-view
    /// when nothing of the terrain lies behind the window; it faces the way the camera looks.
    /// </summary>
    public void PlantFlag(uiFile file)
    {
        Camera cam = Camera.main;
        Collider ground = terrain.GetComponent<Collider>();
        RaycastHit hit;
        Vector3 at = cam.transform.position + new Vector3(cam.transform.forward.x, 0, cam.transform.forward.z).normalized * 10f;
        if (ground.Raycast(cam.ScreenPointToRay(file.transform.position), out hit, Mathf.Infinity)
            || ground.Raycast(cam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0)), out hit, Mathf.Infinity))
        {
            at = hit.point;
        }
        else
        {
            at.y = terrain.GetComponent<Terrain>().SampleHeight(at) + terrain.transform.position.y;
        }
        PlantFlag(file, at, new Vector3(0, cam.transform.eulerAngles.y, 0));
    }

    /// <summary>
    /// One flag a window: planting again replaces the window's earlier flag. The flag is named
    /// after its window, and its file is set before its Start reads the window's media.
    /// </summary>
    public void PlantFlag(uiFile file, Vector3 position, Vector3 eulerAngles)
    {
        if (file.flag != null)
        {
            Destroy(file.flag.gameObject);
        }
        GameObject go = Instantiate(flagPrefab, transform);
        go.name = file.gameObject.name;
        go.transform.position = position;
        go.transform.eulerAngles = eulerAngles;
        WorldFlag flag = go.GetComponent<WorldFlag>();
        flag.world = this;
        flag.file = file;
        file.SetFlag(flag);
    }

    public void SetFocus(WorldFlag flag)
    {
        focused = flag;
    }
}
