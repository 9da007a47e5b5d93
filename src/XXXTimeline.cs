/*
 * Empty component with no fields or methods, so it adds no behaviour.
 */
using UnityEngine;

using TMPro;

public class XXXTimeline : MonoBehaviour
{
}
