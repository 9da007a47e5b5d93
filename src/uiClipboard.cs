/*
 * Handles Cmd+V for the desktop. It adds a window under main.desktop, named and given a UID from
 * the current tick count, and lists it in DesktopMenu when one is present. A coroutine then fills
 * the window by running a generated Python script that saves the clipboard's table as .txt or its
 * image as .png under home/clipboard. The clipboardCnt PlayerPrefs counter, the clipboard.py path
 * and the output handling are shared with uiCarpet's paste, so files from either draw on one
 * numbering. GetUrlComments runs bundled audio or image scripts on a URL and writes their output
 * into a uiNode's body.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class uiClipboard : MonoBehaviour
{
    public uiMain main;
    public string home;

    void Awake()
    {

        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }

        // Same home as uiCarpet, so pasted files from both land in the same home/clipboard folder.
        home = Application.persistentDataPath + "/carpet";

    }

    void Start()
    {
        // CreateDirectory also creates home when it is missing.
        Directory.CreateDirectory(home + "/clipboard");


    }

    // Update is called once per frame
    void Update()
    {

        //Cmd+V
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            // Fires only when no UI element holds selection, so typing V into a field does not
            // paste.
            if (Input.GetKeyDown(KeyCode.V))
            {
                if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))
                {
                    // Windows go under main.desktop and use its prefab, not this object's
                    // transform.
                    GameObject go = Instantiate(main.desktop.uiFilePrefab, main.desktop.transform);
                    // Tick-based names stay distinct across sessions, unlike a per-run counter.
                    go.name = "_" + DateTime.Now.Ticks;
                    go.GetComponent<uiFile>().SetUID(DateTime.Now.Ticks);
                    if (main.DesktopMenu != null)
                    {
                        main.DesktopMenu.AddMenuItem(go.name, "Select", "", go);
                    }
                    // The empty window is shown and listed first; GetClipboard sets its URL once
                    // the script returns.
                    StartCoroutine(GetClipboard(go.GetComponent<uiFile>()));
                }
            }
        }
    }

    IEnumerator GetClipboard(uiFile file)
    {
        // The counter is raised and saved before the script runs, so a paste that yields nothing
        // still uses up a number: a stored 7 gives clipboard_[8].
        int cid = PlayerPrefs.GetInt("clipboardCnt", 0);
        cid = cid + 1;
        PlayerPrefs.SetInt("clipboardCnt", cid);

        // The script first tries a tab-separated clipboard table printed between tags, then falls
        // back to saving a clipboard image to the numbered PNG path and printing that path.
        string py = "import pandas as pd\nfrom tkinter import filedialog, Tk\nfrom tkinter.filedialog import askopenfilename\ntry:\n\tdf = pd.read_clipboard(sep='\\\\t')\n\tprint(\"<TXT>\")\n\tprint(df)\n\tprint(\"</TXT>\")\nexcept:\n\tfrom PIL import ImageGrab, Image\n\tclip = ImageGrab.grabclipboard()\n\tif (clip != None):\n";
        py = py + "\t\tfile_path = \"" + home + "/clipboard/clipboard_[" + cid + "].png\"\n";
        py += "\t\tclip.save(file_path)\n";
        py += "\t\tprint(file_path)\n";

        // Overwritten on each paste because the PNG path inside it changes with cid.
        StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/clipboard.py");
        sw.Write(py);
        sw.Close();

        Process myself = Process.GetCurrentProcess();

        ProcessStartInfo startInfo = new ProcessStartInfo();

        string python = "python";
        if (PlayerPrefs.HasKey("python"))
        {
            python = PlayerPrefs.GetString("python");
        }

        startInfo.FileName = python;
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardOutput = true;
        startInfo.Arguments = "\"" + Application.persistentDataPath + "/clipboard.py\" pid=" + myself.Id;

        Process process = Process.Start(startInfo);

        // Stdout is read fully before WaitForExit, and the process runs to completion within the
        // frame in which the coroutine began.
        string output = process.StandardOutput.ReadToEnd().TrimEnd('\r', '\n');
        process.WaitForExit();
        process.Close();
        UnityEngine.Debug.Log("strOutput0=" + output);

        if (output != "")
        {
            UnityEngine.Debug.Log("strOutput1=" + output);
            // Table output comes between <TXT> tags; a saved image's path does not.
            if (output.StartsWith("<TXT>"))
            {
                // pandas reports an empty table (one line of text) as "Empty DataFrame" with the
                // text in "Columns: [...]", up to the "]" that ends that line; requiring "[" keeps
                // the Split index 1 from throwing. A table with rows is saved as printed, without
                // the tags.
                output = output.Contains("Empty DataFrame") && output.Contains("[") ? output.Split("[", 2)[1].Split("]\n")[0] : output.Replace("<TXT>", "").Replace("</TXT>", "").Trim('\r', '\n');
                UnityEngine.Debug.Log("strOutput2=" + output);
                // Text that names an existing file is opened directly instead of being copied into
                // a .txt.
                if (File.Exists(output))
                {
                    file.SetUrl(output);
                }
                else
                {
                    // The text goes into a numbered .txt beside the pasted images, which the
                    // window then opens.
                    StreamWriter sw2 = new StreamWriter(home + "/clipboard/clipboard_[" + cid + "].txt");
                    sw2.Write(output);
                    sw2.Close();
                    file.SetUrl(home + "/clipboard/clipboard_[" + cid + "].txt");
                }
            }
            else
            {
                UnityEngine.Debug.Log("strOutput3=" + output);

                // A bare path line is the image case.
                if (File.Exists(output))
                {
                    Uri uri = new Uri(output);
                    file.SetUrl(output);
                    yield return null;
                    yield break;
                }
            }

        }
    }
    /// <summary>
    /// Picks a bundled script by the URL's kind, Audio or Image, and rewrites it from Resources on
    /// each call since forXoc is true. It sets dstNode's body to the script's stdout with trailing
    /// newlines trimmed. The interpreter is fixed to /usr/bin/python3 below, whatever PlayerPrefs
    /// holds.
    /// </summary>
    IEnumerator GetUrlComments(string url, uiNode dstNode)
    {
        string programPyPath = "";
        string python = "python";
        if (PlayerPrefs.HasKey("python"))
        {
            python = PlayerPrefs.GetString("python");
        }
        python = "/usr/bin/python3";

        bool forXoc = true;

        Common.Kind k = Common.FileTypeToKind(Common.UrlToFileType(url));

        UnityEngine.Debug.Log("kind=" + k);

        if (k == Common.Kind.Audio)
        {

            programPyPath = Application.persistentDataPath + "/clipboard_mp3_tags.py";
            if (forXoc || (!System.IO.File.Exists(programPyPath)))
            {
                // Resources.Load yields null for a missing template, and ScriptFile.text would
                // then throw.
                TextAsset ScriptFile = Resources.Load("templates/clipboard_mp3_tags") as TextAsset;
                StreamWriter sw = new StreamWriter(programPyPath);
                sw.Write(ScriptFile.text);
                sw.Close();
                yield return null;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = python;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.Arguments = "\"" + programPyPath + "\" \"" + url + "\"";

            Process process = Process.Start(startInfo);

            string output = process.StandardOutput.ReadToEnd().TrimEnd('\r', '\n');
            process.WaitForExit();
            process.Close();

            UnityEngine.Debug.Log("INPUT:" + python + " " + startInfo.Arguments);
            UnityEngine.Debug.Log("OUTPUT:" + output);

            // The body is set even when the script printed nothing.
            dstNode.SetBody(output);
            yield return null;
        }
        else
        {
            yield return null;
            if (k == Common.Kind.Image)
            {
                if (forXoc || (!System.IO.File.Exists(Application.persistentDataPath + "/clipboard_image_tags.py")))
                {
                    TextAsset ScriptFile = Resources.Load("templates/clipboard_image_tags") as TextAsset;
                    StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/clipboard_image_tags.py");
                    sw.Write(ScriptFile.text);
                    sw.Close();
                    yield return null;
                }

                programPyPath = Application.persistentDataPath + "/clipboard_image_tags.py";

                Process myself = Process.GetCurrentProcess();

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = python;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.Arguments = "\"" + Application.persistentDataPath + "/clipboard_image_tags.py\" \"" + url + "\"";

                Process process = Process.Start(startInfo);

                string output = process.StandardOutput.ReadToEnd().TrimEnd('\r', '\n');
                process.WaitForExit();
                process.Close();

                UnityEngine.Debug.Log("INPUT:" + python + " " + startInfo.Arguments);
                UnityEngine.Debug.Log("OUTPUT:" + output);

                dstNode.SetBody(output);
                yield return null;
            }
            else
            {
                yield return null;
            }
        }
    }

}
