using UnityEngine;

/// <summary>
/// A volume in which jumps are made at a speed relative to the normal one, set by CES.
/// </summary>
public class JumpTrigger : TriggerBase
{
	public float m_relativeSpeed = 1.0f;
}
