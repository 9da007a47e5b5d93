/*
 * Drop-down menu whose first child is the header and whose other children are items shown only
 * while it is open. Pressing sets the manager's shared menu_focus, and while that flag is set,
 * hovering alone reopens the menu. Leaving starts a per-frame check that clears the focus once the
 * left button is held away from the menu.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CanvasMenuController : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public CanvasMenuManager manager;
	public bool stalking;

	public bool ISOVER;

	// Use this for initialization
	void Start()
	{
		HideMenu();
	}

	public void SelectMenuItem(GameObject who)
	{
		HideMenu();
	}

	public void ShowMenu()
	{
		transform.GetChild(0).GetComponent<Image>().color = manager.hover;
		for(int i = 1; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	public void HideMenu()
	{
		transform.GetChild(0).GetComponent<Image>().color = manager.normal;
		for(int i = 1; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.GetComponent<Image>().color = manager.normal;
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		manager.menu_focus = true;
		if(manager.followTer != null)
			manager.followTer.PausedObject.SetActive(true);

		ShowMenu();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// ISOVER is still true on a release over the menu, which keeps the menu open so an item
		// can be picked.
		if(!ISOVER)
		{
			HideMenu();
		}

		if(manager.followTer != null)
			manager.followTer.PausedObject.SetActive(false);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		ISOVER = true;
		if(manager.menu_focus)
			ShowMenu();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ISOVER = false;
		HideMenu();
		// Each exit starts another coroutine; all of them end once menu_focus is false.
		StartCoroutine(ClearFocusOnPressOutside());
	}
	
	IEnumerator ClearFocusOnPressOutside()
	{
		while(manager.menu_focus)
		{
			yield return null;

			if(!ISOVER && Input.GetMouseButton (0))
			{
				manager.menu_focus = false;
			}
		}
	}
}
