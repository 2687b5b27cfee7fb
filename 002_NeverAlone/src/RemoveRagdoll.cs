using UnityEngine;

public class RemoveRagdoll : MonoBehaviour
{
	public float 	m_movementThreshold = 0.1f;
	public float 	m_delay = 0.1f;
	private bool	m_removed;

	private Timer	timer;

	private void Start()
	{
		timer = new Timer();
		timer.StartTiming();
	}

	/// <summary>
	/// Waits m_delay seconds after Start. Then, on the first frame when no body is moving, it
	/// strips physics once.
	/// </summary>
	private void Update()
	{
		//check if timer is running for the delay specified
		if(timer.IsRunNotElapsed(m_delay))
			return;

		bool movementDetected = false;
		Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in bodies)
		{
			//check if there's any current movement
			if(rb.velocity.sqrMagnitude > m_movementThreshold)
			{
				movementDetected = true;
				break;
			}
		}

		if(!m_removed && !movementDetected)
		{
			//found no movement & object isn't fixed so remove the joints
			Joint[] joints = GetComponentsInChildren<Joint>();
			foreach(Joint j in joints)
			{
				// Joints go before rigidbodies because a Joint requires a Rigidbody.
				Destroy(j);
			}
			//also remove the leftover rigidbodies
			foreach(Rigidbody rb in bodies)
			{
				Destroy(rb);
			}
			//disable the colliders
			Collider[] co = GetComponentsInChildren<Collider>();
			foreach(Collider c in co)
			{
				c.enabled = false;
			}
			m_removed = true;
		}
	}
}
