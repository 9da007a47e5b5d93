/*
 * Lets the user drag a handle to set a console panel's height and saves each new height under
 * ConsolePanelHeight. The height is clamped between sizeMin and the screen height left over by the
 * map's nav and menu bars. Pressing starts the ResizePanel coroutine, and releasing ends it
 * through the shared resize flag. The handle is invisible except while hovered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class cmResizeConsole : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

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
    if (map != null) { map.Resize (); }
    if (editor != null) { editor.Resize (); }
  }

  public void OnPointerDown(PointerEventData eventData) {

    // bg covers the whole screen during the drag and is shrunk to zero on release.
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

      // Moving the pointer down shrinks the panel: with startY 300, startHeight 200 and the mouse
      // at 250, diff is 50 and yValue is 150.
      float diff = this.startY-Input.mousePosition.y;
      float yValue = this.startHeight-(diff);

      yValue = Mathf.Max (yValue, this.sizeMin);

      // Without a map, only the screen height caps the panel.
      float navHeight = 0;
      if (map != null) {
        navHeight = (map.nav.GetComponent<RectTransform>().sizeDelta.y + map.menu.GetComponent<RectTransform>().sizeDelta.y);
      }

      yValue = Mathf.Min(yValue, Screen.height-(navHeight));

      panelY.sizeDelta = new Vector2(panelY.sizeDelta.x, yValue);
      PlayerPrefs.SetInt("ConsolePanelHeight", (int)yValue);

    }

  }

  public void OnPointerEnter(PointerEventData eventData) {
      GetComponent<Image>().color = new Color32(255,255,255, 128);
  }

  public void OnPointerExit(PointerEventData eventData) {
      GetComponent<Image>().color = Color.clear;
  }
}
