/*
 * Colors one menu item for hover, press and release, and shows the terrain follower's paused
 * object while the item is pressed. On release it hides the parent menu and sends
 * CanvasMenuSelected up the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CanvasMenuBtnController : MonoBehaviour, IPointerUpHandler, IEventSystemHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
	public CanvasMenuController canvasMenuController;

	// Use this for initialization
	void Start()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(canvasMenuController.manager.followTer != null)
			canvasMenuController.manager.followTer.PausedObject.SetActive(true);
		GetComponent<Image>().color = canvasMenuController.manager.active;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(canvasMenuController.manager.followTer != null)
			canvasMenuController.manager.followTer.PausedObject.SetActive(false);
		GetComponent<Image>().color = canvasMenuController.manager.normal;
		// SelectMenuItem hides the menu before the message goes out, and HideMenu also resets this
		// item's color to normal.
		canvasMenuController.SelectMenuItem(gameObject);

		SendMessageUpwards("CanvasMenuSelected", gameObject);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		GetComponent<Image>().color = canvasMenuController.manager.hover;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		GetComponent<Image>().color = canvasMenuController.manager.normal;
	}
}
