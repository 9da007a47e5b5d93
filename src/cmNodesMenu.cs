/*
 * Passes a clicked item's name to sheets.ToggleField as a field name.
 */
using UnityEngine;
using TMPro;

public class cmNodesMenu : MonoBehaviour
{

   public Sheets sheets;


   public void CanvasMenuSelected (GameObject who) {

        sheets.ToggleField(who.name);
   }
}
