using System;

/// <summary>
/// A link from one waypoint to the waypoint whose UniqueID is m_id; AIs only travel it while
/// m_allowConnection is set.
/// </summary>
[Serializable]
public class WptConnection
{
	public int m_id;
	public bool m_allowConnection = true;
}
