using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A graph of waypoints, its children, that AIs patrol: from each waypoint they go on along one of
/// its allowed links, chosen at random.
/// </summary>
public class WaypointSystem : MonoBehaviour
{
	public Waypoint GetWaypoint(int id)
	{
		Waypoint[] waypoints = GetComponentsInChildren<Waypoint>();
		for (int i = 0; i < waypoints.Length; i++)
		{
			if (waypoints[i].UniqueID == id)
				return waypoints[i];
		}
		return null;
	}

	public Waypoint GetNearestWaypoint(Vector3 position)
	{
		Waypoint best = null;
		float bestDist = float.MaxValue;
		Waypoint[] waypoints = GetComponentsInChildren<Waypoint>();
		for (int i = 0; i < waypoints.Length; i++)
		{
			float d = (waypoints[i].transform.position - position).sqrMagnitude;
			if (d < bestDist)
			{
				bestDist = d;
				best = waypoints[i];
			}
		}
		return best;
	}

	/// <summary>
	/// A waypoint reached from current along an allowed link, or null at a dead end.
	/// </summary>
	public Waypoint GetNextWaypoint(Waypoint current)
	{
		List<Waypoint> options = new List<Waypoint>();
		for (int i = 0; i < current.ConnectionList.Count; i++)
		{
			WptConnection conn = current.ConnectionList[i];
			if (conn == null || !conn.m_allowConnection)
				continue;
			Waypoint next = GetWaypoint(conn.m_id);
			if (next != null)
				options.Add(next);
		}
		return (options.Count > 0) ? options[Random.Range(0, options.Count)] : null;
	}
}
