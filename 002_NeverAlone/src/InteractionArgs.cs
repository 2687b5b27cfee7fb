using UnityEngine;

/// <summary>
/// An interaction with m_object that has started, or ended.
/// </summary>
public class InteractionArgs : GameEventArgs
{
	public GameObject m_object;
	public bool m_started;

	public InteractionArgs(GameObject obj, bool started)
	{
		m_object = obj;
		m_started = started;
	}
}
