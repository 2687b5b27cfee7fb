/*
 * Empty marker component; AspectRatio finds its camera under the active camera and includes it in
 * FOV updates.
 */
using UnityEngine;

public class AlphaCamera : MonoBehaviour
{
}
