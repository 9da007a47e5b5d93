/*
 * Drives a camera rig over a terrain and keeps an OnlineMaps view in step with it. Update applies
 * keyboard motion unless PausedObject is active. While follow is set, Update also measures
 * progress along the leg from destination_last to destination, feeds it to the map, and opens the
 * destination obelisk's slide near arrival. LateUpdate levels the rotation when no movement key is
 * held. While following, it moves the rig toward destination at terrain height, on a timer set by
 * SetDestination. Each SetDestination call, and each of its coordinate and zoom variants, shifts
 * the current value into its _last twin, which is where SetMap lerps from.
 */
using UnityEngine;

public class FollowTerrain : MonoBehaviour
{
    public Terrain myTerra;
    public CanvasHudManager hud;
    public CanvasMapManager map;
    public CanvasNavManager nav;
    public CanvasEditorManager edi;
    public float moveTimeSpeed = 3f;
    int speed = 20;

    public float desiredHeight;
    public float away;

    public float z_from;
    public float z_till;

    public Vector3 destination;
    public Vector3 destination_last;

    public Vector2 destination_lonlat;
    public Vector2 destination_lonlat_last;

    public float destination_zoom;
    public float destination_zoom_last;

    public bool control;
    public bool controlZoom;
    public bool controlPosition;
    public bool controlMarkers;

    public GameObject activePanel;
    public GameObject selectedObject;
    public GameObject destinationObject;

    public bool navActivePanel = false;
    public bool mapActivePanel = false;
    public bool hudActivePanel = false;
    public bool ediActivePanel = false;

    public float progress = 0f;
    public bool follow = false;
    public GameObject PausedObject;

    // speed adjustments
    public float moveTimeBegin;
    public float moveTimeDuration;
    public bool moveTimeConstant;


    public void SetDestination(Vector3 d, GameObject who)
    {

        // The previous destination's slide is hidden before the target switches.
        if (destinationObject != null)
        {
            destinationObject.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().HideSlide();
        }

        destinationObject = who;
        destination_last = destination;
        destination = d;

        moveTimeBegin = Time.fixedTime; // start
        moveTimeDuration = moveTimeSpeed * Vector3.Distance(d, this.transform.position); // moveTimeSpeed in Unity secs ( still affected by speed x multiplier)
        // Without moveTimeConstant the time grows with distance: moveTimeSpeed 3 and a 50-unit
        // trip give 150. With it, every trip takes 3.
        if (moveTimeConstant == true) moveTimeDuration = moveTimeSpeed; // constant speed

        follow = true;

    }

    public void SetDestinationZoom(float zm)
    {
        // The map zoom is an integer, so fractional zoom is cut down here and rounded in SetMap.
        if (controlZoom == true) OnlineMaps.instance.zoom = (int)zm;
        destination_zoom_last = destination_zoom;
        destination_zoom = zm;

    }

    public void SetDestinationCoordinates(Vector2 incoor)
    {
        
        destination_lonlat_last = destination_lonlat;

        destination_lonlat = incoor;
    

     }


    // Start is called before the first frame update
    void Start()
    {
        control = true;
        // Starting destination at the rig's own position makes the first SetDestination record
        // this spot as destination_last, the start of the first leg.
        destination = this.transform.position;

        destination_lonlat_last = Vector2.zero;
        destination_zoom_last = 1f;
    }



    bool keyboardControl = false;

    // Update is called once per frame
    void Update()
    {
        // Reset every frame and set only when not paused. LateUpdate reads it to skip levelling
        // while a movement axis is non-zero.
        keyboardControl = false;

        if (!PausedObject.activeSelf)
        {

            if (Mathf.Abs(Input.GetAxis("Horizontal")) > 0f || Mathf.Abs(Input.GetAxis("Vertical")) > 0f) keyboardControl = true;


            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                transform.localEulerAngles += new Vector3(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"), 0) * speed * Time.deltaTime;

                float pitch = 180;
                // Same pitch limits as the dolly: angles past 180 are held at 340 or above, and
                // angles below 180 are held at 80 or below.
                if (transform.localEulerAngles.x > 180) pitch = System.Math.Max(340, transform.localEulerAngles.x);
                else if (transform.localEulerAngles.x < 180) pitch = System.Math.Min(80, transform.localEulerAngles.x);
                transform.localEulerAngles = new Vector3(pitch, transform.localEulerAngles.y, transform.localEulerAngles.z);
            }
            else
            {
                transform.position += new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) * speed * Time.deltaTime;
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z);
            }
        }

        if (follow && destinationObject != null)
        {
            // With no waypoints the whole follow step is skipped, so progress and the map stay
            // unchanged.
            if (nav.waypoints.Count < 1) return;
            float covered;
            float leg;
            covered = Vector3.Distance(this.transform.position, destination_last);
            leg = Vector3.Distance(destination_last, destination);
            // Share of the last leg covered: 30 units from the old point on a 120-unit leg gives
            // 0.25. Equal endpoints count as a leg already covered.
            progress = leg > 0f ? covered / leg : 1f;

            nav.SetHudCursor(transform.position);
            SetMap(progress);

            if (Vector3.Distance(destination, this.transform.position) < 10)
            {
                // Inside 10 units the slide opens at once, but follow stays on until progress
                // reaches 0.9999, so LateUpdate keeps closing the last gap.
                if (progress >= 0.9999f) follow = false;
                if( !destinationObject.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().isOpen )
                {
                    destinationObject.GetComponent<Obelisk>().Slider.GetComponent<SlideController>().ShowSlide();

                }
            }
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {

        if (!keyboardControl)
        {


            float uprightx = 0;
            // The target is 360 rather than 0 once an angle is past 180, so Lerp on the raw 0 to
            // 360 value heads for the nearer upright: 350 eases to 360 and 10 eases to 0. The rate
            // is deltaTime times 0.2, a share of the remaining gap each frame.
            if (transform.localEulerAngles.x > 180) uprightx = 360;

            float uprighty = 0;
            if (transform.localEulerAngles.y > 180) uprighty = 360;

            transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, new Vector3(uprightx, uprighty, 0), Time.deltaTime * (speed * 0.01f));
            transform.localPosition = new Vector3(Mathf.Lerp(transform.localPosition.x, 0, Time.deltaTime * (speed * 0.01f)), transform.localPosition.y, transform.localPosition.z);
        }

        if (follow == true)
        {
            if (nav.waypoints.Count < 1) return;
            Vector3 newPos;
            newPos = transform.position;
            // y comes from the terrain surface under the rig, so following keeps the rig on the
            // ground.
            newPos.y = myTerra.SampleHeight(newPos);
            desiredHeight = newPos.y;

            //progress defined in update by measuring to-date-proportion; this is not mathematically good, it's an approximation derived from observed results.
            newPos = Vector3.Lerp(this.transform.position, destination, moveTimeDuration > 0f ? (Time.fixedTime - moveTimeBegin) / moveTimeDuration : 1f); // progress-as-a-2nd-per-interval-since-beginning // this stays fast mostly (seems to lose speed sometimes when others load)
            // The Lerp above starts from the current position every frame, so each step is a share
            // of the remaining distance. Once the elapsed time reaches moveTimeDuration, the
            // fraction clamps at 1 and x and z land on destination.
            newPos.y = desiredHeight;
            this.transform.position = newPos;

            away = Vector3.Distance(this.transform.position, destination);

        }
    }


    public void SetCursorOld(float per)
    {
        if (nav.waypoints.Count < 1) return;
        if (nav.slides.Count < 1) return;

        nav.progress = per;
        // With per 0.5 on a screen 1920 pixels wide, the marker sits at x 960.
        hud.YouAreHereRectTransform.anchoredPosition = new Vector2(per * Screen.width, 0f);
        int cursorX = (int)(per * Screen.width);
        int cursorOffsetTicks = (int)((cursorX * nav.timeline_range) / Screen.width);
        int cursorTicks = (int)(nav.timeline_from + cursorOffsetTicks);

    }

    public void SetMap(float per)
    {
        if (nav.waypoints.Count < 1) return;
        if (nav.slides.Count < 1) return;

        if (control == true)
        {

            if (controlPosition == true)
            {
                // Vector2.Lerp and Mathf.Lerp clamp per to between 0 and 1, so progress above 1
                // holds the map at the destination. For zoom, going from 10 to 15 at 0.6 gives 13.
                OnlineMaps.instance.position = Vector2.Lerp(destination_lonlat_last, destination_lonlat, per);
            }

            if (controlZoom == true)
            {
                OnlineMaps.instance.zoom = Mathf.RoundToInt(Mathf.Lerp(destination_zoom_last, destination_zoom, per));
            }

            if (controlMarkers == true)
            {

            }
        }

    }
}
