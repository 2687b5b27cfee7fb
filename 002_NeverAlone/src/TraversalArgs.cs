/*
 * Event data for traversal notifications, holding the event kind and a mount point transform.
 */
using UnityEngine;
using System;

public class TraversalArgs : EventArgs {
	public TraversalEventType m_event;
	public Transform m_mountPoint;
	
	public TraversalArgs(TraversalEventType evt, Transform pt) {
		m_event = evt;
		m_mountPoint = pt;
	}
}
