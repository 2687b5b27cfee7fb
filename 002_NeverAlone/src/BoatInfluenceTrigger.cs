using UnityEngine;

/// <summary>
/// A volume around a boat in which characters are influenced by it; dive checks skip it.
/// </summary>
public class BoatInfluenceTrigger : TriggerBase
{
}
