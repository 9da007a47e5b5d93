/*
 * One row of an XML tree view that stands for a child element of _xml.top. It shows the element's
 * name, its position, and its child and attribute counts, and its button navigates uiXml into that
 * child.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class uiTreeRow : MonoBehaviour, IPointerClickHandler
{
    public uiXml _xml;
    public int row;
    public TMP_Text title;
    public TMP_Text rowBtn;
    public TMP_Text childBtn;
    public TMP_Text attributeBtn;

    void Awake()
    {
        _xml = transform.parent.parent.parent.GetComponent<uiXml>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("uiTreeRow=" + eventData.clickCount.ToString());
    }

    public void SetName(string t)
    {
        title.text = t;
        gameObject.name = t;
    }

    public void SetRow(int r)
    {
        row = r;
        rowBtn.text = r.ToString();
    }

    public void SetChildren(int r)
    {
      childBtn.text = r.ToString();
    }

    public void SetAttributes(int r)
    {
        attributeBtn.text = r.ToString();
    }

    public void BtnsOnClick(GameObject who)
    {
        Debug.Log(gameObject.name);
        // XPath positions start at 1 while row starts at 0. For example, row 0 named item under
        // top root gives root/item[1].
        _xml.NavigateChildren(_xml.top + "/" + gameObject.name + "[" + (row+1).ToString() + "]");
    }
}
