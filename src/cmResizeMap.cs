/*
 * Lets the user drag a handle to set the map panel's width, clamped between 17 and the screen
 * width not taken by the editor, and saves it under MapPanelWidth. Each frame of the drag resizes
 * the map view, using map when it is assigned and mapSheets otherwise, so one of the two must be
 * set. Pressing starts the ResizePanel coroutine, and releasing stops it through resize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class cmResizeMap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

  public CanvasMenuManager manager;
  public CanvasMapManager map;
  public SheetsMapManager mapSheets;
  public CanvasEditorManager editor;

  public bool resize;
  public bool resizeStart;

  public float startX;
  public float startWidth;

  public RectTransform panelX;
  public RectTransform bg;
  public GameObject mapImage;

  void Start() {
     this.Resize();
     GetComponent<Image>().color = Color.clear;
  }

  // window resizing
  public void Resize () {
    int size = (int)(this.manager.height *0.5f);
    GetComponent<RectTransform>().sizeDelta = new Vector2(size, GetComponent<RectTransform>().sizeDelta.y);

  }







  public void OnPointerDown(PointerEventData eventData) {

    // bg spans the screen only while the drag lasts.
    bg.sizeDelta = new Vector2(Screen.width, Screen.height);
    this.resize = true;
    this.startX = eventData.position.x;
    this.startWidth = panelX.sizeDelta.x;

    StartCoroutine (this.ResizePanel());

  }


  public void OnPointerUp(PointerEventData eventData) {

    bg.sizeDelta = new Vector2(0, 0);
    this.resize = false;

  }

  public IEnumerator ResizePanel () {

    yield return null;

    while (this.resize) {

      yield return null;

      // Moving left widens the panel: startX 800, startWidth 400 and the mouse at 750 give diff 50
      // and xValue 450.
      float diff = this.startX-Input.mousePosition.x;
      float xValue = this.startWidth+diff;

      xValue = Mathf.Max (xValue, 17);
      // With no editor assigned, the whole screen width is available.
      float editorWidth = 0;
      if (editor != null) {
          editorWidth = editor.GetComponent<RectTransform>().sizeDelta.x;
      }

      xValue = Mathf.Min(xValue,Screen.width - editorWidth);
      panelX.sizeDelta = new Vector2(xValue , panelX.sizeDelta.y);

      if (map != null) {
        map.Resize ();
      } else {
        mapSheets.Resize ();
      }

      PlayerPrefs.SetInt("MapPanelWidth", (int)xValue);

    }

  }

  public void OnPointerEnter(PointerEventData eventData) {
      GetComponent<Image>().color = new Color32(255,255,255, 128);
  }

  public void OnPointerExit(PointerEventData eventData) {
      GetComponent<Image>().color = Color.clear;
  }
}
