// Stand-in for Unity Standard Assets' DepthOfField34 image effect: its focus settings, as values
// (nothing is blurred), and the two statics that the game added to it to turn a camera's aperture
// into the effect's smoothness and back. The stand-in takes them as reciprocals: a wider aperture
// (a smaller number) gives a softer blur, and each function undoes the other.
namespace UnityEngine
{
    public class DepthOfField34 : MonoBehaviour
    {
        public Transform objectFocus;
        public float smoothness = 0.5f;
        public float focalSize = 0.075f;
        public float focalZDistance;

        public static float ApertureToSmoothness(float aperture) { return aperture > 0f ? 1f / aperture : 0f; }
        public static float SmoothnessToAperture(float smoothness) { return smoothness > 0f ? 1f / smoothness : 0f; }
    }
}
