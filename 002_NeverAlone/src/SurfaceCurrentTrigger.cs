using UnityEngine;

/// <summary>
/// A water surface current: objects inside that respond to currents are carried along X at one of
/// the game's water surface speeds, in the trigger's water direction.
/// </summary>
public class SurfaceCurrentTrigger : TriggerBase
{
	public GameDirection m_waterDirection = GameDirection.LeftToRight;
	/// <summary>
	/// Index into GamestateManager.m_waterSurfaceSpeeds.
	/// </summary>
	public int m_speedIndex = 0;

	public void SetWaterDirection(GameDirection direction)
	{
		m_waterDirection = direction;
	}

	/// <summary>
	/// Signed speed along X; Both means still water.
	/// </summary>
	public float CurrentSpeed
	{
		get
		{
			if (m_waterDirection == GameDirection.Both)
			{
				return 0.0f;
			}
			float speed = GamestateManager.Instance.m_waterSurfaceSpeeds[m_speedIndex];
			return m_waterDirection == GameDirection.LeftToRight ? speed : -speed;
		}
	}

	protected override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay(other);
		if (m_skippedActor)
		{
			return;
		}

		ISurfaceCurrentResponder responder = other.GetComponent(typeof(ISurfaceCurrentResponder)) as ISurfaceCurrentResponder;
		if (responder != null)
		{
			responder.ApplyCurrent(CurrentSpeed);
		}
	}

	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);
		if (m_skippedActor)
		{
			return;
		}

		ISurfaceCurrentResponder responder = other.GetComponent(typeof(ISurfaceCurrentResponder)) as ISurfaceCurrentResponder;
		if (responder != null)
		{
			responder.ApplyCurrent(0.0f);
		}
	}
}
