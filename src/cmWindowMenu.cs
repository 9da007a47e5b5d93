/*
 * Handles window menu clicks by the clicked item's name. New writes a one-slide timeline XML,
 * stamped with the current UTC ticks and at longitude 0, latitude 0, zoom 1, to a fixed path, puts
 * that path in the nav manager's path field and calls GoBtn. Desktop and Sheets save the converted
 * path under the PlayerPrefs key "path" before loading that scene. Exit quits, Resize goes through
 * the sibling CanvasMenuController's manager, Reload reloads the active scene, and Tour toggles
 * auto tour.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class cmWindowMenu : MonoBehaviour
{
	public CanvasNavManager nav;

	// Start is called before the first frame update
	void Start()
	{

	}

	public void CanvasMenuSelected( GameObject who )
	{
		string route = who.transform.parent.gameObject.name + ":" + who.name;
		if ( route.Split( ":" )[1] == "New" )
		{
			string path = "/Users/bramevik/Downloads/NEWTIMELINE.xml";
			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			// false makes the writer overwrite any earlier file at this path.
			StreamWriter writer = new StreamWriter( path, false );
			writer.WriteLine( "<?xml version=\"1.0\" standalone=\"yes\"?><timeline><prefs></prefs><slides><slide><who></who><what><title></title><body></body><bg></bg><fg></fg><fg2></fg2></what><when><ticks>" + System.DateTime.UtcNow.Ticks + "</ticks></when><where><longitude>0</longitude><latitude>0</latitude><zoom>1</zoom></where><how></how></slide></slides></timeline>" );
			writer.Close();
			nav.path.text = path;
			nav.GoBtn();
		}
		if ( route.Split( ":" )[1] == "Desktop" )
		{
			PlayerPrefs.SetString( "path", Common.UrlToUri( nav.path.text ) );
			SceneManager.LoadScene( "Desktop" );
		}
		if ( route.Split( ":" )[1] == "Sheets" )
		{
			PlayerPrefs.SetString( "path", Common.UrlToUri( nav.path.text ) );
			SceneManager.LoadScene( "Sheets" );
		}
		if ( route.Split( ":" )[1] == "Exit" )
		{
			Application.Quit();
		}
		if ( route.Split( ":" )[1] == "Resize" )
		{
			GetComponent<CanvasMenuController>().manager.Resize();
		}
		if ( route.Split( ":" )[1] == "Reload" )
		{
			SceneManager.LoadScene( SceneManager.GetActiveScene().name );
		}

		if ( route.Split( ":" )[1] == "Tour" )
		{
			if ( nav.autoTour )
			{
				nav.autoTour = false;

			}
			else
			{
				nav.autoTour = true;
				nav.onNxtClick();
			}
			nav.WaypointsMenuTourCheck.color = nav.autoTour ? Color.white : Color.clear;
		}
	}

}
