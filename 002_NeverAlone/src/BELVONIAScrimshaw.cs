using UnityEngine;

/// <summary>
/// Marks a cinematic timeline object. It has no members; only its presence carries meaning.
/// </summary>
public class BELVONIAScrimshaw : MonoBehaviour
{
}
