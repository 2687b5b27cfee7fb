using System;
using UnityEngine;

/// <summary>
/// Carries the key the player pressed to rebind an action (notification 92).
/// </summary>
public class KeyRebindingArgs : EventArgs
{
	public KeyCode m_code;

	public KeyRebindingArgs(KeyCode code)
	{
		m_code = code;
	}
}
