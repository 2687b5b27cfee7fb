using UnityEngine;

/// <summary>
/// Measures how fast this object moves from its position each frame and averages the last
/// m_sampleCount samples, so one-frame spikes are smoothed out.
/// </summary>
public class VelocityAggregate : MonoBehaviour
{
	public int m_sampleCount = 8;

	private Vector3[] m_samples;
	private int m_next;
	private int m_filled;
	private Vector3 m_prevPosition;
	private bool m_hasPrevPosition;

	void Awake()
	{
		m_samples = new Vector3[Mathf.Max(1, m_sampleCount)];
	}

	void LateUpdate()
	{
		Vector3 pos = transform.position;
		// The first frame only seeds the position, so a fresh object does not report a jump from
		// the origin.
		if (m_hasPrevPosition && Time.deltaTime > 0.0f)
		{
			m_samples[m_next] = (pos - m_prevPosition) / Time.deltaTime;
			m_next = (m_next + 1) % m_samples.Length;
			m_filled = Mathf.Min(m_filled + 1, m_samples.Length);
		}
		m_prevPosition = pos;
		m_hasPrevPosition = true;
	}

	public Vector3 GetSmoothedVelocity()
	{
		if (m_filled == 0)
			return Vector3.zero;

		Vector3 sum = Vector3.zero;
		for (int i = 0; i < m_filled; i++)
		{
			sum += m_samples[i];
		}
		return sum / m_filled;
	}

	/// <summary>
	/// The smoothed velocity without its vertical part.
	/// </summary>
	public Vector3 GetSmoothedLateralVelocity()
	{
		Vector3 v = GetSmoothedVelocity();
		v.y = 0.0f;
		return v;
	}

	/// <summary>
	/// Forgets the samples and the last position, for example after a teleport, so the jump is not
	/// read as motion.
	/// </summary>
	public void ClearVelocity()
	{
		m_next = 0;
		m_filled = 0;
		m_hasPrevPosition = false;
	}
}
