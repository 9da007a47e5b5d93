/*
 * Handles waypoint menu clicks by item name: "Tour" flips the nav manager's autoTour, steps
 * forward once when switching on and updates the check image, and "Arial" loads that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class cmWaypointMenu : MonoBehaviour
{
	public CanvasNavManager nav;

	// Start is called before the first frame update
	void Start()
    {
        
    }

	public void CanvasMenuSelected( GameObject who )
	{
		string route = who.transform.parent.gameObject.name + ":" + who.name;
		if ( route.Split( ":" )[1] =="Tour")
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
		if ( route.Split( ":" )[1] == "Arial" )
		{
			SceneManager.LoadScene( "Arial" );
		}
	}

}
