/*
 * Shows one file's media as a textured flag object in the 3D world and links it back to that file
 * on the desktop. Start sizes and textures the flag from the file's image, camera, video or audio
 * source. For audio, it also starts a coroutine that keeps pushing the rigidbody upward by the
 * current loudness. While the flag is not planted, dragging moves it across the terrain. A double
 * click focuses the file and toggles the planted flag through SetFocus, which also recolours the
 * mesh.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class WorldFlag : MonoBehaviour, IDragHandler, IPointerClickHandler
{
    public uiWorld world;
    public bool planted = false;
    public uiFile file;

    public Color flagColor;

    public float stalk_pause = 0.1f;
    public float stalk_multiply = 1f;
    public Rigidbody rb;

    private void Awake()
    {
        // The world is looked up by the "WORLD" tag only when none was assigned, and Awake runs
        // before Start, so it is ready before any pointer event arrives.
        if (world == null) world = GameObject.FindGameObjectWithTag("WORLD").GetComponent<uiWorld>();
    }
    void Start()
    {
        // rb is fetched before SetTexture, which may start StalkLoudness, a coroutine that applies
        // forces to it.
        rb = GetComponent<Rigidbody>();
        SetTexture();
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (!planted)
        {
            RaycastHit hit;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The ray is tested only against the terrain's collider, so other objects cannot block
            // it; on a miss the flag stays where it was.
            if (world.terrain.GetComponent<Collider>().Raycast(ray, out hit, Mathf.Infinity))
            {
                transform.position = hit.point + new Vector3(0f, 0f, 0f);
                transform.localEulerAngles = new Vector3(0, 0, 90f);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount > 1)
        {
            world.main.desktop.SetFocus(file.gameObject);
            world.SetFocus(GetComponent<WorldFlag>());
            SetFocus(planted);
        }
    }

    /// <summary>
    /// Each media check overwrites the one before, so if several are set the later one wins, and
    /// audio is applied last. Width follows the source's aspect, so an aspect of 1.5 gives a scale
    /// of 1.5 x 1 x 0.125.
    /// </summary>
    public void SetTexture()
    {
        if (file._image != null)
        {
            float scale = 1f;
            if (file._image != null)
                scale = file._image.aspect;
            transform.localScale = new Vector3(scale, 1, 0.125f);
            GetComponent<MeshRenderer>().material.mainTexture = file._image.texture;
        }
        if (file._cam != null)
        {
            float scale = 1f;
            if (file._cam != null)
                scale = file._cam.aspect;
            transform.localScale = new Vector3(scale, 1, 0.125f);
            GetComponent<MeshRenderer>().material.mainTexture = file._cam.rawImage.texture;
        }
        if (file._video != null)
        {
            float scale = 1f;
            if (file._video != null)
                scale = file._video.aspect;
            transform.localScale = new Vector3(scale, 1, 0.125f);
            GetComponent<MeshRenderer>().material.mainTexture = file._video.rawImage.texture;
        }
        if (file._audio != null)
        {
            transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

            GetComponent<MeshRenderer>().material.SetTexture("_MainTex", file._audio.loudnessMap.texture);
            GetComponent<MeshRenderer>().material.SetTexture("_EmissionMap", file._audio.rawImage.texture);

            GetComponent<MeshRenderer>().material.EnableKeyword("_EMISSION");
            GetComponent<MeshRenderer>().material.globalIlluminationFlags =
                MaterialGlobalIlluminationFlags.None;
            // Every call of SetTexture with audio present starts another coroutine, each adding
            // its own impulses.
            StartCoroutine(StalkLoudness(file._audio));
        }
    }

    /// <summary>
    /// The loop ends only when sound compares equal to null, for example once its object is
    /// destroyed. Each pass waits stalk_pause and then applies an impulse of loudness ×
    /// stalk_multiply, so loudness 0.3 with the defaults gives an upward 0.3 every 0.1 s.
    /// </summary>
    public IEnumerator StalkLoudness(uiAudio sound)
    {
        while (sound != null)
        {
            Debug.Log(sound.loudness);
            yield return new WaitForSeconds(stalk_pause);
            rb.AddForce(0f, sound.loudness * stalk_multiply, 0f, ForceMode.Impulse);
        }

        yield return null;
    }
    /// <summary>
    /// A true argument unplants the flag and shows it white, while false plants it and shows it
    /// blue. Passing the current planted value therefore toggles the state.
    /// </summary>
    public void SetFocus(bool on)
    {
        if (on)
        {
            GetComponent<MeshRenderer>().material.color = Color.white;
            planted = false;
        }
        else
        {
            GetComponent<MeshRenderer>().material.color = Color.blue;
            planted = true;
        }
    }
}
