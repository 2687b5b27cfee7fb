/*
 * Base projectile that faces along its velocity and is destroyed when its lifespan runs out.
 * Hitting something that has a Targetable on itself or an ancestor sticks the projectile to it and
 * starts the delete timer; any other hit destroys it at once.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {

	public float m_maxSpeed = 10;
	public float m_maxAccuracyError = 2.0f;
	public float m_fireDelay = 3.0f;
	public float m_fireDelayVariance = 0.5f;
	public float m_attachedTime = 2f;
	public float m_lifespan = 5.0f;

	protected Timer m_lifespanTimer;
	protected Timer m_deleteTimer;
	protected bool m_targetHit = false;

	public virtual void Start() {
		m_lifespanTimer = new Timer();
		m_deleteTimer = new Timer();
		m_lifespanTimer.StartTiming();
	}

	public virtual void Update() {
		//Face up relative to velocity
		if (!m_deleteTimer.IsTiming() && GetComponent<Rigidbody>() != null && !m_targetHit) {
			// Facing stops once the projectile is stuck or has hit a target.
			transform.LookAt(transform.position + GetComponent<Rigidbody>().velocity);
		}

		// A lifespan of zero or less disables expiry; a stuck projectile is removed m_attachedTime
		// after sticking.
		if ((m_lifespan > 0 && m_lifespanTimer.IsRunElapsed(m_lifespan)) || m_deleteTimer.IsRunElapsed(m_attachedTime)) {
			m_lifespanTimer.StopTiming();
			m_deleteTimer.StopTiming();
			Destroy(gameObject);
		}
	}

	public virtual void OnCollisionEnter(Collision collision) {
		Targetable t = null;
		for (Transform cur = collision.transform; t == null && cur != null; cur = cur.parent) {
			t = cur.GetComponent<Targetable>();
		}

		if (t) {
			t.gameObject.SendMessage("OnProjectileHit", this);
			GetComponent<Rigidbody>().useGravity = false;
			GetComponent<Rigidbody>().isKinematic = true;
			Destroy(GetComponent<Rigidbody>());
			transform.parent = t.transform;
			m_deleteTimer.StartTiming();
		}
		else {
			Destroy(gameObject);
		}
	}
}
