/*
 * Handles edit-menu picks: it deletes the selected window, creates an empty text file or a folder
 * under the selected node's url (or under persistentDataPath when nothing is selected), or opens a
 * file chosen through a generated shell script. uiMenuItem delivers each pick to uiMenuSelected by
 * SendMessageUpwards. The action string is compared against each name in turn, so unmatched
 * actions are only logged. State is shared through main: main.carpet.selected is the target of
 * every action, and main.go receives the chosen path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.UIElements;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class uiMenuEdit : MonoBehaviour
{
    public uiMain main;

    /// <summary>
    /// Looks up main by the MAIN tag only when the inspector left it empty, so it is set before any
    /// pick arrives.
    /// </summary>
    void Awake()
    {
        if (main == null) { main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>(); }
    }

    // Start is called before the first frame update
    public void Start()
    {
    }

    /// <summary>
    /// who is the clicked uiMenuItem. The action checks are separate ifs with distinct names, so at
    /// most one block runs.
    /// </summary>
    public void uiMenuSelected(GameObject who)
    {
        var action = who.GetComponent<uiMenuItem>().action;
        var value = who.GetComponent<uiMenuItem>().value;

        if (action=="Delete")
        {
            // Delete needs both a carpet and a selection, and it removes that same selected object
            // from the carpet and then from DesktopMenu.
            if( (main.carpet!=null)&&(main.carpet.selected!=null))
            {
                main.carpet.DeleteWindow(main.carpet.selected);
                main.DesktopMenu.RemoveMenuItem(main.carpet.selected);
            }
        }

        if (action=="Open")
        {
            // Open runs as a coroutine with no extra script arguments.
            StartCoroutine(GetPathString(""));
        }

        if (action=="NewFile")
        {
            // With a selection, the selected object must carry a uiNode, whose url becomes the
            // parent directory.
            string parent = Application.persistentDataPath;
            if (main.carpet.selected!=null) {
                parent = main.carpet.selected.GetComponent<uiNode>().url;
            }

            Debug.Log("parent="+parent);

            int i=1;
            // Finds the first free number: if NewFile1.txt and NewFile2.txt exist, i ends at 3 and
            // NewFile3.txt is created.
            while (File.Exists(parent+"/NewFile"+i.ToString()+".txt")) { i++; }
            // Writing an empty string and closing leaves a zero-length file.
            StreamWriter stream_out = new StreamWriter(parent+"/NewFile"+i.ToString()+".txt");
            stream_out.Write("");
            stream_out.Close();

            // Reloads only when the selection is a folder interior, so its listing shows the new
            // entry.
            if( (main.carpet.selected) && (main.carpet.selected.GetComponent<uiFolderInterior>()) )
            {
                main.carpet.selected.GetComponent<uiFolderInterior>().Reload();
            }
        }

        if (action=="NewFolder")
        {
            string parent = Application.persistentDataPath;
            if (main.carpet.selected!=null) {
                parent = main.carpet.selected.GetComponent<uiNode>().url;
            }

            Debug.Log("parent="+parent);

            int i=1;
            // Uses the same numbering as files: with NewFolder1 present, NewFolder2 is created.
            while (Directory.Exists(parent+"/NewFolder"+i.ToString())) { i++; }
            Directory.CreateDirectory(parent+"/NewFolder"+i.ToString());

            if( (main.carpet.selected) && (main.carpet.selected.GetComponent<uiFolderInterior>()) )
            {
                main.carpet.selected.GetComponent<uiFolderInterior>().Reload();
            }
        }

        Debug.Log("uiMenuEdit "+action+"="+value);
    }


    /// <summary>
    /// Rewrites open.sh in persistentDataPath on every call, runs it with /bin/sh, and takes its
    /// standard output as the path. args is appended after the quoted script path.
    /// </summary>
    IEnumerator GetPathString(string args)
    {
        Debug.Log("HERE:"+Application.persistentDataPath);
        string s = @"#!/bin/sh
theSelectedFile=""$(osascript -l JavaScript -e 'a=Application.currentApplication();a.includeStandardAdditions=true;a.chooseFile({withPrompt:""Select file:""}).toString()')""
echo ""$theSelectedFile""";

        StreamWriter writer = new StreamWriter(Application.persistentDataPath+"/open.sh");
        writer.Write(s);
        writer.Close();

        System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
        psi.FileName = "/bin/sh";
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.Arguments="\""+Application.persistentDataPath+"/open.sh\" "+args;
        Debug.Log("LAUNCH:"+psi.Arguments);
        var proc = System.Diagnostics.Process.Start(psi);
        // ReadToEnd waits until the script closes its output. The trailing newline from echo is
        // trimmed so that only the path remains.
        var strOutput = proc.StandardOutput.ReadToEnd().TrimEnd('\r','\n');

        proc.WaitForExit();
        proc.Close();
        // Waits one frame, then puts whatever the script printed, even an empty string, into the
        // go field and triggers GoBtn.
        yield return null;

        main.go.path.text = strOutput;
        main.go.GoBtn();
    }
}
