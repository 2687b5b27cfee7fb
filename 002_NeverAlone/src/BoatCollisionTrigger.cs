using UnityEngine;

/// <summary>
/// A boat's bow or stern detector; the boat listens to its TriggerChanged to stop and play the
/// impact.
/// </summary>
public class BoatCollisionTrigger : TriggerBase
{
}
