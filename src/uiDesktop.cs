/*
 * Saves the desktop's windows to an XML file and restores them, and tracks which window has focus.
 * Start builds the storage folder and calls CreateDesktop. CreateDesktop calls Recall, which loads
 * the file or builds an empty skeleton, then creates one window per saved entry. RecordDesktop
 * rewrites the desktop section from the current child windows and writes it back to the file.
 * Because RecordDesktop reuses the document that Recall loaded, it must run after Start. Update
 * handles the Delete key, Command+S and the one-shot memory_wipe and memory_record flags.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.IO;
using System.Xml;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class uiDesktop : MonoBehaviour, IPointerDownHandler
{
	public uiMain main;
	public bool ui_mode=false;
	public GameObject selected;
	public GameObject uiFilePrefab;

	public XmlDocument xml;
	public string home;
	int newWindowCnt=0;

	public bool memory_wipe=false;
	public bool memory_record=false;

	/// <summary>
	/// Focus is cleared only when the press lands directly on a uiCarpet object; a press on a
	/// window keeps the current focus.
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
    }


	/// <summary>
	/// Deleting the memory file makes the next Recall start from a fresh skeleton. The .NET
	/// File.Delete call does not throw if the file is already missing.
	/// </summary>
	public void Reset()
	{
                File.Delete(home+"/memory_carpet.xml");
	}

	public void Recall()
	{
		xml = new XmlDocument();				

		if(File.Exists(home+"/memory_carpet.xml"))
		{
			StreamReader file = new StreamReader(home+"/memory_carpet.xml");
			try
			{
				xml.LoadXml(file.ReadToEnd());
			}
			catch(XmlException)
			{
				// An empty or truncated file loads no document: start again from an empty one.
				xml = new XmlDocument();
			}
			file.Close();
		}

		// A missing, empty or truncated file leaves no root, so a skeleton with birth, xp, desktop
		// and world is built here.
		if (xml.DocumentElement == null)
		{
			XmlElement Carpet = xml.CreateElement("carpet");
			XmlElement BirthTime = xml.CreateElement("birth");
			XmlElement XP = xml.CreateElement("xp");
			XmlElement Desktop = xml.CreateElement("desktop");
			XmlElement World = xml.CreateElement("world");
			Carpet.AppendChild(BirthTime);
			Carpet.AppendChild(XP);
			Carpet.AppendChild(Desktop);
			Carpet.AppendChild(World);
			xml.AppendChild(Carpet);
			xml.SelectSingleNode("carpet/birth").InnerText=DateTime.Now.Ticks.ToString();
			xml.SelectSingleNode("carpet/xp").InnerText="0";
			BirthTime.InnerText=DateTime.Now.Ticks.ToString();
		}

		Debug.Log("xp:"+xml.SelectSingleNode("carpet/xp").InnerText);
                // The xp counter goes up by one on every Recall, so on every CreateDesktop. For
                // example, a stored "4" becomes 5. The new value stays in memory until
                // RecordDesktop writes the file. int.Parse throws if the stored text is not an
                // integer.
                int xp=int.Parse(xml.SelectSingleNode("carpet/xp").InnerText)+1;
                xml.SelectSingleNode("carpet/xp").InnerText=xp.ToString();
				
				
		Debug.Log("birth:"+xml.SelectSingleNode("carpet/birth").InnerText);
		Debug.Log("desktop:"+xml.SelectSingleNode("carpet/desktop").ChildNodes.Count);
		Debug.Log("world:"+xml.SelectSingleNode("carpet/world").ChildNodes.Count);
		
		Debug.Log("xml="+xml.OuterXml);


	}

	

	public void CreateDesktop()
	{
		Recall();
		
		Debug.Log("CreateDesktop from "+xml.SelectSingleNode("carpet/desktop").OuterXml);

		// The name of each child element under desktop becomes the name of the window GameObject.
		for(int n=0;n<xml.SelectSingleNode("carpet/desktop").ChildNodes.Count;n++)
		{
		
			XmlNode windowStuff=xml.SelectSingleNode("carpet/desktop").ChildNodes[n];
			Debug.Log("window.name="+windowStuff.Name+" xml="+windowStuff.InnerXml);

			GameObject window=Instantiate(uiFilePrefab,main.desktop.transform);
			window.name=windowStuff.Name;
			// Each entry must contain url, uid, position and sizeDelta. If one is missing,
			// SelectSingleNode returns null and reading InnerText throws.
			window.GetComponent<uiFile>().SetUrl(windowStuff.SelectSingleNode("url").InnerText);
			window.GetComponent<uiFile>().SetUID(Int64.Parse(windowStuff.SelectSingleNode("uid").InnerText));
			// These fields parse back the ToString text that RecordDesktop writes for position and
			// size.
			window.transform.position=Common.StringToVector3(windowStuff.SelectSingleNode("position").InnerText);
			window.GetComponent<RectTransform>().sizeDelta=Common.StringToVector2(windowStuff.SelectSingleNode("sizeDelta").InnerText);
			
			if(main.DesktopMenu!=null)
			{	
                main.DesktopMenu.AddMenuItem(windowStuff.Name,"Select",windowStuff.SelectSingleNode("url").InnerText,window);
            }

            // Each restored window takes focus in turn, so the last saved entry ends up on top and
            // selected.
            SetFocus(window);

            // A flag is planted only when flag/position exists. In that case a flag/rotation
            // element is also required, because its InnerText is read without a null check.
            if(windowStuff.SelectSingleNode("flag")!=null && windowStuff.SelectSingleNode("flag/position")!=null)
            {
            	Debug.Log("HAS FLAG!");
            	main.world.PlantFlag(window.GetComponent<uiFile>(),Common.StringToVector3(windowStuff.SelectSingleNode("flag/position").InnerText),Common.StringToVector3(windowStuff.SelectSingleNode("flag/rotation").InnerText));

            }
		}

		Debug.Log("home "+home);

		
	
	}

	public void RecordDesktop()
	{
		// Clearing the desktop node first means the saved file lists only the windows present now.
		xml.SelectSingleNode("carpet/desktop").RemoveAll();

		// Every child of this transform is treated as a window, so each one needs a uiFile and a
		// RectTransform.
		for(int n=0;n<this.transform.childCount;n++)
		{
		
		string name;

		 name=this.transform.GetChild(n).gameObject.name;
		 Debug.Log("Remember window"+name);
				
		 // The GameObject name becomes an XML element name, and the later paths look that element
		 // up by the same name.
		 XmlElement windowElement = xml.CreateElement(name);
		 XmlElement urlElement = xml.CreateElement("url");
		 XmlElement uidElement = xml.CreateElement("uid");
		 XmlElement positionElement = xml.CreateElement("position");
		 XmlElement sizedeltaElement = xml.CreateElement("sizeDelta");
		 XmlElement flagElement = xml.CreateElement("flag");

		 windowElement.AppendChild(urlElement);
		 windowElement.AppendChild(uidElement);
		 windowElement.AppendChild(positionElement);
		 windowElement.AppendChild(sizedeltaElement);
		 windowElement.AppendChild(flagElement);

		 xml.SelectSingleNode("carpet/desktop").AppendChild(windowElement);

		Debug.Log(xml.SelectSingleNode("carpet/desktop").InnerXml);

		xml.SelectSingleNode("carpet/desktop/"+name+"/url").InnerText=this.transform.GetChild(n).GetComponent<uiFile>().url;
		xml.SelectSingleNode("carpet/desktop/"+name+"/uid").InnerText=this.transform.GetChild(n).GetComponent<uiFile>().uid.ToString();

		if(this.transform.GetChild(n).GetComponent<uiFile>().flag!=null)
		{
			Debug.Log("RECORDING FLAG");
			// The position and rotation children are added only when a flag exists. Otherwise the
			// flag element stays empty, and CreateDesktop reads an empty flag as no flag.
			xml.SelectSingleNode("carpet/desktop/"+name+"/flag").AppendChild(xml.CreateElement("position"));
			xml.SelectSingleNode("carpet/desktop/"+name+"/flag").AppendChild(xml.CreateElement("rotation"));

			xml.SelectSingleNode("carpet/desktop/"+name+"/flag/position").InnerText=this.transform.GetChild(n).GetComponent<uiFile>().flag.transform.position.ToString();
			xml.SelectSingleNode("carpet/desktop/"+name+"/flag/rotation").InnerText=this.transform.GetChild(n).GetComponent<uiFile>().flag.transform.eulerAngles.ToString();
		}else{
			Debug.Log("NO FLAG");
		}
		


		xml.SelectSingleNode("carpet/desktop/"+name+"/position").InnerText=this.transform.GetChild(n).position.ToString();
		xml.SelectSingleNode("carpet/desktop/"+name+"/sizeDelta").InnerText=this.transform.GetChild(n).GetComponent<RectTransform>().sizeDelta.ToString();

		}

		// Passing false overwrites the file instead of appending to it.
		StreamWriter writer = new StreamWriter(home+"/memory_carpet.xml", false);
		writer.Write(xml.OuterXml);
		Debug.Log(xml.OuterXml);
		writer.Close();
	
	}


	void Awake()
	{
		if(main==null)
		{
			main=GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
		}
		main.desktop=GetComponent<uiDesktop>();
	}



	void Start()
	{
		home=Application.persistentDataPath+"/carpet";
		Directory.CreateDirectory(home);

		// The saved windows are restored first, so the window opened next becomes the last sibling
		// and takes focus.
		CreateDesktop();
		NewWindow("player.login");

	}

	public void NewWindow(string addr)
	{
		GameObject window=Instantiate(uiFilePrefab,main.desktop.transform);
		window.GetComponent<uiFile>().SetUrl(addr);
		window.GetComponent<uiFile>().SetUID(DateTime.Now.Ticks);

		// The "_" prefix keeps the name a valid XML element name, because XML names cannot begin
		// with a digit and RecordDesktop uses this name as an element name. newWindowCnt only
		// numbers the menu labels.
		window.name="_"+DateTime.Now.Ticks.ToString();
		newWindowCnt++;
				
		if(main.DesktopMenu!=null)
		{	
         	main.DesktopMenu.AddMenuItem("window"+newWindowCnt.ToString(),"Select",addr,window);
        }

		SetFocus(window);
	}


	void Update()
	{
		// The Delete key is ignored while any UI element is selected, such as an input field.
		// Unity defers Destroy to the end of the frame, so selected.name can still be logged. On
		// later frames, the destroyed object tests false.
		if(selected && EventSystem.current.currentSelectedGameObject==null && Input.GetKeyDown(KeyCode.Delete))
		{
			DeleteWindow(selected);
			Debug.Log("Delete Window "+selected.name);
		}


		// memory_wipe and memory_record are one-shot switches: each is cleared before its action
		// runs.
		if(memory_wipe)
		{
			memory_wipe=false;
			Reset();
			CreateDesktop();

		}

		if(memory_record)
		{
			memory_record=false;
			RecordDesktop();
		}

		if(EventSystem.current.currentSelectedGameObject==null)
		{
		 if(Input.GetKeyDown(KeyCode.S))
		{
			// LeftApple and RightApple are the Command keys, so Command+S saves the desktop.
			if(Input.GetKey(KeyCode.LeftApple) || Input.GetKey(KeyCode.RightApple))
			{
				Debug.Log("Save Desktop");
				main.console.AppendLog("Save Desktop");
				RecordDesktop();
			}
		}
		}
	}
		
public void DeleteWindow(GameObject who)
	{
		

		if(main.DesktopMenu!=null)
		{
			main.DesktopMenu.RemoveMenuItem(who);
		}

		Destroy(who);

		
	}

	public void SetFocus(GameObject who)
	{
		selected=who;

		if(who!=null)
		{
			who.transform.SetAsLastSibling();
			SetUiMode(true);
		}else{
			SetUiMode(false);
		}
		
		
		// The outline follows sibling order, not the argument. The last child gets an opaque black
		// outline at distance 3, and every other child gets a transparent one at distance 1. For
		// example, with three children, index 2 is highlighted. This happens even when who is
		// null. Every child must have an Outline component.
		for(int n=0;n<transform.childCount;n++)
		{
			Color c=new Color(0,0,0,0);
			Vector2 d=new Vector2(1,-1);
			
			if(n==transform.childCount-1)
			{
				c=new Color(0,0,0,1);
				d=new Vector2(3,-3);
			}
			
			transform.GetChild(n).GetComponent<Outline>().effectColor=c;
			transform.GetChild(n).GetComponent<Outline>().effectDistance=d;
		}

		   // Update Debug Desktop Menu system
                if(main.DesktopMenu!=null)
                {
                        main.DesktopMenu.SetFocus(who);
                }


	}

	/// <summary>
	/// The desktop's own Image is shown only while a window has focus.
	/// </summary>
	public void SetUiMode(bool isUi)
	{
		
		if(!isUi)
		{
			GetComponent<Image>().enabled=false;
			ui_mode=false;
			return;
		}
		
		
		ui_mode=true;
		GetComponent<Image>().enabled=true;
	}


}
