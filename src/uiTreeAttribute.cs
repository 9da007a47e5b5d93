/*
 * One row of an XML tree view that stands for an attribute of the node at _xml.top. The row's
 * gameObject.name holds the attribute name and row holds its index in the attribute collection.
 * The edit and delete handlers change uiXml's document directly and then call SaveXml.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Linq;

public class uiTreeAttribute : MonoBehaviour, IPointerClickHandler
{
    public uiXml _xml;
    public int row;
    public TMP_Text title;
    public TMP_Text value;
    public TMP_Text rowBtn;
    public TMP_Text childBtn;
    public TMP_Text attributeBtn;
    public TMP_InputField titleInput;
    public TMP_InputField valueInput;

    void Awake()
    {
        // The uiXml is looked up exactly three parents up, so the row must sit at that depth under
        // the view.
        _xml = transform.parent.parent.parent.GetComponent<uiXml>();
    }

    public void OnClickAttributeEdit()
    {
        titleInput.gameObject.SetActive(true);
        Debug.Log("OnClickAttributeEdit=" + row.ToString() + ":" + gameObject.name);
    }

    public void OnEndEditAttributeName()
    {
        Debug.Log("OnEndEditAttributeName=" + row.ToString() + ":" + gameObject.name);

        // A rename removes the attribute at row and appends a new one, so the renamed attribute
        // moves to the end. For example, renaming the first of three attributes leaves it at index
        // 2, while row still says 0.
        _xml.xml.SelectSingleNode(_xml.top).Attributes.RemoveAt(row);
        _xml.xml.SelectSingleNode(_xml.top).Attributes.Append(_xml.xml.CreateAttribute(titleInput.text));
        _xml.xml.SelectSingleNode(_xml.top).Attributes.GetNamedItem(titleInput.text).Value = valueInput.text;

        _xml.SaveXml();
    }

    public void OnEndEditAttributeValue()
    {
        // The attribute is found by gameObject.name, which SetName set to the name this row was
        // built with.
        _xml.xml.SelectSingleNode(_xml.top).Attributes.GetNamedItem(gameObject.name).Value = valueInput.text;
        _xml.SaveXml();
    }

    public void OnClickAttributeDelete()
    {
        Debug.Log("OnClickAttributeDelete=" + row.ToString() + ":" + gameObject.name);

        // Deletion is by index, so row must still match the attribute's current position in the
        // collection.
        _xml.xml.SelectSingleNode(_xml.top).Attributes.RemoveAt(row);
        _xml.SaveXml();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("uiTreeRow=" + eventData.clickCount.ToString());
    }

    public void SetName(string t)
    {
        title.text = t;
        titleInput.text = t;
        gameObject.name = t;
    }

    public void SetValue(string t)
    {
        value.text = t;
        valueInput.text = t;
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
        // The path is built as top, then "/", then the name, with no position predicate.
        _xml.NavigateChildren(_xml.top + "/" + gameObject.name);
    }
}
