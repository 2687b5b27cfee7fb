using UnityEngine;

/// <summary>
/// Tells how deep below the water surface this object is. The water is a SwimTrigger volume whose
/// top is the surface; outside any water the depth is zero.
/// </summary>
public class WaterDetectionController : MonoBehaviour
{
	private Collider m_water;

	public float Depth
	{
		get
		{
			if (m_water == null)
				return 0.0f;
			return Mathf.Max(0.0f, m_water.bounds.max.y - transform.position.y);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<SwimTrigger>() != null)
			m_water = other;
	}

	void OnTriggerExit(Collider other)
	{
		if (other == m_water)
			m_water = null;
	}
}
