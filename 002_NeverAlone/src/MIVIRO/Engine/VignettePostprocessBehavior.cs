using UnityEngine;

namespace Miviro.Engine
{
    /// <summary>
    /// The vignette image effect of a camera; OptimizeCameras switches it on and off.
    /// </summary>
    public class VignettePostprocessBehavior : MonoBehaviour
    {
    }
}
