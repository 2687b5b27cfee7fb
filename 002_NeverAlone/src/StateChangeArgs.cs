using System;

/// <summary>
/// An AI entered (m_entered) or left the state m_stateID.
/// </summary>
public class StateChangeArgs : EventArgs
{
	public int m_stateID;
	public bool m_entered;

	public StateChangeArgs(int stateId, bool entered)
	{
		m_stateID = stateId;
		m_entered = entered;
	}
}
