/*
 * Switches an editor between six forms, one per tab button, so that at most one form is visible
 * and its button is marked as selected. Start opens the Xml form. Afterwards each button passes
 * its own GameObject to EditorMenuSelected, which first hides every form and clears every button,
 * then shows the form whose tab name matches. All six form fields and six button fields must be
 * assigned in the Inspector, and each button needs an EditorMenuBtnController.
 */
using UnityEngine;
using TMPro;

public class cmEditorMenu : MonoBehaviour
{
    public GameObject FormXml;
    public GameObject FormWho;
    public GameObject FormWhat;
    public GameObject FormWhen;
    public GameObject FormWhere;
    public GameObject FormHow;

    public GameObject FormXmlBtn;
    public GameObject FormWhoBtn;
    public GameObject FormWhatBtn;
    public GameObject FormWhenBtn;
    public GameObject FormWhereBtn;
    public GameObject FormHowBtn;


    void Start()
    {
      EditorMenuSelected(FormXmlBtn);
    }

    /// <summary>
    /// The choice rests on who.name, not on which field was passed. A name other than Xml, Who,
    /// What, When, Where or How leaves every form hidden and no button selected.
    /// </summary>
    public void EditorMenuSelected (GameObject who) {
      FormXml.SetActive(false);
      FormWho.SetActive(false);
      FormWhat.SetActive(false);
      FormWhen.SetActive(false);
      FormWhere.SetActive(false);
      FormHow.SetActive(false);

      FormXmlBtn.GetComponent<EditorMenuBtnController>().SetSelected(false);
      FormWhoBtn.GetComponent<EditorMenuBtnController>().SetSelected(false);
      FormWhatBtn.GetComponent<EditorMenuBtnController>().SetSelected(false);
      FormWhenBtn.GetComponent<EditorMenuBtnController>().SetSelected(false);
      FormWhereBtn.GetComponent<EditorMenuBtnController>().SetSelected(false);
      FormHowBtn.GetComponent<EditorMenuBtnController>().SetSelected(false);

      if (who.name == "Xml") {FormXml.SetActive(true);FormXmlBtn.GetComponent<EditorMenuBtnController>().SetSelected(true);}
      if (who.name == "Who") {FormWho.SetActive(true);FormWhoBtn.GetComponent<EditorMenuBtnController>().SetSelected(true);}
      if (who.name == "What") {FormWhat.SetActive(true);FormWhatBtn.GetComponent<EditorMenuBtnController>().SetSelected(true);}
      if (who.name == "When") {FormWhen.SetActive(true);FormWhenBtn.GetComponent<EditorMenuBtnController>().SetSelected(true);}
      if (who.name == "Where") {FormWhere.SetActive(true);FormWhereBtn.GetComponent<EditorMenuBtnController>().SetSelected(true);}
      if (who.name == "How") {FormHow.SetActive(true);FormHowBtn.GetComponent<EditorMenuBtnController>().SetSelected(true);}

      string route = who.transform.parent.gameObject.name+":"+who.name;
      Debug.Log("->cmEditorMenu.CanvasMenuSelected:"+ route);
    }
}
