/*
 * Shows and hides the editor, map, HUD, console and navigation panels of a canvas layout and keeps
 * their sizes within the screen. Start restores four panels from 0/1 PlayerPrefs flags, and a
 * missing flag reads as 0, so that panel starts hidden. Each show sets the panel's menu check
 * image white and gives it a size, and each hide sets it clear, zeroes the size and deactivates
 * the panel. Editor and map share the screen width, and HUD and nav changes make the map and
 * editor managers resize. CanvasMenuSelected routes menu clicks to these methods by the clicked
 * object's name.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class cmViewMenu : MonoBehaviour
{
	public CanvasStyleManager style;
	public GameObject EditorPanel;
	public GameObject MapPanel;
	public GameObject HudPanel;
	public GameObject NavPanel;
	public GameObject MenuPanel;
	public GameObject ConsolePanel;

	public GameObject MapPanelMenu;
	public GameObject EditorPanelMenu;
	public GameObject HudPanelMenu;
	public GameObject ConsolePanelMenu;

	void Start()
	{
		// Map is restored before the editor, so the editor's width clamp uses the map's restored
		// width.
		if ( PlayerPrefs.GetInt( "MapPanelShow" ) == 0 )
		{
			HideMap();
		}
		else
		{
			ShowMap();
		}
		if ( PlayerPrefs.GetInt( "EditorPanelShow" ) == 0 )
		{
			HideEditor();
		}
		else
		{
			ShowEditor();
		}
		if ( PlayerPrefs.GetInt( "HudPanelShow" ) == 0 )
		{
			HideHud();
		}
		else
		{
			ShowHud();
		}
		if ( PlayerPrefs.GetInt( "ConsolePanelShow" ) == 0 )
		{
			HideConsole();
		}
		else
		{
			ShowConsole();
		}

	}
	public void HideEditor()
	{


		int newX = PlayerPrefs.GetInt( "EditorPanelWidth" );
		newX = Mathf.Min( newX, ( int )( Screen.width - MapPanel.GetComponent<RectTransform>().sizeDelta.x ) );
		newX = Mathf.Max( newX, style.height * 3 );

		// Child 1 of each menu item is its check image; clear marks the panel as hidden.
		EditorPanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.clear;
		// Width goes to 0 before deactivating, so ShowMap's clamp against the editor width leaves
		// the map the whole screen.
		EditorPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( 0, EditorPanel.GetComponent<RectTransform>().sizeDelta.y );
		EditorPanel.SetActive( false );
	}

	public void ShowEditor()
	{
		EditorPanel.SetActive( true );
		// The saved width is held to the room the map leaves and to at least three style heights.
		// With a 1920 screen, an 800 map and style.height 30, a saved 1500 becomes 1120 and a
		// missing (0) width becomes 90.
		int newX = PlayerPrefs.GetInt( "EditorPanelWidth" );
		newX = Mathf.Min( newX, ( int )( Screen.width - MapPanel.GetComponent<RectTransform>().sizeDelta.x ) );
		newX = Mathf.Max( newX, style.height * 3 );

		EditorPanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.white;
		EditorPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( newX, EditorPanel.GetComponent<RectTransform>().sizeDelta.y );
		// When the minimum pushes the pair past the screen, the map gives up the overflow; with a
		// 1920 screen, a 1900 map and a 90 editor, the map shrinks to 1830.
		if ( EditorPanel.GetComponent<RectTransform>().sizeDelta.x + MapPanel.GetComponent<RectTransform>().sizeDelta.x > Screen.width )
		{
			MapPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( Screen.width - EditorPanel.GetComponent<RectTransform>().sizeDelta.x, MapPanel.GetComponent<RectTransform>().sizeDelta.y );
		}
	}

	public void HideMap()
	{
		int newX = PlayerPrefs.GetInt( "MapPanelWidth" );
		newX = Mathf.Min( newX, ( int )( Screen.width - EditorPanel.GetComponent<RectTransform>().sizeDelta.x ) );
		newX = Mathf.Max( newX, style.height * 3 );

		MapPanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.clear;
		MapPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( 0, MapPanel.GetComponent<RectTransform>().sizeDelta.y );
		MapPanel.SetActive( false );
		// Map visibility is saved here as well as in CanvasMenuSelected, while the editor, HUD and
		// console flags are written only by the menu handler.
		PlayerPrefs.SetInt( "MapPanelShow", 0 );
	}

	public void ShowMap()
	{
		int newX = PlayerPrefs.GetInt( "MapPanelWidth" );
		newX = Mathf.Min( newX, ( int )( Screen.width - EditorPanel.GetComponent<RectTransform>().sizeDelta.x ) );
		newX = Mathf.Max( newX, style.height * 3 );

		MapPanel.SetActive( true );
		PlayerPrefs.SetInt( "MapPanelShow", 1 );
		MapPanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.white;
		MapPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( newX, MapPanel.GetComponent<RectTransform>().sizeDelta.y );
		if ( EditorPanel.GetComponent<RectTransform>().sizeDelta.x + MapPanel.GetComponent<RectTransform>().sizeDelta.x > Screen.width )
		{
			// Mirror of the editor case: the editor shrinks to the width the map leaves.
			EditorPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( Screen.width - MapPanel.GetComponent<RectTransform>().sizeDelta.x, EditorPanel.GetComponent<RectTransform>().sizeDelta.y );
		}
	}

	public void ShowHud()
	{
		// HUD height is half the style height, capped by the screen height minus the current HUD
		// height and raised to at least 17; style.height 40 gives 20, style.height 20 gives 17.
		int newY = ( int )( style.height * .5f );
		newY = Mathf.Min( newY, ( int )( Screen.height - HudPanel.GetComponent<RectTransform>().sizeDelta.y ) );
		newY = Mathf.Max( newY, 17 );

		HudPanel.SetActive( true );
		HudPanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.white;
		HudPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( HudPanel.GetComponent<RectTransform>().sizeDelta.x, newY );
		MapPanel.GetComponent<CanvasMapManager>().Resize();
		EditorPanel.GetComponent<CanvasEditorManager>().Resize();
	}

	public void HideHud()
	{

		int newY = ( int )( style.height * .5f );
		newY = Mathf.Min( newY, ( int )( Screen.height - HudPanel.GetComponent<RectTransform>().sizeDelta.y ) );
		newY = Mathf.Max( newY, 17 );

		HudPanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.clear;
		// Height goes to 0 before the managers below resize, so they see no HUD.
		HudPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( HudPanel.GetComponent<RectTransform>().sizeDelta.x, 0 );
		HudPanel.SetActive( false );
		MapPanel.GetComponent<CanvasMapManager>().Resize();
		EditorPanel.GetComponent<CanvasEditorManager>().Resize();
	}

	public void ShowConsole()
	{
		// Console height comes from the saved ConsolePanelHeight with the same cap; a missing
		// value gives 17.
		int newY = PlayerPrefs.GetInt( "ConsolePanelHeight" );
		newY = Mathf.Min( newY, ( int )( Screen.height - ConsolePanel.GetComponent<RectTransform>().sizeDelta.y ) );
		newY = Mathf.Max( newY, 17 );

		ConsolePanel.SetActive( true );
		ConsolePanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.white;
		ConsolePanel.GetComponent<RectTransform>().sizeDelta = new Vector2( ConsolePanel.GetComponent<RectTransform>().sizeDelta.x, newY );
	}

	public void HideConsole()
	{

		int newY = ( int )( style.height * .5f );
		newY = Mathf.Min( newY, ( int )( Screen.height - ConsolePanel.GetComponent<RectTransform>().sizeDelta.y ) );
		newY = Mathf.Max( newY, 17 );

		ConsolePanelMenu.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.clear;
		ConsolePanel.GetComponent<RectTransform>().sizeDelta = new Vector2( ConsolePanel.GetComponent<RectTransform>().sizeDelta.x, 0 );
		ConsolePanel.SetActive( false );
	}

	public void CanvasMenuSelected( GameObject who )
	{
		// route is used only for the log line at the end.
		string route = who.transform.parent.gameObject.name + ":" + who.name;

		// The name checks are separate ifs, but the names differ, so at most one branch runs per
		// click.
		if ( who.name == "Address" )
		{

			// Nav visibility is not saved to PlayerPrefs. Showing nav gives it one style height,
			// and map and editor get the screen height left after nav, menu and HUD, for example
			// 1080 - 40 - 30 - 20 = 990.
			if ( NavPanel.activeSelf == false )
			{
				who.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.white;
				NavPanel.SetActive( true );
				NavPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( NavPanel.GetComponent<RectTransform>().sizeDelta.x, style.height );
				MapPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( MapPanel.GetComponent<RectTransform>().sizeDelta.x, Screen.height - NavPanel.GetComponent<RectTransform>().sizeDelta.y - MenuPanel.GetComponent<RectTransform>().sizeDelta.y - HudPanel.GetComponent<RectTransform>().sizeDelta.y );
				EditorPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( EditorPanel.GetComponent<RectTransform>().sizeDelta.x, Screen.height - NavPanel.GetComponent<RectTransform>().sizeDelta.y - MenuPanel.GetComponent<RectTransform>().sizeDelta.y - HudPanel.GetComponent<RectTransform>().sizeDelta.y );
			}
			else
			{
				who.transform.GetChild( 1 ).gameObject.GetComponent<Image>().color = Color.clear;
				NavPanel.SetActive( false );
				NavPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( NavPanel.GetComponent<RectTransform>().sizeDelta.x, 0 );
				MapPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( MapPanel.GetComponent<RectTransform>().sizeDelta.x, Screen.height - MenuPanel.GetComponent<RectTransform>().sizeDelta.y - HudPanel.GetComponent<RectTransform>().sizeDelta.y );
				EditorPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( EditorPanel.GetComponent<RectTransform>().sizeDelta.x, Screen.height - MenuPanel.GetComponent<RectTransform>().sizeDelta.y - HudPanel.GetComponent<RectTransform>().sizeDelta.y );
			}
			MapPanel.GetComponent<CanvasMapManager>().Resize();
			EditorPanel.GetComponent<CanvasEditorManager>().Resize();
		}

		if ( who.name == "Editor" )
		{
			Debug.Log( "HERE I AM" + EditorPanel.activeSelf.ToString() );
			if ( EditorPanel.activeSelf == false )
			{
				PlayerPrefs.SetInt( "EditorPanelShow", 1 );
				ShowEditor();
			}
			else
			{
				PlayerPrefs.SetInt( "EditorPanelShow", 0 );
				HideEditor();
			}
		}

		if ( who.name == "Map" )
		{
			if ( MapPanel.activeSelf == false )
			{
				//show map panel and update size

				PlayerPrefs.SetInt( "MapPanelShow", 1 );
				ShowMap();
			}
			else
			{
				PlayerPrefs.SetInt( "MapPanelShow", 0 );
				HideMap();
			}
		}

		if ( who.name == "Hud" )
		{
			if ( HudPanel.activeSelf == false )
			{
				PlayerPrefs.SetInt( "HudPanelShow", 1 );
				ShowHud();
			}
			else
			{
				PlayerPrefs.SetInt( "HudPanelShow", 0 );
				HideHud();
			}
		}

		if ( who.name == "Console" )
		{
			if ( ConsolePanel.activeSelf == false )
			{

				PlayerPrefs.SetInt( "ConsolePanelShow", 1 );
				ShowConsole();
			}
			else
			{

				PlayerPrefs.SetInt( "ConsolePanelShow", 0 );
				HideConsole();
			}
		}

		Debug.Log( "->cmViewMenu.CanvasMenuSelected:" + route );

	}

	/// <summary>
	/// Only flips the active state; no size, check image or saved flag changes.
	/// </summary>
	public void TogglePanel( GameObject who )
	{
		if ( who.activeSelf )
		{
			who.SetActive( false );
		}
		else
		{
			who.SetActive( true );
		}
	}
}
