/*
 * Acts as a drop target that highlights green while matched and can move files on disk. Awake
 * captures the starting colour from an Image or RawImage, and SetMatch switches between green and
 * that colour. A drop between two uiNode objects starts MoveFile. MoveFile writes a one-line shell
 * script that moves the source path to the destination path and runs it with /bin/sh. It then logs
 * the command's output to the console and reloads the source and destination folder views.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Diagnostics;
using System;
using System.IO;
using UnityEngine.Networking;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class uiDragDropO : MonoBehaviour, IDropHandler
{
	public uiMain main;
	public Image bg;
	public RawImage bgRaw;

	bool match=false;

	Color bgOrig=Color.white;

	public void SetMatch(bool inMatch)
	{
		match=inMatch;
		if(match)
		{
			if(bg)
			{
				bg.color=Color.green;
			}
			if(bgRaw)
			{
				bgRaw.color=Color.green;
			}
			
			if(GetComponent<MeshRenderer>())
			{
				GetComponent<MeshRenderer>().material.color=Color.green;	
			}
		}else{
			if(bg)
			{
				bg.color=bgOrig;
			}
			if(bgRaw)
			{
				bgRaw.color=bgOrig;
			}
			if(GetComponent<MeshRenderer>())
			{
				GetComponent<MeshRenderer>().material.color=bgOrig;	
			}
		} 
	}

	void Awake()
	{
		if(main==null)
		{
			main=GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
		}

		if(GetComponent<Image>())
		{
			bg=GetComponent<Image>();
		}
		if(GetComponent<RawImage>())
		{
			bgRaw=GetComponent<RawImage>();
		}

		// If both an Image and a RawImage are present, the RawImage colour is assigned last, so it
		// becomes bgOrig.
		if(bg)
		{
			bgOrig=bg.color;
		}
		if(bgRaw)
		{
			bgOrig=bgRaw.color;
		}


	}

	public void OnDrop(PointerEventData eventData)
    {
        UnityEngine.Debug.Log("OnDrop "+eventData.pointerDrag+" on "+this.gameObject);

        // Both the dragged object and this target need a uiNode; otherwise the drop does nothing.
        if(!this.gameObject.GetComponent<uiNode>() || !eventData.pointerDrag.GetComponent<uiNode>()) 
       {  
        	UnityEngine.Debug.Log("OnDrop Halt");
       		return;
       } 

        uiNode src=eventData.pointerDrag.GetComponent<uiNode>();
        uiNode dst=this.gameObject.GetComponent<uiNode>();

        // Either folder argument may be null; MoveFile checks each one before reloading it.
        StartCoroutine(MoveFile(src.url,dst.url,src.parentFolderInterior,this.gameObject.GetComponent<uiFolderInterior>()));


	}

	/// <summary>
	/// Wraps the text in single quotes and turns each ' into '\'' (close the quote, add an escaped
	/// quote, reopen). For example, it's becomes 'it'\''s', and null becomes ''.
	/// </summary>
	static string ShellQuote(string s)
	{
		if(s==null)
		{
			s="";
		}
		return "'"+s.Replace("'","'\\''")+"'";
	}

	public IEnumerator MoveFile(string from, string to,uiFolderInterior fromParent, uiFolderInterior toParent)
    {

    UnityEngine.Debug.Log("DROPO.MoveFile:"+from+" to "+to);
    UnityEngine.Debug.Log("DROPO.PARENTS:"+fromParent+" to "+toParent);


    string txt;

        // Yielding once defers the move to the next frame.
        yield return null;


        txt="#!/bin/sh";
        // If the destination is an existing directory, mv moves the source into it.
        txt+="\nmv "+ShellQuote(from)+" "+ShellQuote(to)+"\n";

        // The same script file is overwritten on every move.
        StreamWriter sw = new StreamWriter(Application.persistentDataPath+"/move.sh");
        sw.Write(txt);
        sw.Close();

		

			
		System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();
		start.FileName = "/bin/sh";
		start.UseShellExecute = false;
		start.RedirectStandardOutput = true;
		start.RedirectStandardError = true;

		 // The double quotes keep the script path as one argument even if the data path contains
		 // spaces.
		 start.Arguments= "\"" + Application.persistentDataPath+"/move.sh" + "\"";
			
			UnityEngine.Debug.Log("MOVE:"+start.Arguments);
			Process process = Process.Start(start);
			// Reading to the end before WaitForExit avoids blocking when the output pipe fills up.
			// mv's errors follow its output, so a failed move shows in the console.
			string strOutput = process.StandardOutput.ReadToEnd().TrimEnd(new Char[] { '\r', '\n' }) + process.StandardError.ReadToEnd().TrimEnd(new Char[] { '\r', '\n' });
            // This blocks the main thread until the move finishes.
            process.WaitForExit();


            yield return null;


            // A silent, successful mv gives an empty string, which AppendLog records as a blank
            // line.
            main.console.AppendLog(strOutput);    


            // Unity's bool test skips parents that are null or destroyed.
            if(fromParent)
            {
            	UnityEngine.Debug.Log(fromParent.gameObject.name);
            	fromParent.Reload();
            }

            if(toParent)
            {
            	UnityEngine.Debug.Log(toParent.gameObject.name);
            	toParent.Reload();
            }

    }


}
