/*
 * Lets the user drag a handle to set the editor panel's width, redraws the editor on each frame of
 * the drag, and saves the width under EditorPanelWidth. Pressing sets resize and starts the
 * ResizePanel coroutine, and releasing clears it; bg covers the screen only while dragging.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class cmResizeEditor : MonoBehaviour,  IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

  public CanvasMenuManager manager;
  public CanvasEditorManager editor;
  public CanvasMapManager map;

  private bool resize;
  private float startX;
  private float startWidth;

  public RectTransform panelX;
  public RectTransform bg;

  void Start() {
     this.Resize();
     GetComponent<Image>().color = Color.clear;
  }

  // window resizing
  public void Resize () {
    GetComponent<RectTransform>().sizeDelta = new Vector2((int)(this.manager.height *0.5f), GetComponent<RectTransform>().sizeDelta.y);
  }

  public void OnPointerDown(PointerEventData eventData) {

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

      // Moving right widens the panel: startX 500, startWidth 300 and the mouse at 560 give diff
      // -60 and xValue 360.
      float diff = this.startX-Input.mousePosition.x;
      float xValue = this.startWidth-(diff);

      // The lower bound is the same half of manager.height that Resize gives the handle, and the
      // upper bound leaves room for the map's width.
      xValue = Mathf.Max (xValue,(int)(this.manager.height *0.5f));
      xValue = Mathf.Min(xValue, Screen.width-map.GetComponent<RectTransform>().sizeDelta.x);
      panelX.sizeDelta = new Vector2(xValue , panelX.sizeDelta.y);
      editor.Resize ();

      PlayerPrefs.SetInt("EditorPanelWidth", (int)xValue);

    }

  }

  public void OnPointerEnter(PointerEventData eventData) {
      GetComponent<Image>().color = new Color32(255,255,255, 128);
  }

  public void OnPointerExit(PointerEventData eventData) {
      GetComponent<Image>().color = Color.clear;
  }
}
