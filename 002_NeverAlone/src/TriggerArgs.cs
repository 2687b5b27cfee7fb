using UnityEngine;

/// <summary>
/// What a trigger reports on enter and exit: the object, whether it is entering, and the
/// direction it was facing.
/// </summary>
public class TriggerArgs : GameEventArgs
{
	public Transform m_object;
	public bool m_entering;
	public CurrentDirection m_direction;

	public TriggerArgs(Transform obj, bool entering, CurrentDirection direction)
	{
		m_object = obj;
		m_entering = entering;
		m_direction = direction;
	}
}
