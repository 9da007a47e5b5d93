/*
 * Keeps a scrolling text log and serves as a drop target for dragged folder and file items. Awake
 * registers this component as main.console, so other code writes to the log through AppendLog.
 * Each dropped item has its url appended to the log and its drag clone destroyed. While a drag is
 * in progress, entering and leaving the console toggles a yellow highlight and the dragged item's
 * match state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class uiConsole : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler
{
	public uiMain main;
	public Image layerImage;
	Color orig;

	public TMP_InputField log;
	
	void Awake()
	{
		if(main==null)
		{
			main=GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
		}

		// Registering here lets OnDrop and other components reach this log through main.console.
		main.console=GetComponent<uiConsole>();

		layerImage=GetComponent<Image>();
		// The starting colour is captured before any hover, so SetDropHover(false) can restore it.
		orig=layerImage.color;
	}

	public void AppendLog(string msg)
	{
		log.text+=msg+"\n";


	}

	 public void OnDrop(PointerEventData eventData)
    {
		GameObject dropped = eventData.pointerDrag;
		// The three component checks are independent, so an object carrying several of these
		// components runs each matching branch.
		if(dropped.GetComponent<uiFolderExterior>())
		{
			main.console.AppendLog(dropped.GetComponent<uiFolderExterior>().data.url);

			uiFolderExterior folder = dropped.GetComponent<uiFolderExterior>();
			folder.parentAfterDrag = transform;


			Destroy(folder.clone);

		}

		
		if(dropped.GetComponent<uiFileExterior>())
		{
			main.console.AppendLog(dropped.GetComponent<uiFileExterior>().data.url);
			Destroy(dropped.GetComponent<uiFileExterior>().clone);

		}

		if(dropped.GetComponent<uiFileInterior>())
		{
			main.console.AppendLog(dropped.GetComponent<uiFileInterior>().data.url);

			uiFileInterior file = dropped.GetComponent<uiFileInterior>();
			file.DropReceipt(true);

			Destroy(file.clone);
		}

		// Clears the highlight and the dragged item's match state once the drop has been handled.
		SetDropHover(false,eventData.pointerDrag.gameObject);

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (main.carpet.dragging)
        {
            SetDropHover(true,eventData.pointerDrag.gameObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (main.carpet.dragging)
        {
            SetDropHover(false,eventData.pointerDrag.gameObject);
        }
    }

	
    /// <summary>
    /// Both branches return early, so each call applies exactly one of the two states.
    /// </summary>
    public void SetDropHover(bool on,GameObject dropped)
    {
		if(on)
		{
			layerImage.color=Color.yellow;

			if(dropped.GetComponent<uiFileInterior>()!=null)
			{
				dropped.GetComponent<uiFileInterior>().SetMatch(true);
			}

			return;
		}

		if(!on)
		{
			layerImage.color=orig;

			if(dropped.GetComponent<uiFileInterior>()!=null)
			{
				dropped.GetComponent<uiFileInterior>().SetMatch(false);
			}

			return;
		}



    }  

}
