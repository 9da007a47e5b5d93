/*
 * Acts as the drag source for an item. When a drag begins, it clones the item into a blue ghost
 * under the root, registers the ghost with main.carpet, and turns the original into a grey
 * footprint. During the drag the ghost follows the mouse. If the pointer raycast hits a
 * uiDragDropO, both that target and the ghost turn green. When the drag ends, the target's
 * highlight is cleared, the original is restored, the ghost is destroyed and the carpet's drag is
 * cleared. The ghost and dragTargetO fields carry state between the three drag handlers.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Diagnostics;
using UnityEngine.Networking;

using UnityEngine.EventSystems;

public class uiDragDropI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Transform parentAfterDrag;
	public GameObject footprint;
	GameObject ghost;
	public uiMain main;
	public Image bg;

	public string url;
	public bool match;
	public bool isFootprint;
	public bool isGhost;
	Color bgNorm=Color.white;
	Color bgGhost=Color.blue;
	Color bgFootprint=Color.gray;
	Color bgMatch=Color.green;

	public uiDragDropO dragTargetO;

	void Awake()
	{
		if(main==null)
		{
			main=GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
		}
	}

	/// <summary>
	/// When match is true, the item is always green. When false, the colour follows the item's
	/// state, checked in the order normal, ghost, footprint. If both ghost and footprint are set,
	/// the footprint colour is applied last and wins.
	/// </summary>
	public void SetMatch(bool inMatch)
	{
		match=inMatch;
		if(match)
		{
			if(bg)
			{
				bg.color=bgMatch;
			}
			if(GetComponent<MeshRenderer>())
			{
				GetComponent<MeshRenderer>().material.color=bgMatch;	
			}
		}else{

			if(!isFootprint && !isGhost)
			{
				if(bg)
				{
					bg.color=bgNorm;
				}
				if(GetComponent<MeshRenderer>())
				{
					GetComponent<MeshRenderer>().material.color=bgNorm;	
				}
			}

			if(isGhost)
			{ if(bg)
				{
					bg.color=bgGhost;
				}
				if(GetComponent<MeshRenderer>())
				{
					GetComponent<MeshRenderer>().material.color=bgGhost;	
				}


			}

			if(isFootprint)
			{
				if(bg)
				{
					bg.color=bgFootprint;
				}
				if(GetComponent<MeshRenderer>())
				{
					GetComponent<MeshRenderer>().material.color=bgFootprint;	
				}

			} 

		} 
	}


	public void SetFootprint(bool on)
	{
		isFootprint=on;
		if(isFootprint)
		{
			// With raycasts off, pointer hits pass through to the objects beneath. Disabling
			// uiDragDropO stops this copy from acting as a drop target.
			bg.raycastTarget=false;
			bg.color=bgFootprint;
			if(GetComponent<uiDragDropO>()!=null)
			{
				GetComponent<uiDragDropO>().enabled=false;
			}
		}else{
			bg.raycastTarget=true;
			bg.color=bgNorm;
			if(GetComponent<uiDragDropO>()!=null)
			{
				GetComponent<uiDragDropO>().enabled=true;
			}
		}
	}

	public void SetGhost(bool on)
	{
		isGhost=on;
		if(isGhost)
		{
			bg.raycastTarget=false;
			bg.color=bgGhost;

			if(GetComponent<uiDragDropO>()!=null)
			{
				GetComponent<uiDragDropO>().enabled=false;
			}
		}else{
			
			bg.raycastTarget=true;
			bg.color=bgNorm;
			if(GetComponent<uiDragDropO>()!=null)
			{
				GetComponent<uiDragDropO>().enabled=true;
			}
		}
	}


	public void OnBeginDrag(PointerEventData eventData)
	{
		dragTargetO=null;
		// The ghost is a full copy, including this script, so it gets its own uiDragDropI to mark
		// as a ghost.
		ghost=Instantiate(this.gameObject,this.transform.parent);
		main.carpet.SetDragging(ghost);
		ghost.GetComponent<uiDragDropI>().SetGhost(true);
		ghost.transform.SetParent(this.transform.root);
		// Size and position are copied after reparenting, so the ghost matches the original's size
		// and place.
		ghost.GetComponent<RectTransform>().sizeDelta=GetComponent<RectTransform>().sizeDelta;
		ghost.transform.position=this.transform.position;

		GetComponent<uiDragDropI>().SetFootprint(true);
	}

	//can connect drag to UI !!!!
	public void OnDrag(PointerEventData eventData)
	{
		// The match state is cleared every frame and set again only if the current raycast still
		// hits a target, so leaving a target removes the highlight.
		ghost.GetComponent<uiDragDropI>().SetMatch(false);
		
		if(dragTargetO)
		{
			dragTargetO.SetMatch(false);
		}
		dragTargetO=null;

		ghost.transform.position=Input.mousePosition;

		
        RaycastResult raycastResult= eventData.pointerCurrentRaycast;
        
       
        // Only the object hit directly counts. A hit on a child that has no uiDragDropO gives no
        // match.
        if(raycastResult.gameObject && raycastResult.gameObject.GetComponent<uiDragDropO>())
        {
        	dragTargetO=raycastResult.gameObject.GetComponent<uiDragDropO>();

        	dragTargetO.SetMatch(true);
        	ghost.GetComponent<uiDragDropI>().SetMatch(true);
        }
	}

	 public void OnEndDrag(PointerEventData eventData)
    {
    	
    	if(dragTargetO)
		{
			dragTargetO.SetMatch(false);
		}

		GetComponent<uiDragDropI>().SetFootprint(false);

    
       // Both branches destroy the ghost. They differ only in the log line, which reflects the
       // ghost's match state from the last OnDrag.
       if(!ghost.GetComponent<uiDragDropI>().match)
       {
       		UnityEngine.Debug.Log("DROP NEGATIVE");
		 	Destroy(ghost);

        }else{
        	UnityEngine.Debug.Log("DROP POSITIVE");
        	Destroy(ghost);

        }

        main.carpet.SetDragging(null);

    }


   

}
