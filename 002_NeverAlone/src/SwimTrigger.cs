using UnityEngine;

/// <summary>
/// A body of water: characters swim inside it, and its top is the water surface.
/// </summary>
public class SwimTrigger : TriggerBase
{
}
