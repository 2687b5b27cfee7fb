using UnityEngine;

/// <summary>
/// Marks the point that characters look ahead to; ActorInteraction finds it by type.
/// </summary>
public class LookAheadPoint : MonoBehaviour
{
}
