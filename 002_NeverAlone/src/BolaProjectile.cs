/*
 * Drives a thrown bola that homes in on nearby targets and wraps them up. Each Update applies
 * wind, then SearchForTargets picks the nearest eligible target within range and makes the body
 * kinematic, so Update can steer it along an arc it integrates itself. On contact the bola snaps
 * to the target and parents it, then either resumes physics (flying targets) or slides along the
 * ground. Missing or passing the target hands control back to the Rigidbody through
 * ResumeDynamicFlight. Collisions, water hits and Ragdoll all end in Destroy, and m_isDestroyed
 * keeps that call from repeating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BolaProjectile : Projectile {

	public Transform m_wrapUpPoint;
	public float m_acquisitionRange = 2.0f;
	public float m_acquisitionStrength = 5.0f;
	public float m_collisionRange = 0.75f;
	public float m_hitAdjustTime = 0.25f;
	public float m_minWrapSize = 0.75f;
	public float m_maxWrapSize = 3f;
	public float m_groundSlideSpeed = 5.0f;
	public float m_groundSlideDecay = 2.0f;
	public bool m_windAdjusted = true;
	public float m_windEffectFactor = 1f;
	public float m_windMinToAffect = 1.5f;

	public GameObject m_bolaRagdollPrefab;
	public GameObject m_bolaRagdollWaterPrefab;

	private bool m_targetLock = false;
	private Targetable m_currentTarget;
	private List<GameObject> m_ignoreList; // these game objects shouldn't be registered as targets.
	private float m_speedAtAcquireH;
	/// <summary>
	/// Speeds split from the Rigidbody velocity at acquisition, horizontal magnitude and vertical
	/// component, reused by ResumeDynamicFlight to rebuild the ballistic velocity.
	/// </summary>
	private float m_speedAtAcquireV;
	/// <summary>
	/// Horizontal unit direction of travel at acquisition; its x sign also sets the ground slide
	/// direction.
	/// </summary>
	private Vector3 m_directionAtAquire;
	/// <summary>
	/// Vertical speed integrated by hand under gravity while seeking, because the body is kinematic
	/// then.
	/// </summary>
	private float m_curSpeedV;
	private Timer m_seekTimer;
	private Timer m_hitTimer;
	private Vector3 m_hitPosition;
	private Vector3 m_targetHitPosition;
	private Vector3 m_hitDestination;
	private Vector3 m_targetPosOffset;
	/// <summary>
	/// Stays zero until the first frame with a non-zero Rigidbody velocity; after that it fixes the
	/// throw direction used by IsPastTarget and by collision orientation.
	/// </summary>
	private Vector3 m_initialVelocity = Vector3.zero;
	private Vector3 m_wrapUpOffset = Vector3.zero;
	/// <summary>
	/// Current slide speed after a ground hit; zero means no slide.
	/// </summary>
	private float m_curGroundSlideSpeed;
	private GameObject m_bolaRagdoll;
	/// <summary>
	/// Set once Destroy has been requested, so Ragdoll and OnCollisionEnter do not both call it.
	/// </summary>
	private bool m_isDestroyed;

	public BolaAttack Hunter {
		get;
		set;
	}

	public bool UseWaterBola {
		get;
		set;
	}

	private Animator m_anim;

	public override void Start() {
		base.Start();
		m_anim = GetComponent<Animator>();
		m_ignoreList = new List<GameObject>();
		m_seekTimer = new Timer();
		m_hitTimer = new Timer();

		// Don't track bolas unless gameplay is running.
		if (GamestateManager.Instance) {
			// The two player actors fetched here are kept out of target selection.
			m_ignoreList.Add(PlayerManager.GetPlayer(ActorType.Girl));
			m_ignoreList.Add(PlayerManager.GetPlayer(ActorType.Companion));
		}
	}

	/// <summary>
	/// Announces the bola's removal with a Destroy event at its last position; no hunter or target
	/// is passed.
	/// </summary>
	private void OnDestroy() {
		GameEventManager.Instance.FireEvent(GameEvent.BolaAttack, gameObject, new BolaEventArgs(null, BolaEventType.Destroy, transform.position, null));
	}

	public override void Update() {
		base.Update();

		// Create reference to initial velocity because rigidbody velocity gets zeroed during collisions 
		if (GetComponent<Rigidbody>() != null && m_initialVelocity == Vector3.zero) {
			m_initialVelocity = GetComponent<Rigidbody>().velocity;
		}

		//Wind
		if (m_windAdjusted && GetComponent<Rigidbody>() != null && !GetComponent<Rigidbody>().isKinematic && WeatherManager.WindSpeed > m_windMinToAffect) {
			// Only the x part of the wind is applied, scaled by m_windEffectFactor, and only while
			// the body is simulated and wind speed is above m_windMinToAffect.
			GetComponent<Rigidbody>().AddForce(new Vector3(WeatherManager.WindVelocity.x * m_windEffectFactor, 0, 0), ForceMode.Force);
		}

		// Runs before the movement code, so a hit or a lost target found this frame changes which
		// branch below runs.
		SearchForTargets();

		if (m_targetHit) {
			if (m_hitTimer.IsTiming()) {
				//Lock in wrap up offset because wrap up anim continues playing after the bola has hit, so we need to keep track of how much it's moved. Do it in the first frame before the hit has adjusted so wrap up offset is current.
				if (m_wrapUpPoint) {
					m_wrapUpOffset = transform.position - m_wrapUpPoint.position;
				}

				// snap to target
				Vector3 hitDestination = m_currentTarget.m_motionType == TargetMotionType.Flying ? m_hitDestination : m_targetHitPosition;
				// Flying targets and the bola meet halfway at m_hitDestination, while for other
				// targets the bola travels all the way to the target's hit position; the lerp
				// fraction is the share of m_hitAdjustTime elapsed, e.g. 0.125 of 0.25 gives 0.5,
				// halfway along the snap.
				Vector3 pos = Vector3.Lerp(m_hitPosition, hitDestination, m_hitTimer.GetElapsed() / m_hitAdjustTime);
				transform.position = pos + m_wrapUpOffset;

				// For flying things, their destinations also need to be adjusted. Ground things are parented so they will be fine.
				if (m_currentTarget.m_motionType == TargetMotionType.Flying) {
					pos = Vector3.Lerp(m_targetHitPosition, m_hitDestination, m_hitTimer.GetElapsed() / m_hitAdjustTime);
					// m_targetPosOffset keeps the target's pivot at the same distance from its aim
					// point while it is moved.
					m_currentTarget.transform.position = pos + m_targetPosOffset;
				}

				if (m_hitTimer.IsRunElapsed(m_hitAdjustTime)) {
					m_hitTimer.StopTiming();

					// Fix target's parent;
					m_currentTarget.transform.parent = transform;

					// The target is parented to the bola just above; its Rigidbody is removed so
					// physics no longer moves it apart from the bola.
					if (m_currentTarget.GetComponent<Rigidbody>()) {
						m_currentTarget.RemoveRigidBody();
					}

					// ready to do more physics
					if (m_currentTarget.m_motionType == TargetMotionType.Flying) {
						GetComponent<Rigidbody>().isKinematic = false;
						// Random torque of up to 200 on each axis makes the tumble differ from
						// throw to throw.
						Vector3 random = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) * 200f;

						// The push is 20% of the horizontal speed at acquisition, along the
						// acquired direction.
						GetComponent<Rigidbody>().AddForce(m_directionAtAquire * m_speedAtAcquireH * 0.2f, ForceMode.Impulse);
						GetComponent<Rigidbody>().AddTorque(random, ForceMode.Impulse);
					}
					else if (m_currentTarget.m_motionType == TargetMotionType.Ground) {
						// Ground targets start the slide handled in the else branch below.
						m_curGroundSlideSpeed = m_groundSlideSpeed;
					}
				}
			}
			else {
				// slide over ground
				if (m_curGroundSlideSpeed > 0) {
					// Decay by lerp: with decay 2 at 60 fps each frame keeps about 97% of the
					// speed, so a slide speed of 5 drops under 0.1 in roughly two seconds.
					m_curGroundSlideSpeed = Mathf.Lerp(m_curGroundSlideSpeed, 0, Time.deltaTime * m_groundSlideDecay);
					Vector3 slideVec = transform.position;
					// Slides only along x, in the direction the bola was travelling when it
					// acquired the target.
					slideVec.x += Mathf.Sign(m_directionAtAquire.x) * m_curGroundSlideSpeed * Time.deltaTime;
					transform.position = slideVec;

					// unparent
					if (m_currentTarget.m_motionType == TargetMotionType.Ground && m_curGroundSlideSpeed < 0.1f
						&& m_currentTarget != null && m_currentTarget.transform.parent == transform) {
						// Swaps the hierarchy: the target takes the bola's old parent and the bola
						// becomes the target's child, so the bola now follows the target.
						m_currentTarget.transform.parent = transform.parent;
						transform.parent = m_currentTarget.transform;
					}
				}
			}
		}
		else if (m_currentTarget != null) {
			// Seekin target
			m_curSpeedV += Physics.gravity.y * Time.deltaTime;
			// Per-frame step of a ballistic arc: vertical speed after gravity plus the acquired
			// horizontal speed, both multiplied by deltaTime.
			Vector3 acceleration = new Vector3(0, m_curSpeedV, 0) * Time.deltaTime;
			acceleration += m_directionAtAquire * m_speedAtAcquireH * Time.deltaTime;


			// The seek vector points at the target with the same length as the step, so the blend
			// below turns the path without much change in speed.
			Vector3 seekVec = m_currentTarget.TargetPosition - transform.position;
			seekVec.Normalize();
			seekVec *= acceleration.magnitude;
			// Blend factor deltaTime * m_acquisitionStrength, e.g. 1/60 * 5 ≈ 0.083, moves the
			// step about 8% of the way toward the target each frame.
			acceleration = Vector3.Lerp(acceleration, seekVec, Time.deltaTime * m_acquisitionStrength);

			Vector3 pos = transform.position;
			pos += acceleration;
			transform.position = pos;

			// Faces the direction of this frame's step.
			transform.LookAt(transform.position + acceleration);
		}
	}

	private void SearchForTargets() {
		TargetManager mgr = Game.Acquire<TargetManager>();
		// Without a TargetManager any current target is dropped and nothing is searched.
		if (mgr == null) {
			m_currentTarget = null;
			return;
		}

		// search for nearest good target
		float closestT = 1000;
		// closestT starts at 1000 squared distance, so candidates farther than about 31.6 units
		// are never chosen; -1 means no candidate found.
		int closestIdx = -1;

		if (m_currentTarget) {
			// we have a target, do we hit it?
			if (!m_targetHit) {
				Vector3 diff = m_currentTarget.TargetPosition - transform.position;
				// With a target, closestT becomes its squared distance, so the range check further
				// down keeps or releases the lock.
				closestT = diff.sqrMagnitude;

				if (closestT < MathUtils.Square(m_collisionRange)) {
					// Kinematic so physics stops moving the bola during the scripted snap.
					GetComponent<Rigidbody>().isKinematic = true;

					// Check if the target is wrapable
					if (m_anim != null && m_currentTarget.m_motionType != TargetMotionType.Immovable) {
						// targetable has a collider, right? otherwise this won't work
						Bounds b = m_currentTarget.GetComponent<Collider>().bounds;
						// Squared diagonal of the target's bounds, clamped to [m_minWrapSize,
						// m_maxWrapSize] and mapped to 0..1; e.g. bounds 1 x 1 x 0 give 2, so
						// CloseSize = (2 - 0.75) / 2.25 ≈ 0.56.
						float size = b.size.sqrMagnitude;
						size = Mathf.Clamp(size, m_minWrapSize, m_maxWrapSize);
						float lerp = (size - m_minWrapSize) / (m_maxWrapSize - m_minWrapSize);

						//Tell anim to play once. Anim will tell player we've wrapped this.
						m_anim.SetBool("Close", true);
						m_anim.SetFloat("CloseSize", lerp);

						mgr.UnregisterTarget(m_currentTarget);
					}
					else if (m_bolaRagdollPrefab != null) {
						// Targets that cannot be wrapped, or bolas without an Animator, spawn the
						// ragdoll at the target position instead.
						transform.position = m_currentTarget.TargetPosition;
						Ragdoll();
					}

					m_targetHit = true;
					// Hit snapshot: start point (the wrap-up point if any), the target's aim
					// point, the target pivot's offset from it, and the midpoint used as the
					// meeting point for flying targets.
					m_hitPosition = m_wrapUpPoint == null ? transform.position : m_wrapUpPoint.position;
					m_targetHitPosition = m_currentTarget.TargetPosition;
					m_targetPosOffset = m_currentTarget.transform.position - m_targetHitPosition;
					m_hitDestination = (m_hitPosition + m_targetHitPosition) / 2.0f;

					GameEventManager.Instance.FireEvent(GameEvent.BolaAttack, gameObject, new BolaEventArgs(Hunter, BolaEventType.Hit, transform.position, m_currentTarget.gameObject));

					m_hitTimer.StartTiming();
					return;
				}
				else if (IsPastTarget(m_currentTarget)) {
					// A target now behind the bola along its throw direction is abandoned and
					// normal flight resumes.
					ResumeDynamicFlight();
					return;
				}
			}
		}
		else {
			// Picks the nearest active target that is not ignored and not already passed; on ties
			// the earlier index wins.
			for (int i = 0; i < mgr.TargetList.Count; ++i) {
				Targetable t = mgr.TargetList[i];
				if (t == null || !t.gameObject.activeInHierarchy || m_ignoreList.Contains(t.gameObject) || IsPastTarget(t)) {
					continue;
				}

				Vector3 diff = t.TargetPosition - transform.position;
				float sqrMag = diff.sqrMagnitude;

				// this will prefer closer targets
				if(sqrMag < closestT) {
					closestT = sqrMag;
					closestIdx = i;
				}
			}
		}

		// Inside acquisition range (2 units gives 4 squared) the bola locks on, capturing its
		// velocity the first time; outside it, a held lock is released.
		if (!m_targetHit && closestT < MathUtils.Square(m_acquisitionRange)) {
			if (m_currentTarget == null) {
				m_currentTarget = mgr.TargetList[closestIdx];
				// The velocity is split into horizontal direction, horizontal speed and vertical
				// speed before the body goes kinematic and Update steers it.
				m_directionAtAquire = GetComponent<Rigidbody>().velocity;
				m_speedAtAcquireV = m_directionAtAquire.y;
				m_directionAtAquire.y = 0;
				m_speedAtAcquireH = m_directionAtAquire.magnitude;
				m_curSpeedV = m_speedAtAcquireV;
				m_directionAtAquire.Normalize();
				m_seekTimer.StartTiming();

				GetComponent<Rigidbody>().isKinematic = true;
			}

			m_targetLock = true;
		}
		else if (!m_targetHit && m_targetLock) {
			ResumeDynamicFlight();
		}
	}

	private bool IsPastTarget (Targetable target) {
		// Past means the target lies on the opposite x side to the initial throw; with zero
		// initial x velocity nothing counts as passed.
		bool isTargetLeft = target.TargetPosition.x < transform.position.x;
		return ((m_initialVelocity.x > 0 && isTargetLeft) || (m_initialVelocity.x < 0 && !isTargetLeft));
	}

	private void ResumeDynamicFlight() {
		// Rebuilds the ballistic velocity as if the bola had never been steered: v_y = v_y0 + g *
		// t, e.g. 4 + (-9.81 * 0.5) ≈ -0.9 after half a second of seeking.
		m_curSpeedV = m_speedAtAcquireV + Physics.gravity.y * m_seekTimer.GetElapsed();
		Vector3 velocity = m_directionAtAquire * m_speedAtAcquireH + Vector3.up * m_curSpeedV;
		if (GetComponent<Rigidbody>()) {
			GetComponent<Rigidbody>().isKinematic = false;
			GetComponent<Rigidbody>().velocity = velocity;
		}

		m_seekTimer.StopTiming();
		m_currentTarget = null;
		m_targetLock = false;
	}

	// Called externally.
	public void OnWaterHit() {
		// Lifts the bola slightly before destroying it; Ragdoll is tried only when a water prefab
		// is set, though Ragdoll itself picks the prefab from UseWaterBola.
		Vector3 pos = transform.position;
		pos.y += 0.02f;
		transform.position = pos;
		m_deleteTimer.StartTiming();

		// Play ragdoll
		if (m_bolaRagdollWaterPrefab != null) {
			Ragdoll();
		}

		// The Rigidbody is removed after Ragdoll, which copies its velocity onto the ragdoll
		// pieces.
		Destroy(GetComponent<Rigidbody>());
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	public override void OnCollisionEnter(Collision collision) {
		//Stop Wobbling, need to leave on when ragdolling for other anim stuff
		GetComponent<Rigidbody>().isKinematic = true;

		// ignore adding to player collider. this is technically "hitting" something.
		if (m_targetHit && m_currentTarget != null && m_currentTarget.transform.parent == transform) {
			// Collisions after a wrap only swap the hierarchy, as at the end of a slide, and
			// return without destroying the bola.
			m_currentTarget.transform.parent = transform.parent;
			transform.parent = m_currentTarget.transform;
			return;
		}

		if (collision != null) {
			GameEventManager.Instance.FireEvent(GameEvent.BolaAttack, gameObject,
				new BolaEventArgs(Hunter, BolaEventType.Hit, collision.contacts[0].point, collision.gameObject));

			// Crossing the contact normal with back or forward, chosen by throw direction, gives a
			// tangent along the surface, so the bola faces along what it struck.
			Vector3 dir = Vector3.Cross(m_initialVelocity.x > 0 ? Vector3.back : Vector3.forward, collision.contacts[0].normal);
			transform.LookAt(collision.contacts[0].point + dir);
		}

		Vector3 pos = transform.position;
		pos.y += 0.02f;
		transform.position = pos;
		m_deleteTimer.StartTiming();

		// Play ragdoll
		if (m_bolaRagdollPrefab != null || m_bolaRagdollWaterPrefab != null) {
			// Ragdoll destroys the object and sets m_isDestroyed, so the destroy block below is
			// skipped.
			Ragdoll();
		}
		else if (m_anim) {
			m_anim.SetBool("Land", true);
		}

		// Need to die!
		if (!m_isDestroyed) {
			Destroy(GetComponent<Rigidbody>());
			gameObject.SetActive(false);
			Destroy(gameObject);
		}

		m_isDestroyed = true;
	}

	public void Ragdoll() {
		//Ragdoll
		GameObject prefab = (UseWaterBola) ? m_bolaRagdollWaterPrefab : m_bolaRagdollPrefab;
		if (prefab == null) {
			return;
		}
		
		// The ragdoll copy takes this object's positions and rotations, and every child Rigidbody
		// starts with the bola's current velocity.
		m_bolaRagdoll = GamestateManager.Instance.InstantiateObject(prefab, false);
		SceneObject.CopyPositionsAndRotations(gameObject, m_bolaRagdoll);

		Rigidbody[] doodads = m_bolaRagdoll.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in doodads) {
			rb.velocity = GetComponent<Rigidbody>().velocity;
		}

		if (!m_isDestroyed) {
			Destroy(gameObject);
		}

		m_isDestroyed = true;
	}
}
