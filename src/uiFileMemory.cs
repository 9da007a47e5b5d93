/*
 * Holds a uiFile reference and declares an enum of value kinds: bool, int, float, two vector types
 * and string.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using TMPro;
using Unity.Collections.LowLevel.Unsafe;

public class uiFileMemory : MonoBehaviour
{

    public uiFile _file;

    public enum Memory
    {
        Bool,
        Int,      
        Float,
        Vector2,
        Vector3,
        String,
    }

}
