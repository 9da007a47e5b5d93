using UnityEngine;

/// <summary>
/// Enabled by SlideController while a slide whose style holds a rainmaker is open; holds that style.
/// </summary>
public class Rainmaker : MonoBehaviour
{
    public string style;
}
