/*
 * When an accepted object carrying a BaseAI enters, gives that AI this trigger's waypoint system
 * and resets its destinations.
 */
using UnityEngine;
 
public class WaypointTrigger : DirectionalTrigger
{
	public WaypointSystem m_waypoints;
	
	protected override void Start()
	{
		base.Start();
	}
	
	void Reset()
	{
		m_shape = TriggerShape.Box;
		m_triggerColor = new Color(0.25f, 0.1f, 0.75f, 0.4f);
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
		// A rejected object leaves m_currentTriggeringObj not describing this collider, so the AI
		// lookup below is skipped.
		if (m_skippedActor)
		{
			return;
		}
		
		BaseAI ai = m_currentTriggeringObj.GetComponent<BaseAI>();
		if ((ai))
		{
			ai.SetWaypoints(m_waypoints);
			ai.ResetDestinations();
		}
	}
}
