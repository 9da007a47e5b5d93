/*
 * Holds a node's url and body and forwards them to whichever uiFolderInterior or uiFileInterior
 * sits on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class uiNode : MonoBehaviour 
{
    public uiMain main;
    public string url;
    public string body;
    public uiFolderInterior parentFolderInterior;
    public Common.Kind kind;

    public void SetBody(string s1)
    {
        body = s1;

        if (GetComponent<uiFileInterior>())
        {
            GetComponent<uiFileInterior>().SetBody(body);
        }
    }

    public void SetUrl(string s1)
    {
        url = s1;

        // The kind is derived from the url's file type before forwarding, so the file interior
        // receives it together with the url.
        kind = Common.FileTypeToKind(Common.UrlToFileType(url));

        if (GetComponent<uiFolderInterior>())
        {
            GetComponent<uiFolderInterior>().SetUrl(url);
        }

        if (GetComponent<uiFileInterior>())
        {
            GetComponent<uiFileInterior>().SetUrl(url, kind);
        }
  
    }


	void Awake()
	{
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
	}


}
