using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Networking;

public class HostPing : MonoBehaviour
{
    public int lob;
    public bool go = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    IEnumerator GetText(string url)
    {
        Uri uri = new Uri(url);
        using (UnityWebRequest uwr = UnityWebRequest.Get(url))
        {
            string log = "";
            yield return null;
            // Request and wait for the desired page.
            yield return uwr.SendWebRequest();
            
            // Failures and responses both go only to the log; nothing retries.
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                log = uwr.error;
            }
            else
            {
                log = uwr.downloadHandler.text;
            }

            SetText(log);

        }
    }

    public void SetText(string txt)
    {
        Debug.Log(txt);
    }
    // Update is called once per frame
    void Update()
    {
        // go is a one-shot trigger; clearing it before starting means each set sends exactly one
        // request.
        if (go){
           go = false; 
           // lob is whatever player count was last copied in, sent as a plain integer.
           StartCoroutine(GetText("https://pulse.example/oracle/index.cgi?a=Pulse&HOST=1&A=1&LOB="+lob)); 
        }
    }
}
