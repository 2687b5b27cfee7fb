using UnityEngine;

/// <summary>
/// A volume whose effect ramps with an actor's position across it: 0 at its left edge, 1 at its
/// right edge. Subclasses apply the ramp in SetRamp.
/// </summary>
public abstract class RampTrigger : TriggerBase
{
	public abstract void SetRamp(float lerp);

	protected override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay(other);
		if (m_skippedActor || m_currentTriggeringObj == null)
		{
			return;
		}
		SetRamp(Mathf.Clamp01(GetTraversalPercentage()));
	}

	/// <summary>
	/// After a respawn: applies the ramp for the player's position when the player is inside.
	/// </summary>
	public void Reset(Transform player)
	{
		if (player == null || !IsPointInside(player.position))
		{
			return;
		}
		m_currentTriggeringObj = player;
		SetRamp(Mathf.Clamp01(GetTraversalPercentage()));
	}
}
