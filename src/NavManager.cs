/*
 * Drives a path field that opens a URL. While the field is selected, a coroutine checks for Enter
 * each frame and then runs the same action as the Go button.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class NavManager : MonoBehaviour
{

    public CanvasStyleManager style;
    public CanvasWindowManager  windowManager;

    public int PAGE = 1;
    public string REQUIRE="";

    public Desktop desktop;

    public int ID;

    public TMP_InputField path;

    public GameObject goBtn;

    public void OnSelect()
    {
        isEnterStalk = true;
        StartCoroutine(StalkNavForReturnKey());
    }

    public void OnDeselect()
    {
        isEnterStalk = false;
    }

    bool isEnterStalk;
    // Start is called before the first frame update
    void Start()
    {
        // GetString returns "" when the key is unset, so the field starts empty.
        path.text = PlayerPrefs.GetString("path"); ;

        if (PlayerPrefs.GetString("path") != "")
        {
            path.text = PlayerPrefs.GetString("path");
        }
    }

    public void Resize()
    {
        // Moves the bar down by its own height and sets its height from the style, so its top edge
        // sits at -style.height.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, -style.height);
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, style.height);
    }

    public void GoBtn()
    {
        // Saves the path first, so the next Start restores it into the field.
        PlayerPrefs.SetString("path", path.text);
        windowManager.NewWindow(path.text);
        desktop.LoadUrl(path.text);
    }

    private IEnumerator StalkNavForReturnKey()
    {
        // Checks one frame at a time. The loop ends after OnDeselect clears the flag or after one
        // Enter press.
        while (isEnterStalk)
        {
            yield return null;
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) )
            {
                GoBtn();
                // Clears the UI selection after submitting, so the field no longer holds focus.
                EventSystem.current.SetSelectedGameObject(null);
                yield break;
            }
        }
    }

}
