/*
 * Makes this mesh a drop target for dragged file items. While main.carpet reports a drag, hovering
 * tints the mesh yellow and fades an interior item's background. A drop shows the item's thumbnail
 * on the mesh at once, then downloads the item's url as a texture and puts that in its place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;


public class DropCube : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler 
{
    public uiMain main;
    Color tmpColor;
    string lastUrl;

    public void OnDrop(PointerEventData eventData)
    {
        
        // An exterior item gives its image texture as the preview and is left where it is.
        if(eventData.pointerDrag.GetComponent<uiFileExterior>() != null)
        {
            uiFileExterior uiFileExterior = eventData.pointerDrag.GetComponent<uiFileExterior>();
            Debug.Log("Drop Cube says OnDrop url=" + uiFileExterior.data.url);
            GetComponent<MeshRenderer>().material.mainTexture = uiFileExterior.image.mainTexture;
            StartCoroutine(GetUrlTexture(uiFileExterior.data.url));
        }

        // An interior item is acknowledged with DropReceipt(true), and its drag clone is destroyed
        // once the download has started.
        if (eventData.pointerDrag.GetComponent<uiFileInterior>() != null)
        {
            uiFileInterior uiFileInterior = eventData.pointerDrag.GetComponent<uiFileInterior>();
            Debug.Log("Drop Cube says OnDrop url=" + uiFileInterior.data.url);
            GetComponent<MeshRenderer>().material.mainTexture = uiFileInterior.bg.mainTexture;
            StartCoroutine(GetUrlTexture(uiFileInterior.data.url));
            uiFileInterior.DropReceipt(true);
            Destroy(uiFileInterior.clone);
        }

        // Resets the yellow tint and the item's faded alpha that were set on hover.
        SetDropHover(false, eventData.pointerDrag);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover styling runs only while main.carpet reports a drag.
        if (main.carpet.dragging) SetDropHover(true, eventData.pointerDrag.gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (main.carpet.dragging) SetDropHover(false, eventData.pointerDrag.gameObject);
    }

    /// <summary>
    /// Only the alpha of an interior item's background changes, and its color is kept: on gives 0.2
    /// and off gives 1. Exterior items change only the mesh tint.
    /// </summary>
    public void SetDropHover(bool on, GameObject dropped)
    {
        if (on == true)
        {
            GetComponent<MeshRenderer>().material.color = Color.yellow;
            if (dropped.GetComponent<uiFileInterior>() != null)
            {
                tmpColor = dropped.GetComponent<uiFileInterior>().bg.color;
                dropped.GetComponent<uiFileInterior>().bg.color = new Color(tmpColor.r, tmpColor.g, tmpColor.b, 0.2f);
            }
        }
        else
        {
            GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 1f);
            if (dropped.GetComponent<uiFileInterior>() != null)
            {
                tmpColor = dropped.GetComponent<uiFileInterior>().bg.color;
                dropped.GetComponent<uiFileInterior>().bg.color = new Color(tmpColor.r, tmpColor.g, tmpColor.b, 1f);

            }
        }
    }

    IEnumerator GetUrlTexture(string url)
    {
        // Only the latest drop's download is shown, whichever finishes last.
        lastUrl = url;
        yield return null;
        // new Uri throws for a string that is not an absolute URI, which ends this coroutine
        // before any request is sent.
        Uri uri = new Uri(url);

        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return null;
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.Success && url == lastUrl)
            {
                GetComponent<MeshRenderer>().material.mainTexture = DownloadHandlerTexture.GetContent(uwr);
                // Reading material earlier gave this renderer its own material instance, so the
                // copy made here carries the downloaded texture over to the Unlit/Texture shader.
                Material newMaterial = new Material(this.GetComponent<Renderer>().sharedMaterial);
                newMaterial.shader = Shader.Find("Unlit/Texture");
                this.GetComponent<Renderer>().sharedMaterial = newMaterial;
                Debug.Log("BB");

            }

        }
    }
}
