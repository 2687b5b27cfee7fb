using UnityEngine;

/// <summary>
/// Marks an object whose material animates waves, so the distance optimiser can switch it off
/// far from the camera.
/// </summary>
public class WaveMaterial : MonoBehaviour
{
}
