/*
 * Keeps the desktop's window layer. It loads and saves an XML memory document under the persistent
 * data folder. It creates, focuses and deletes file windows parented to its own transform, and
 * mirrors each change into main's DesktopMenu when one is set. Awake registers the component on
 * main and recalls memory before Start makes the folders and calls CreateDesktop. Update handles a
 * one-shot memory wipe, Delete on the focused window, and Cmd+V, which runs a generated Python
 * script in a coroutine that turns the clipboard's table or image into a file for a new window to
 * show.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class uiCarpet : MonoBehaviour, IPointerDownHandler
{
    public uiMain main;
    public bool restore_last;
    public bool isDragging;
    public GameObject dragging;
    public GameObject dropping;
    public GameObject selected;

    public GameObject uiFileInteriorPrefab;
    public GameObject uiFolderInteriorPrefab;
    public GameObject uiFilePrefab;
    /// <summary>
    /// Memory document with root carpet holding birth, desktop and world; Recall replaces it and
    /// Record writes it back out.
    /// </summary>
    public XmlDocument xml;
    /// <summary>
    /// Set in Awake to persistentDataPath plus "/carpet"; holds memory_carpet.xml and the clipboard
    /// and trash folders made in Start.
    /// </summary>
    public string home;

    //MemoryCarpet----
    public void Reset(string memory_path)
    {
        // File.Delete does not throw when the file is absent, so a wipe before any Record still
        // works.
        File.Delete(memory_path);
    }

    public void Recall(string memory_path)
    {
        // Starting from an empty document lets a missing file fall through to the skeleton below.
        xml = new XmlDocument();
        if (File.Exists(memory_path))
        {
            StreamReader sr = new StreamReader(memory_path);
            try
            {
                xml.LoadXml(sr.ReadToEnd());
            }
            catch (XmlException)
            {
                // An empty or truncated file loads no document: the skeleton below is built instead.
                xml = new XmlDocument();
            }
            sr.Close();
        }

        // A missing file and unparsable content both leave no root element, so a first run builds
        // carpet with empty desktop and world and stamps birth with the current tick count.
        if (xml.DocumentElement == null)
        {
            XmlElement carpet = xml.CreateElement("carpet");
            XmlElement birth = xml.CreateElement("birth");
            XmlElement desktop = xml.CreateElement("desktop");
            XmlElement world = xml.CreateElement("world");

            xml.AppendChild(carpet);
            carpet.AppendChild(birth);
            carpet.AppendChild(desktop);
            carpet.AppendChild(world);

            birth.InnerText = DateTime.Now.Ticks.ToString();
        }
        // These logs expect a loaded file to already hold carpet/birth, carpet/desktop and
        // carpet/world, since SelectSingleNode returns null for an absent node.
        UnityEngine.Debug.Log("birth:" + xml.SelectSingleNode("carpet/birth").InnerText);
        UnityEngine.Debug.Log("desktop:" + xml.SelectSingleNode("carpet/desktop").ChildNodes.Count);
        UnityEngine.Debug.Log("world:" + xml.SelectSingleNode("carpet/world").ChildNodes.Count);
        UnityEngine.Debug.Log("xml=" + xml.OuterXml);
    }

    public void Record(string memory_path)
    {
        UnityEngine.Debug.Log("memory_path=" + memory_path);
        // Passing false overwrites the whole file with the current document; the carpet folder
        // must already exist, which Start ensures.
        StreamWriter sw = new StreamWriter(memory_path, false);
        sw.Write(xml.OuterXml);
        sw.Close();
    }
    //----MemoryCarpet 

    void Awake()
    {
        if (main == null)
        {
            main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        }
        // Registering here lets NewWindow and the clipboard paste parent windows under
        // main.carpet.transform, which is this object.
        main.carpet = this.GetComponent<uiCarpet>();

        home = Application.persistentDataPath + "/carpet";
        
        // Recall runs in Awake, before Start creates the folder, so on a first run File.Exists is
        // false and the skeleton is built in memory only.
        Recall(home + "/memory_carpet.xml");
    }

    void Start()
    {
        Directory.CreateDirectory(home);
        Directory.CreateDirectory(home + "/clipboard");
        Directory.CreateDirectory(home + "/trash");

        CreateDesktop();
    }

    /// <summary>
    /// Logs the stored desktop element; no windows are built from it here.
    /// </summary>
    public void CreateDesktop()
    {

        UnityEngine.Debug.Log("CreateDesktop from " + xml.SelectSingleNode("carpet/desktop").OuterXml);
    }

    /// <summary>
    /// Clears the match highlight on the previous drag source, on whichever of uiDragDropI or
    /// uiFileInterior it carries, before replacing it; passing null just ends the drag.
    /// </summary>
    public void SetDragging(GameObject who)
    {
        if (dragging != null)
        {
            if (dragging.GetComponent<uiDragDropI>())
            {
                dragging.GetComponent<uiDragDropI>().SetMatch(false);
            }
            if (dragging.GetComponent<uiFileInterior>())
            {
                dragging.GetComponent<uiFileInterior>().SetMatch(false);
            }
        }
        dragging = who;
    }

    /// <summary>
    /// Counts windows from all three NewWindow overloads; only the first uses it, labelling menu
    /// items window1, window2 and so on.
    /// </summary>
    int newWindowCnt;

    public void NewWindow(string addr)
    {
        newWindowCnt++;
        GameObject go = Instantiate(uiFilePrefab, main.carpet.transform);
        go.GetComponent<uiFile>().SetUrl(addr);
        if (main.DesktopMenu != null)
        {
            main.DesktopMenu.AddMenuItem("window" + newWindowCnt, "Select", addr, go);
        }
        SetFocus(go);
    }

    public void NewWindow(string addr, string nm)
    {
        newWindowCnt++;
        GameObject go = Instantiate(uiFilePrefab, main.carpet.transform);
        go.name = nm;
        go.GetComponent<uiFile>().SetUrl(addr);
        if (main.DesktopMenu != null)
        {
            main.DesktopMenu.AddMenuItem(nm, "Select", addr, go);
        }
        SetFocus(go);
    }

    /// <summary>
    /// sd sets the window's RectTransform size and xy its world position, both applied after
    /// SetUrl.
    /// </summary>
    public void NewWindow(string addr, string nm, Vector2 sd, Vector2 xy)
    {
        newWindowCnt++;
        GameObject go = Instantiate(uiFilePrefab, main.carpet.transform);
        go.name = nm;
        go.GetComponent<uiFile>().SetUrl(addr);
        go.GetComponent<RectTransform>().sizeDelta = sd;
        go.transform.position = xy;
        if (main.DesktopMenu != null)
        {
            main.DesktopMenu.AddMenuItem(nm, "Select", addr, go);
        }
        SetFocus(go);
    }

    public void SetUiMode(bool isUi)
    {
        if (!isUi)
        {
            this.GetComponent<Image>().enabled = false;
        }
        else
        {
            this.GetComponent<Image>().enabled = true;
        }
    }

    /// <summary>
    /// A press whose raycast lands on the carpet itself, not on a window, clears focus.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            if (eventData.pointerCurrentRaycast.gameObject.GetComponent<uiCarpet>() != null)
            {
                SetFocus(null);
            }
        }
        UnityEngine.Debug.Log("OnPointerDown=" + eventData.pointerCurrentRaycast.ToString());
    }

    /// <summary>
    /// Focus works through sibling order. The focused window is moved last, so it draws on top, and
    /// the loop gives the last child a solid black outline at offset (3,-3) and every other child a
    /// transparent one at (1,-1). With who null the carpet's Image is turned off, and the current
    /// last child still gets the heavy outline. Every child needs an Outline component.
    /// </summary>
    public void SetFocus(GameObject who)
    {
        selected = who;
        if (who != null)
        {
            who.transform.SetAsLastSibling();
            GetComponent<Image>().enabled = true;
        }
        else
        {
            GetComponent<Image>().enabled = false;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Color outline_color = new Color(0f, 0f, 0f, 0f);
            Vector2 outline_distance = new Vector2(1f, -1f);
            if (i == (transform.childCount - 1))
            {
                outline_color = new Color(0f, 0f, 0f, 1f);
                outline_distance = new Vector2(3f, -3f);
            }
            transform.GetChild(i).GetComponent<Outline>().effectColor = outline_color;
            transform.GetChild(i).GetComponent<Outline>().effectDistance = outline_distance;
        }
        if (main.DesktopMenu != null)
        {
            main.DesktopMenu.SetFocus(who);
        }
    }

    /// <summary>
    /// Removes the window's menu entry, then destroys it; Unity destroys at the end of the frame,
    /// so selected.name is still readable in Update's log line.
    /// </summary>
    public void DeleteWindow(GameObject who)
    {
        main.DesktopMenu.RemoveMenuItem(who);
        Destroy(who);
    }

    void Update()
    {

        // One-shot: deletes and rebuilds memory once, then clears the flag.
        if (memory_wipe)
        {
            memory_wipe = false;
            Reset(home + "/memory_carpet.xml");
            Recall(home + "/memory_carpet.xml");
            CreateDesktop();
        }

        // Delete and Cmd+V act only when no UI element holds selection, so typing in a field
        // neither deletes nor pastes windows.
        if (selected)
        {
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                if (Input.GetKeyDown(KeyCode.Delete))
                {
                    DeleteWindow(selected);
                    UnityEngine.Debug.Log("Delete Window " + selected.name);
                }
            }
        }
        //Cmd+V
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            if (Input.GetKeyDown(KeyCode.V))
            {
                if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))
                {
                    // cnt numbers pasted windows per session as Clipboard_1, Clipboard_2; file
                    // names use the separate persisted clipboardCnt.
                    cnt++;
                    GameObject go = Instantiate(uiFilePrefab, main.carpet.transform);
                    go.name = "Clipboard_" + cnt;
                    if (main.DesktopMenu != null)
                    {
                        main.DesktopMenu.AddMenuItem(go.name, "Select", "", go);
                    }
                    // The window exists and is listed before its contents are known; the coroutine
                    // sets its URL once the script finishes.
                    StartCoroutine(GetClipboard(go.GetComponent<uiFile>()));
                }
            }
        }
    }
    int cnt;
    public bool memory_wipe;

    IEnumerator GetClipboard(uiFile file)
    {
        // The counter lives in PlayerPrefs so numbers carry over between runs: a stored 4 becomes
        // 5 and the image path clipboard_[5].png.
        int cid= PlayerPrefs.GetInt("clipboardCnt", 0);
        cid = cid + 1;
        PlayerPrefs.SetInt("clipboardCnt", cid);

        // The script prints a tab-separated clipboard table between <TXT> and </TXT>. If reading
        // it throws, it saves a clipboard image as PNG under home/clipboard and prints that path,
        // and prints nothing when there is no image.
        string py= "import pandas as pd\nfrom tkinter import filedialog, Tk\nfrom tkinter.filedialog import askopenfilename\ntry:\n\tdf = pd.read_clipboard(sep='\\\\t')\n\tprint(\"<TXT>\")\n\tprint(df)\n\tprint(\"</TXT>\")\nexcept:\n\tfrom PIL import ImageGrab, Image\n\tclip = ImageGrab.grabclipboard()\n\tif (clip != None):\n";
        py= py + "\t\tfile_path = \""+ home + "/clipboard/clipboard_["+cid+"].png\"\n";
        py += "\t\tclip.save(file_path)\n";
        py += "\t\tprint(file_path)\n";

        // The script is rewritten on every paste because the image path inside it changes with
        // cid.
        StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/clipboard.py");
        sw.Write(py);
        sw.Close();

        Process myself = Process.GetCurrentProcess();

        ProcessStartInfo startInfo = new ProcessStartInfo();

        // A python entry in PlayerPrefs replaces the bare command name python.
        string python = "python";
        if (PlayerPrefs.HasKey("python"))
        {
            python = PlayerPrefs.GetString("python");
        }

        startInfo.FileName = python;
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardOutput = true;
        startInfo.Arguments = "\"" + Application.persistentDataPath + "/clipboard.py\" pid="+ myself.Id;

        Process process = Process.Start(startInfo);

        // Stdout is read to the end before WaitForExit so the child cannot stall on a full pipe;
        // the whole run happens within one frame, since the coroutine has not yielded yet.
        string output = process.StandardOutput.ReadToEnd().TrimEnd('\r', '\n');
        process.WaitForExit();
        process.Close();
        UnityEngine.Debug.Log("strOutput0=" + output);

        // Empty output means neither a table nor an image was found, and the window is left
        // without a URL.
        if (output != "")
        {
            UnityEngine.Debug.Log("strOutput1="+output);
            // The script's table output comes between <TXT> tags; a saved image's path does not.
            if(output.StartsWith("<TXT>"))
            {
                // pandas prints "Empty DataFrame" when the clipboard held no table rows, and the
                // one line of text in "Columns: [...]" up to the "]" that ends that line (the text
                // may hold brackets); the "[" check guards the Split, which would throw on index 1
                // without it. A table with rows is kept as printed, without the tags.
                output = output.Contains("Empty DataFrame") && output.Contains("[") ? output.Split("[", 2)[1].Split("]\n")[0] : output.Replace("<TXT>", "").Replace("</TXT>", "").Trim('\r', '\n');
                // For output "<TXT>\nEmpty DataFrame\nColumns: [hello world]\nIndex: []\n</TXT>",
                // splitting at the first "[" gives "hello world]\nIndex: []..." and cutting at
                // "]\n" leaves "hello world".
                UnityEngine.Debug.Log("strOutput2=" + output);
                // Text that is itself the path of an existing file opens that file directly
                // instead of being copied into a .txt.
                if (File.Exists(output))
                {
                    file.SetUrl(output);
                }
                else
                {
                    // The .txt goes beside the pasted images, in the home/clipboard folder made in Start.
                    StreamWriter sw2 = new StreamWriter(home + "/clipboard/clipboard_[" + cid + "].txt");
                    sw2.Write(output);
                    sw2.Close();
                    file.SetUrl(home + "/clipboard/clipboard_[" + cid + "].txt");
                }
            }else
            {
                UnityEngine.Debug.Log("strOutput3=" + output);

                // Output that is neither tagged text nor an existing file path leaves the window
                // without a URL.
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
        /// Asks a bundled Python script for a description of an audio or image file and puts its
        /// output into dstNode's body; any other kind only yields.
        /// </summary>
        IEnumerator GetUrlComments(string url, uiNode dstNode)
    {
        string programPyPath = "";
        string python = "python";
        if (PlayerPrefs.HasKey("python"))
        {
            python = PlayerPrefs.GetString("python");
        }
        // This assignment replaces the PlayerPrefs choice above, so these scripts run with
        // /usr/bin/python3.
        python = "/usr/bin/python3";

        // With forXoc true, both branches copy the template from Resources on every call, not only
        // when the script file is missing.
        bool forXoc = true;

        // The kind comes from the URL's file type through Common; only Audio and Image reach a
        // script.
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
            // The target URL is passed in quotes as the script's single argument.
            startInfo.Arguments = "\"" + programPyPath + "\" \"" + url + "\"";

            Process process = Process.Start(startInfo);

            string output = process.StandardOutput.ReadToEnd().TrimEnd('\r', '\n');
            process.WaitForExit();
            process.Close();

            UnityEngine.Debug.Log("INPUT:" + python + " " + startInfo.Arguments);
            UnityEngine.Debug.Log("OUTPUT:" + output);

            // The whole stdout, minus trailing newlines, becomes the node body, even when it is
            // empty.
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
