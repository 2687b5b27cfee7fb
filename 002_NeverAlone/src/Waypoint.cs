using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A point of a WaypointSystem with its links to other waypoints.
/// </summary>
public class Waypoint : MonoBehaviour
{
	public int m_uniqueId;
	public List<WptConnection> m_connections = new List<WptConnection>();

	public int UniqueID { get { return m_uniqueId; } }

	public List<WptConnection> ConnectionList { get { return m_connections; } }

	/// <summary>
	/// The link to the waypoint with the given id, or null.
	/// </summary>
	public WptConnection FindConnection(int id)
	{
		for (int i = 0; i < m_connections.Count; i++)
		{
			if (m_connections[i] != null && m_connections[i].m_id == id)
				return m_connections[i];
		}
		return null;
	}
}
