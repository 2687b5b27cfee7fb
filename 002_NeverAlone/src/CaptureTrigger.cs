using UnityEngine;

/// <summary>
/// Holds the first loose rigidbody that enters at the trigger's centre until Expel pushes it out;
/// an expelled body is not captured again until it has left.
/// </summary>
public class CaptureTrigger : TriggerBase
{
	public Vector3 m_expelVelocity = Vector3.up;

	private Rigidbody m_captured;
	private bool m_wasKinematic;
	private Rigidbody m_expelled;

	public bool IsOccupied
	{
		get { return m_captured != null; }
	}

	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
		if (m_skippedActor || m_captured != null)
		{
			return;
		}

		Rigidbody body = other.GetComponent<Rigidbody>();
		if (body == null || body == m_expelled)
		{
			return;
		}

		m_captured = body;
		m_wasKinematic = body.isKinematic;
		body.isKinematic = true;
		body.velocity = Vector3.zero;
		body.transform.position = transform.position;
	}

	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);
		if (other.GetComponent<Rigidbody>() == m_expelled)
		{
			m_expelled = null;
		}
	}

	public void Expel()
	{
		if (m_captured == null)
		{
			return;
		}

		m_captured.isKinematic = m_wasKinematic;
		m_captured.velocity = m_expelVelocity;
		m_expelled = m_captured;
		m_captured = null;
	}
}
