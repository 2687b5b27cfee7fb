using UnityEngine;

/// <summary>
/// A bola thrown by m_hunter was launched, hit m_target at m_position, or was destroyed.
/// </summary>
public class BolaEventArgs : GameEventArgs
{
	public enum BolaEventTypes
	{
		ATTACK_LAUNCHED = BolaEventType.Launch,
		ATTACK_HIT = BolaEventType.Hit,
		ATTACK_DESTROYED = BolaEventType.Destroy,
	}

	public BolaAttack m_hunter;
	public BolaEventTypes m_type;
	public Vector3 m_position;
	public GameObject m_target;

	public BolaEventArgs(BolaAttack hunter, BolaEventType type, Vector3 position, GameObject target)
	{
		m_hunter = hunter;
		m_type = (BolaEventTypes)type;
		m_position = position;
		m_target = target;
	}
}
