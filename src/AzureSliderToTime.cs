/*
 * Whenever the tod field changes in the inspector, its 0–24 time-of-day value is pushed into the
 * Azure sky controller.
 */
using UnityEngine;
using UnityEngine.AzureSky;

public class AzureSliderToTime : MonoBehaviour
{
    public AzureTimeController azureTimeController;
    [Range(0, 24)]
    public float tod;

    void OnValidate()
    {
        azureTimeController.SetTimeline(tod);
    }
}
