using UnityEngine;

/// <summary>
/// The picture view of a window: its texture and aspect (width/height). Its behaviour is written by
/// the views issue.
/// </summary>
public class uiImage : MonoBehaviour
{
    public float aspect = 1f;
    public Texture2D texture;

    public void FitTexture()
    {
    }
}
