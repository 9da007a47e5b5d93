// Stand-in for the AzureSky asset: the time controller keeps the time of day it is given.
namespace UnityEngine.AzureSky
{
    public class AzureTimeController : MonoBehaviour
    {
        [Range(0, 24)] public float timeline = 6f;

        public void SetTimeline(float value)
        {
            timeline = Mathf.Clamp(value, 0f, 24f);
        }
    }
}
