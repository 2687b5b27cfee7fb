using System.Collections.Generic;

/// <summary>
/// The points of interest that are alive in the scene: each registers itself on Start and
/// unregisters when destroyed.
/// </summary>
public class PointOfInterestSystemBase<T> : GameSystem where T : class
{
	private List<T> m_points = new List<T>();

	/// <summary>
	/// A point already registered is not added twice.
	/// </summary>
	public void RegisterPoint(T point)
	{
		if (!m_points.Contains(point))
		{
			m_points.Add(point);
		}
	}

	public void UnregisterPoint(T point)
	{
		m_points.Remove(point);
	}
}
