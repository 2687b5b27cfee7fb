using UnityEngine;
using System;

/// <summary>
/// This event arguments class encapsulates information needed to raise
/// and the InadequateFramerateEvent
/// </summary>
public class InadequateFramerateArgs : System.EventArgs
{
	public float m_rate;
	public bool m_title; // If this event is for the title screen

	/// <summary>
	/// The argument order (title, rate) is the reverse of the field order.
	/// </summary>
	public InadequateFramerateArgs( bool title, float rate )
	{
		m_title = title;
		m_rate = rate;
	}
}
