/*
 * Colours the obelisk green while the dolly's FollowTerrain destination equals its position, and
 * blue otherwise. It opens the slide when the dolly is within 10 units of a targeted obelisk and
 * closes it otherwise.
 */
using TMPro;
using UnityEngine;

public class Obelisk : MonoBehaviour
{
    public GameObject menu;
    public GameObject Slider;
    public GameObject dolly;

    public GameObject inscription;

    public float dist;

    // Start is called before the first frame update
    void Start()
    {
    }

    void UpdateXXX()
    {
        dist = Vector3.Distance(transform.position, dolly.transform.position);

        // Vector3 == compares with a small tolerance, so the destination must match this position
        // almost exactly.
        if (dolly.GetComponent<FollowTerrain>().destination == transform.position)
        {
            gameObject.GetComponent<Renderer>().material.color = Color.green;
        }
        else
        {
            gameObject.GetComponent<Renderer>().material.color = Color.blue;
        }

        // Example: a targeted obelisk 8 units away opens the slide. At 12 units, or when the
        // obelisk is not targeted, the slide closes if it is open.
        if (dist < 10f && dolly.GetComponent<FollowTerrain>().destination == transform.position)
        {
            if (!Slider.GetComponent<SlideController>().isOpen)
            {
                Slider.GetComponent<SlideController>().ShowSlide();
            }
        }
        else
        {
            if (Slider.GetComponent<SlideController>().isOpen)
            {
                Slider.GetComponent<SlideController>().HideSlide();
            }
        }
    }
}
