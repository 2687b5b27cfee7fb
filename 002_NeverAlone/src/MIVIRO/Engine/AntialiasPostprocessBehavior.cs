using UnityEngine;

namespace Miviro.Engine
{
    /// <summary>
    /// The antialias image effect of a camera. It has no members; the camera removes it when image
    /// effects are turned off for testing.
    /// </summary>
    public class AntialiasPostprocessBehavior : MonoBehaviour
    {
    }
}
