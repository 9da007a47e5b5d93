/*
 * Lets the user drag a handle to set a HUD panel's height, and on every frame of the drag resizes
 * the map and editor and redraws the HUD through nav. The height is clamped between sizeMin and
 * the screen height minus the map's nav and menu bars, and it is not written to PlayerPrefs. map,
 * editor and nav must all be assigned, since neither Resize nor ResizePanel checks them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class cmResizeHud : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

  public CanvasMenuManager manager;
  public CanvasMapManager map;
  public CanvasEditorManager editor;
  public CanvasNavManager nav;
  public bool resize;
  public bool resizeStart;
  public int sizeMin;

  [HideInInspector] public float startY;
  [HideInInspector] public float startHeight;

  public RectTransform panelY;
  public RectTransform bg;

  void Start() {
     this.Resize();
     GetComponent<Image>().color = Color.clear;
  }

  // window resizing
  public void Resize () {
    GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, (int)(this.manager.height *0.5f));
    map.Resize ();
    editor.Resize ();
  }

  public void OnPointerDown(PointerEventData eventData) {

    // bg covers the screen for the drag and is shrunk to zero in OnPointerUp.
    bg.sizeDelta = new Vector2(Screen.width, Screen.height);
    this.resize = true;
    this.startY = eventData.position.y;
    this.startHeight = panelY.sizeDelta.y;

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

      // Moving the pointer up grows the panel: startY 100, startHeight 120 and the mouse at 160
      // give diff -60 and yValue 180.
      float diff = this.startY-Input.mousePosition.y;
      float yValue = this.startHeight-(diff);

      yValue = Mathf.Max (yValue, this.sizeMin);
      yValue = Mathf.Min(yValue, Screen.height-(map.nav.GetComponent<RectTransform>().sizeDelta.y+map.menu.GetComponent<RectTransform>().sizeDelta.y));

      panelY.sizeDelta = new Vector2(panelY.sizeDelta.x, yValue);

      map.Resize ();
      editor.Resize ();
      nav.DrawHud ();

    }

  }

  public void OnPointerEnter(PointerEventData eventData) {
      GetComponent<Image>().color = new Color32(255,255,255, 128);
  }

  public void OnPointerExit(PointerEventData eventData) {
      GetComponent<Image>().color = Color.clear;
  }
}
