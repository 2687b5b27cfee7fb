using UnityEngine;

/// <summary>
/// A ledge that characters can brink on, pull up onto or jump from; CES tasks allow or forbid the
/// pull-up and set the jump speed relative to the normal one.
/// </summary>
public class LedgeTrigger : TriggerBase
{
	public bool m_allowPullUp = true;
	public float m_relativeJumpSpeed = 1.0f;
}
