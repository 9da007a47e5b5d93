/*
 * Moves and turns this object from keyboard input and from a thrust coroutine, and adds a steady
 * angular drift every frame. Update starts Thrust when doThrust is set. It reads the Horizontal
 * and Vertical axes only when no UI object is selected and main.carpet has no selection. With
 * Shift held the axes pitch and yaw the object; otherwise they slide its position. Thrust writes
 * speedThruster.x, which LateUpdate adds, together with speedWeather, to the Euler angles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DollyController : MonoBehaviour, IPointerDownHandler
{

    public float speedKeyboard = 0.1f;
    public Vector3 speedWeather = new Vector3(0f,0f,0f);
    public Vector3 speedThruster = new Vector3(0f,0f,0f);
    public float power = 0.001f;

    public bool autoPilot = false;
    public uiMain main;
    public CanvasWindowManager windowManager;
    public float duration = 1f;
    public bool thrusting = false;
    public string activeName;
    public bool doThrust;

    // Start is called before the first frame update
    void Start()
    {
        
    }


    IEnumerator Thrust()
    {
        
        // StartCoroutine runs Thrust up to its first yield before Update sets thrusting to true,
        // so this check sees the flag as it was before the call.
        if (thrusting) yield break;
        
        float st = Time.fixedTime;
        // The loop always runs for two seconds of fixed time, whatever duration is. With duration
        // 1 and power 0.001, x is 0.0005 at 0.5 s and stays at 0.001 from 1 s to 2 s.
        while ((Time.fixedTime - st) < 2f )
        {
            // Lerp from zero up to power over the first duration seconds, then power.
            float f = Mathf.Lerp(0f, power, (Time.fixedTime - st) / duration);
            Debug.Log("THRUSTU d=" + f);
            speedThruster = new Vector3(f, speedThruster.y, speedThruster.z);
            yield return null;
        }

        // Only x is reset; y and z keep whatever values were set elsewhere.
        speedThruster = new Vector3(0, speedThruster.y, speedThruster.z);

        thrusting = false;

        yield return null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("OnPointerDown");
    }

    // Update is called once per frame
    void Update()
    {
        // Clearing doThrust and setting thrusting here stops one request from starting a second
        // coroutine while one is running; Thrust clears thrusting when it ends.
        if (!thrusting && doThrust)
        {
            doThrust = false;
            StartCoroutine(Thrust());
            thrusting = true;
        }

        if (EventSystem.current.currentSelectedGameObject != null)
        {
            activeName = EventSystem.current.currentSelectedGameObject.name;
        }
        else
        {

            if (main.carpet.selected == null)
            {

                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    transform.localEulerAngles += new Vector3(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"), 0) * speedKeyboard * Time.deltaTime;
                    float pitch = 180;
                    // localEulerAngles.x lies between 0 and 360, so pitch is kept between 340
                    // (that is, -20) and 80. For example, 300 becomes 340, 95 becomes 80, and
                    // exactly 180 stays 180.
                    if (transform.localEulerAngles.x > 180) pitch = Mathf.Max(340, transform.localEulerAngles.x);
                    else if (transform.localEulerAngles.x < 180) pitch = Mathf.Min(80, transform.localEulerAngles.x);
                    transform.localEulerAngles = new Vector3(pitch, transform.localEulerAngles.y, transform.localEulerAngles.z);
                }
                else
                {
                    transform.position += new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) * speedKeyboard * Time.deltaTime;
                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z);
                }
            }
        }
    }

    private void LateUpdate()
    {
        // Uses deltaTime, so the drift runs at the speeds in degrees a second whatever the frame
        // length.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x + Time.deltaTime * speedThruster.x + Time.deltaTime * speedWeather.x
            , transform.eulerAngles.y + Time.deltaTime * speedThruster.y + Time.deltaTime * speedWeather.y
            , transform.eulerAngles.z + Time.deltaTime * speedThruster.z + Time.deltaTime * speedWeather.z
            );
    }

}
