/*
 * Reparents objects that come into a trigger volume and tells characters when they enter or leave
 * it. Each non-kinematic Rigidbody without a Joint is moved under TheParent on entry and put back
 * under its earlier parent on exit. Any other collider goes through the base class's actor
 * handling. For those, a CharacterAnimBase on m_currentTriggeringObj gets OnAutoParent on entry,
 * or on every stay when m_alwaysCheck is set. It gets OnAutoUnparent on exit.
 * AutoparentingOccurred is raised with started true on entry and false on exit. Velocity and
 * LateralVelocity pass through the smoothed values of the required VelocityAggregate.
 */
using UnityEngine;

/// <summary>
/// Event payload: the triggering actor, and true when parenting starts on entry or false when it
/// ends on exit.
/// </summary>
public class AutoparentEventArgs : GameEventArgs {
	public Transform m_actor;
	public bool m_started;
	
	public AutoparentEventArgs(Transform actor, bool start) {
		m_actor = actor;
		m_started = start;
	}
}

[RequireComponent(typeof(VelocityAggregate))]
public class AutoparentCharacter : TriggerBase
{
	public delegate void AutoparentHandler(AutoparentCharacter trigger,AutoparentEventArgs args);

	public bool m_unparentOnUngrounded = true;
	public float m_snapDistance = 1.0f;
	public float m_snapThreshold = 0.05f;
	
	/// <summary>
	/// When true, every collider skips the Rigidbody reparenting and goes straight to the actor
	/// handling.
	/// </summary>
	public bool m_ignoreRigidBodies = false;
	public bool m_parentBola = true;
	public Transform m_parentProxy = null;
	
	public bool m_dontAutoLandOnEntry = false;
	/// <summary>
	/// When true, OnAutoParent is sent on every OnTriggerStay as well as on entry.
	/// </summary>
	public bool m_alwaysCheck = false;
	public bool m_dontImpartVelocityToJumps = false;
	public bool m_useGlobalPositionForIntent = false;
	
	/// <summary>
	/// Keys are the bodies this trigger has reparented; values are their parents before entry, so
	/// exit can restore them. A key that is still present also stops a second entry from
	/// reparenting the same body again.
	/// </summary>
	private System.Collections.Generic.Dictionary<Rigidbody, Transform> m_originalParents = new System.Collections.Generic.Dictionary<Rigidbody, Transform>();
	private Transform m_theParent;
	
	private VelocityAggregate m_velocity;
	
	public AutoparentHandler AutoparentingOccurred;
	
	/// <summary>
	/// Editor defaults for a newly added component: a box shape with a translucent cyan gizmo
	/// color.
	/// </summary>
	void Reset() {
		m_shape = TriggerShape.Box;
		m_triggerColor = new Color(0.1f, 0.9f, 1.0f, 0.4f);
	}
	
	protected override void Start () {
		base.Start();
		
		// Resolved once, so later changes to m_parentProxy or to this object's parent are not
		// picked up. The result may be null when there is no proxy and the trigger sits at the
		// scene root.
		m_theParent = (m_parentProxy == null) ? transform.parent : m_parentProxy;
		
		m_velocity = gameObject.GetComponent<VelocityAggregate>();
		// Fallback in case RequireComponent did not leave a VelocityAggregate in place.
		if (m_velocity == null) {
			m_velocity = gameObject.AddComponent<VelocityAggregate>();
		}
	}
	
	public bool UnparentOnUngrounded {
		get { return m_unparentOnUngrounded; }
	}
	
	public Transform TheParent {
		get { return m_theParent; }
	}
	
	public bool HasParent {
		get { return m_theParent != null; }
	}
	
	public Vector3 Velocity {
		get {
			// Reads zero until Start has cached the VelocityAggregate.
			return m_velocity == null ? Vector3.zero : m_velocity.GetSmoothedVelocity();
		}
	}
	
	public Vector3 LateralVelocity {
		get {
			return m_velocity == null ? Vector3.zero : m_velocity.GetSmoothedLateralVelocity();
		}
	}
	
	protected override void OnTriggerEnter(Collider other) {
		base.OnTriggerEnter(other);
		if (!m_ignoreRigidBodies) {
			Rigidbody m_rigidBody = other.GetComponent<Rigidbody>();
			if (m_rigidBody != null && !m_rigidBody.isKinematic) {
				Joint joint = m_rigidBody.GetComponent<Joint>();
				if (joint == null) {
					// A body that is already tracked, a kinematic body or a jointed body falls
					// through to the actor handling below.
					if (!m_originalParents.ContainsKey(m_rigidBody)) {
						m_originalParents[m_rigidBody] = other.transform.parent;
						other.transform.parent = TheParent;
						
						// Returning here keeps a reparented body out of the character notification
						// and the event.
						return;
					}
				}
			}
		}
		
		if (m_skippedActor) {
			return;
		}

		CharacterAnimBase animBase = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
		if (animBase != null) {
			animBase.OnAutoParent(this);
		}
		
		// Raised whether or not the actor has a CharacterAnimBase.
		if (AutoparentingOccurred != null) {
			AutoparentingOccurred(this, new AutoparentEventArgs(m_currentTriggeringObj, true));
		}
	}
	
	protected override void OnTriggerStay(Collider other) {
		base.OnTriggerStay(other);
		
		if (m_skippedActor) {
			return;
		}
		
		if (m_alwaysCheck) {
			CharacterAnimBase animBase = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
			if (animBase != null) {
				animBase.OnAutoParent(this);
			}
		}
	}
	
	protected override void OnTriggerExit(Collider other) {
		base.OnTriggerExit(other);
		
		if (!m_ignoreRigidBodies) {
			Rigidbody m_rigidBody = other.GetComponent<Rigidbody>();
			
			// Only bodies this trigger reparented are restored. Removing the entry lets the body
			// be tracked again on a later entry.
			if (m_rigidBody != null && m_originalParents.ContainsKey(m_rigidBody)) {
				other.transform.parent = m_originalParents[m_rigidBody];
				m_originalParents.Remove(m_rigidBody);
				return;
			}
		}
		
		if (m_skippedActor) {
			return;
		}

		CharacterAnimBase animBase = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
		// Without a CharacterAnimBase, or while it is in a ledge state, there is no unparent call
		// and no event. An entry event may therefore have no matching exit event.
		if (animBase == null || animBase.IsInLedgeStates()) {
			return;
		}
		
		animBase.OnAutoUnparent(this);
		
		if (AutoparentingOccurred != null) {
			AutoparentingOccurred(this, new AutoparentEventArgs(m_currentTriggeringObj, false));
		}
	}
}
