using System;
using UnityEngine;

/// <summary>
/// The destination an AI has reached.
/// </summary>
public class DestinationArgs : EventArgs
{
	public Vector3 m_destination;

	public DestinationArgs(Vector3 destination)
	{
		m_destination = destination;
	}
}
