/*
 * Keeps a tray of marker buttons whose names end in a numeric id, and shows which one is selected
 * by putting its label in bold. AddMarker builds each button from a prefab, CanvasMenuSelected
 * routes clicks on them to SelectMarker, and ClearMarkers removes them. selectedMarker holds the
 * chosen id, or -1 when none is chosen.
 */
using UnityEngine;
using TMPro;

public class cmMarkerMenu : MonoBehaviour
{
    public GameObject canvasMenuItemPrefab;
    public Transform markerTray;
    public int selectedMarker;

    void Start()
    {
      ClearMarkers ();
    }

    /// <summary>
    /// Only children whose names contain an underscore are removed, so fixed items in the tray
    /// stay.
    /// </summary>
    public void ClearMarkers () {
      for( int n = 0; n < this.markerTray.childCount; n++ ){
        if (this.markerTray.GetChild(n).name.Contains("_")) {
          Debug.Log("Destroy");
          Destroy(this.markerTray.GetChild(n).gameObject);
        }
      }
      selectedMarker=-1;
    }

    public void SelectMarker(int who) {

      selectedMarker = who;
      for( int n = 0; n < this.markerTray.childCount; n++ ){
        if (this.markerTray.GetChild(n).name.Contains("_")) {
          // A child named M_7 gives n2 = 7, and it is the one set bold when selectedMarker is 7.
          int n2 = int.Parse(this.markerTray.GetChild(n).name.Split("_")[1]);
          if (n2 == selectedMarker) {
            Debug.Log("MARK BOLD:"+ n2.ToString());
            this.markerTray.GetChild(n).GetChild(0).GetComponent<TMP_Text>().fontStyle = FontStyles.Bold;
          } else {
            this.markerTray.GetChild(n).GetChild(0).GetComponent<TMP_Text>().fontStyle = FontStyles.Normal;
          }
        }
      }
    }

    public void scrollChange() {
      Debug.Log("scrollChange");
    }

    public void CanvasMenuSelected (GameObject who) {
      string route = who.transform.parent.gameObject.name+":"+who.name;
      Debug.Log("->cmMarkerMenu.CanvasMenuSelected:"+ route);

      if (who.name.Split("_")[0] == "M") {
        this.SelectMarker(int.Parse(who.name.Split("_")[1]));
      }


    }

    public void AddMarker (int e, string title, double epoch) {

      Debug.Log("Add Marker e:"+e.ToString()+" title:"+title);
      GameObject canvasMenuItem = Instantiate(this.canvasMenuItemPrefab, this.markerTray);
      canvasMenuItem.GetComponent<CanvasMenuBtnController>().canvasMenuController = this.GetComponent<CanvasMenuController>();
      canvasMenuItem.name = "M_"+e.ToString();

      // epoch counts seconds from the Unix epoch in UTC, and only the short date of the result is
      // shown before the title.
      System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
      dateTime = dateTime.AddSeconds(epoch).ToUniversalTime();

      canvasMenuItem.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = ""+dateTime.ToShortDateString()+ " - " + title;

      canvasMenuItem.SetActive(false);

    }

}
