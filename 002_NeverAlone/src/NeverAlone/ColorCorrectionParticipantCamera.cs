/*
 * Points this GameObject's camera at the given render texture, so it renders there instead.
 */
using UnityEngine;

namespace NeverAlone
{
    public class ColorCorrectionParticipantCamera : MonoBehaviour
    {
        public void SetColorCorrectionTexture(RenderTexture t)
        {
            GetComponent<Camera>().targetTexture = t;
        }
    }
}
