/*
 * Lays out a voice and chat window. Start sets the parent uiFile to 400 by 400, and each Update
 * that sees a new window size splits the height left after staticHeight equally between the roster
 * and chat panels.
 */
using UnityEngine;
using ChatChannelSample;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Vivox;
using UnityEngine.UI;
using static Unity.Services.Vivox.ListDirectoryOptions;
using static Unity.Services.Vivox.VivoxInstanceId;
using TMPro;


public class uiVivox : MonoBehaviour
{
    public uiFile _file;

    /// <summary>
    /// The height reserved for the fixed parts of the window: six rows of 34, which is 204.
    /// </summary>
    public int staticHeight = 34 * 6;

    public Vector2 sizeDeltaLast;
    public RectTransform roster;
    public RectTransform chat;

    void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
    }

    void Start()
    {
        _file.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
        // Nothing is laid out yet, so the first Update lays out roster and chat for this size.
        sizeDeltaLast = Vector2.zero;
    }

    void Update()
    {
        if (sizeDeltaLast != _file.GetComponent<RectTransform>().sizeDelta)
        {
            sizeDeltaLast = _file.GetComponent<RectTransform>().sizeDelta;
            // For example, a window 400 high leaves 196, so the roster and chat get 98 each. A
            // window shorter than 204 makes this negative.
            float amt = _file.GetComponent<RectTransform>().sizeDelta.y - staticHeight;
            roster.sizeDelta = new Vector2(roster.sizeDelta.x, amt* 0.5f);
            chat.sizeDelta = new Vector2(chat.sizeDelta.x, amt* 0.5f);

        }
    }
}
