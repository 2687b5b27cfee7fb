/*
 * Moves a projectile straight along a heading that bends toward Target while the target is within
 * acquisition range, and raycasts a short distance ahead each frame to report hits. Fire has to
 * run before Update, because it creates the timers Update reads. Hits and lifespan timeouts go out
 * as AmmoImpact events, and CleanUp destroys the object at once or after m_destroyDelay.
 */
using UnityEngine;

// Projectile that heat seeks to a target
public class HeatSeeker : MonoBehaviour {
	public float m_speed = 3.0f;
	public float m_acquireRange = 10f;
	public float m_lossRange = 3f;
	public float m_hitDetectRange = 0.25f;
	public float m_heatSeekStrength = 3f;
	/// <summary>
	/// Zero or below means Fire starts no lifespan timer.
	/// </summary>
	public float m_lifespan = -1f;

	public bool m_canHitPlayers = true;
	public bool m_canLoseTarget = false;
	public bool m_destroyOnImpact = false;
	public bool m_destroyOnTimeout = false;
	public float m_destroyDelay = 0f;

	private Vector3 m_currentHeading;

	private Timer m_lifespanTimer;
	private Timer m_destroyTimer;

	private bool m_enteredLossRange;
	private bool m_targetLost;

	public Transform Shooter {
		get;
		set;
	}

	public Transform Target {
		get;
		set;
	}

	public void Fire(Vector3 direction) {
		m_lifespanTimer = new Timer();
		m_destroyTimer = new Timer();
		m_currentHeading = direction;
		m_enteredLossRange = false;
		m_targetLost = false;

		if (m_lifespan > 0) {
			m_lifespanTimer.StartTiming();
		}
	}

	void Update() {
		if (m_destroyTimer.IsRunElapsed(m_destroyDelay)) {
			m_destroyTimer.StopTiming();
			Destroy(gameObject);
		}

		// Seek target
		transform.position = transform.position + (m_currentHeading * m_speed * Time.deltaTime);
		if (Target != null && !m_targetLost) {
			Targetable t = Target.GetComponent<Targetable>();
			Vector3 targetPos = t == null ? Target.position : t.TargetPosition;

			Vector3 diff = targetPos - transform.position;
			// Only the x-y plane counts, so depth differences never affect seeking or range
			// checks.
			diff.z = 0;


			// If previously acquired target then "move" towards it
			if (diff.sqrMagnitude < MathUtils.Square(m_acquireRange)) {
				// The heading turns toward the target by m_heatSeekStrength per second and is then
				// renormalized, so the speed stays m_speed.
				m_currentHeading += (diff.normalized * m_heatSeekStrength * Time.deltaTime);
				m_currentHeading.Normalize();

				if (m_canLoseTarget) {
					// hero has lost it's target if it had it and is now fatherly than lose range
					if (m_enteredLossRange && diff.sqrMagnitude > MathUtils.Square(m_lossRange)) {
						// Loss is permanent: once m_targetLost is set, the heading stops bending
						// for the rest of the flight.
						m_targetLost = true;
					}

					// else if the hero hasn't entered the loss range yet, will when closer than lose range
					if (!m_enteredLossRange && diff.sqrMagnitude < MathUtils.Square(m_lossRange)) {
						m_enteredLossRange = true;
					}
				}
			}
		}


		// Check if hit
		RaycastHit hit = new RaycastHit();
		LayerMask mask = m_canHitPlayers ? PhysicsUtils.IgnoreEnemiesMask : PhysicsUtils.IgnoreCharactersMask;
		// Without m_destroyOnImpact, the hit event fires again on each frame the ray still touches
		// something.
		if (Physics.Raycast(transform.position, m_currentHeading, out hit, m_hitDetectRange, mask)) {
			GameEventManager.Instance.FireEvent(GameEvent.AmmoImpact, gameObject, new AmmoImpactArgs(gameObject, Shooter, AmmoImpactArgs.EventType.Hit, hit.point, hit.transform));

			if (m_destroyOnImpact) {
				CleanUp();
			}
		}

		if (m_lifespanTimer.IsRunElapsed(m_lifespan)) {
			GameEventManager.Instance.FireEvent(GameEvent.AmmoImpact, gameObject, new AmmoImpactArgs(gameObject, Shooter, AmmoImpactArgs.EventType.Timeout, Vector3.zero));

			m_lifespanTimer.StopTiming();

			if (m_destroyOnTimeout) {
				CleanUp();
			}
		}
	}

	void CleanUp() {
		// A positive delay defers destruction to the timer check at the top of Update.
		if (m_destroyDelay > 0) {
			m_destroyTimer.StartTiming();
		}
		else {
			Destroy(gameObject);
		}
	}
}
