/*
 * Sizes this UI bar to one band of the audio controller during play mode: its height is the band's
 * normalised level times the controller's height when the level reaches threshold, and zero
 * otherwise.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class uiAudioVisualizerChild : MonoBehaviour
{
    [Range(0, 24)]
    public int bandFrequency;
	[Range(0, 1)]
	public float threshold;
	float changeFactor;

    public uiAudioVisualizer audioController;
    private RectTransform rect;
    private RectTransform rectParent;

    void Start()
    {
        if (audioController == null)
        {
            Debug.LogWarning("An Audio Controller must be attached to the object.");
        }

        rect = GetComponent<RectTransform>();
        rectParent = transform.parent.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (Application.isPlaying) {

        if (audioController != null) {
			if(audioController.audioBandBuffer[bandFrequency] >= threshold) {
				changeFactor = audioController.audioBandBuffer[bandFrequency];
			}else if(changeFactor > 0){
				changeFactor = 0;
			}
			
			if(audioController.audioBandBuffer[bandFrequency] > 0) {
				// Example: level 0.5 with threshold 0.2 and height 300 gives 150; the bar is only
				// resized while the level is above zero.
				rect.sizeDelta = new Vector2(rect.sizeDelta.x,changeFactor* audioController.height);
			}
        }
        }
    }
}
