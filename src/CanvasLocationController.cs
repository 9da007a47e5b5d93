using BattlehubsProgressBar;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Typing an address and finishing the edit opens a new window for that text.
/// </summary>
public class CanvasLocationController : MonoBehaviour
{
	public CanvasWindowManager windowManager;
    public GameObject Torso;

    public TMP_InputField addr;
    bool edited;    //the text changed since the last window opened

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void OnEndEdit()
    {
        // Runs on every end edit, including an empty field or leaving focus: only a changed
        // address opens a window.
        if (!edited || addr.text == "")
            return;
        edited = false;
        windowManager.NewWindow(addr.text);
    }

    public void OnValueChanged()
    {
        edited = true;
    }
}
