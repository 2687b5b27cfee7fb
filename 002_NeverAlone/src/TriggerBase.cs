/*
 * Filters physics trigger callbacks down to accepted objects, optionally tracks which ones are
 * inside, and reports enters and exits to TriggerChanged subscribers. Start finds or adds a
 * trigger collider of m_shape and creates the occupant list. Each callback runs ShouldTrigger.
 * That call needs the "CanTrigger" tag, records the object in m_currentTriggeringObj and tests it
 * against the actor-type bitmask. Rejected objects have their collision with this trigger ignored
 * and raise m_skippedActor, so subclass overrides that call the base first can stop early. Helpers
 * map positions to fractions of the collider bounds and test points against its shape.
 */
using UnityEngine;
using System.Collections.Generic;
 
public abstract class TriggerBase : MonoBehaviour
{
#region Typedefs
	/// <summary>
	/// Raised with true on accepted enters and false on accepted exits; stay callbacks never raise
	/// it.
	/// </summary>
	public delegate void TriggerHandler(TriggerBase trigger, TriggerArgs args);
#endregion
	
	public enum TriggerEvent
	{
		Enter,
		Stay,
		Exit,
	}
	
	public enum TriggerShape
	{
		None,
		Box,
		Sphere,
		Capsule,
	}
	
	/// <summary>
	/// Chooses which collider Start adds when none exists, and how IsPointInside and the gizmos
	/// read the collider; None adds no collider.
	/// </summary>
	[HideInInspector]
	public TriggerShape m_shape;
	
	[HideInInspector]
	public bool m_trackActors = false;
	
	[HideInInspector]
	public ActorType m_exclusiveToActorType;
	
	[HideInInspector]
	public Transform m_otherExclusiveToActor = null;
	
	[SerializeField, HideInInspector]
	private string m_otherExclusiveToActorUuid;
	
	[HideInInspector]
	public Color m_triggerColor = new Color(1.0f, 0.9f, 0.1f, 0.4f);
	
	/// <summary>
	/// Triggers whose occupants are added into ActorsInsideCount and checked by
	/// IsTrackedActorShared when this trigger tracks actors.
	/// </summary>
	public List<TriggerBase> m_sharedTriggers;
	
	/// <summary>
	/// Occupants of this trigger alone; created in Start, so it is null before then, which the null
	/// checks below guard against.
	/// </summary>
	protected List<GameObject>	m_actorsInside;
	/// <summary>
	/// Set on each callback when the object was rejected, so subclass overrides that run the base
	/// first can return early.
	/// </summary>
	protected bool				m_skippedActor = false;
	
	/// <summary>
	/// Runtime copy of m_otherExclusiveToActor that the Other bit is compared against; filled by
	/// Update.
	/// </summary>
	protected Transform			m_exclusiveToActor;
	/// <summary>
	/// Transform of the last object that passed the tag check; it keeps its earlier value when a
	/// later non-null object fails that check.
	/// </summary>
	protected Transform			m_currentTriggeringObj;
	protected Collider			m_collider = null;
	
	public TriggerHandler		TriggerChanged;
	
	/// <summary>
	/// Puts the object on the "Triggers" layer and gives it a box trigger collider; subclasses
	/// wanting another shape remove this box after calling the base.
	/// </summary>
	public virtual void SetupNewTrigger()
	{
		gameObject.layer = LayerMask.NameToLayer("Triggers");
		m_shape = TriggerShape.Box;
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
	}
	
	// Use this for initialization
	protected virtual void Start ()
	{
		if (m_collider == null)
			m_collider = gameObject.collider;

		// An existing collider wins over m_shape; one is added only when the object has none, and
		// TriggerShape.None adds nothing, leaving m_collider null.
		if (m_collider == null)
		{
			switch (m_shape)
			{
			case TriggerShape.Box:
				BoxCollider box = gameObject.AddComponent<BoxCollider>();
				box.isTrigger = true;
				m_collider = box;
				break;
			case TriggerShape.Sphere:
				SphereCollider sphere = gameObject.AddComponent<SphereCollider>();
				sphere.isTrigger = true;
				m_collider = sphere;
				break;
			case TriggerShape.Capsule:
				CapsuleCollider capsule = gameObject.AddComponent<CapsuleCollider>();
				capsule.isTrigger = true;
				m_collider = capsule;
				break;
			}
		}

	    m_actorsInside = new List<GameObject>();
	}
	
	// Update is called once per frame
	protected virtual void Update ()
	{
		// initialize exclusive objects
		if (Application.isPlaying && m_exclusiveToActor == null)
		{
			// Runs on each playing frame until m_exclusiveToActor is set; while the Other bit is
			// clear or m_otherExclusiveToActor is null, it stays null and the check repeats.
			int mask = GetExclusiveActorTypeFromMask();
			if (DoesMaskApply(mask, ActorType.Other))
			{
				m_exclusiveToActor = m_otherExclusiveToActor;
			}
		}
	}
	
	protected virtual void OnEnable()
	{
	}
	
	protected virtual void OnDisable()
	{
		// The event fires even when tracking is off, and also through ResetTrigger.
		GameEventManager.Instance.FireEvent(GameEvent.ObjectDisabled, gameObject, GameEventManager.DefaultGameEventArgs);
		if (m_actorsInside == null || !m_trackActors)
		{
			return;
		}
		
		// Iterates backwards because OnTriggerExit removes each occupant from this list; since it
		// is virtual, subclass exit logic also runs for each occupant. Occupants whose object or
		// collider is gone get no exit and are only dropped by the Clear below.
		for (int i = m_actorsInside.Count - 1; i >= 0; --i)
		{
			GameObject obj = m_actorsInside[i];	
			if ( obj != null && obj.collider != null)
			{
				OnTriggerExit(obj.collider);
			}
		}
		m_actorsInside.Clear();
	}
	
	public void ResetTrigger()
	{
		// Reuses OnDisable, so it also fires ObjectDisabled and sends exits for all tracked
		// occupants.
		OnDisable();
	}
	
	public void RemoveNullOccupants()
	{
		if (m_actorsInside != null)
		{
			// Backward loop so that RemoveAt does not shift entries not yet visited; == null is
			// also true for destroyed Unity objects.
			for (int i = m_actorsInside.Count - 1; i > -1; --i)
			{
				if (m_actorsInside[i] == null)
				{
					m_actorsInside.RemoveAt(i);
				}
			}
		}
	}
	
	public int LocalActorsInsideCount
	{
		get { return (m_actorsInside == null) ? 0 : m_actorsInside.Count; }
	}
	
	public int ActorsInsideCount
	{
		get 
		{
			// Counts are summed without removing duplicates, so an actor inside both this and a
			// shared trigger counts once per trigger; 2 local plus 1 in one shared trigger gives
			// 3.
			int actorCount = LocalActorsInsideCount;
			if (m_trackActors)
			{
				// Null or destroyed entries are skipped, as in IsTrackedActorShared.
				foreach (TriggerBase trigger in m_sharedTriggers)
				{
					if (trigger != null)
					{
						actorCount += trigger.LocalActorsInsideCount;
					}
				}
			}
			return actorCount; 
		}
	}
	
	public virtual void RemoveTrackedActor(GameObject obj)
	{
		if (m_actorsInside == null || !m_trackActors)
		{
			return;
		}
		m_actorsInside.Remove(obj);
	}
	
	public bool IsTrackedActor(GameObject objToCheck)
	{
		if (m_actorsInside == null || !m_trackActors)
		{
			return false;
		}
		for (int i = 0; i < LocalActorsInsideCount; ++i)
		{
			GameObject containedObj = m_actorsInside[i];
			if (containedObj == objToCheck)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Checks this trigger first, then each non-null shared trigger; a shared trigger must also
	/// have m_trackActors set, since its IsTrackedActor returns false otherwise.
	/// </summary>
	public bool IsTrackedActorShared(GameObject objToCheck)
	{
		if (!m_trackActors)
		{
			return false;
		}
		
		if (IsTrackedActor(objToCheck))
		{
			return true;
		}
		
		foreach (TriggerBase trigger in m_sharedTriggers)
		{
			if (trigger != null  && trigger.IsTrackedActor(objToCheck))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public Collider TriggerCollider
	{
		get { return m_collider; }
	}
	
	private int GetExclusiveActorTypeFromMask()
	{
		return ((int)m_exclusiveToActorType);
	}
	
	private bool DoesMaskApply(int mask, ActorType type)
	{
		// Tests bit number (int)type; for example, a mask of 5 (binary 101) applies to the types
		// with int values 0 and 2 and to no others.
		return (mask & (1 << (int)type)) != 0;
	}
	
	protected virtual void OnTriggerEnter(Collider other)
	{
		// Reset on every callback so that a rejection from an earlier callback does not carry over
		// into this one.
		m_skippedActor = false;
		// checkTracking is false, so entry always goes through the full mask test.
		if (!ShouldTrigger(other, false))
		{
			// Asks physics to ignore this collider pair, so a rejected object stops being paired
			// with this trigger.
			IgnoreCollision(other);
			m_skippedActor = true;
			return;
		}

		// The IndexOf check keeps an object from being listed twice.
		if (m_currentTriggeringObj != null && m_trackActors && m_actorsInside != null && m_actorsInside.IndexOf(m_currentTriggeringObj.gameObject) < 0)
		{
			m_actorsInside.Add(m_currentTriggeringObj.gameObject);
		}
		
		if (TriggerChanged != null)
		{
			// Direction defaults to forward unless the object carries a BasicAnimation.
			CurrentDirection d = CurrentDirection.DirForward;
			BasicAnimation anim = m_currentTriggeringObj.GetComponent<BasicAnimation>();
			if (anim != null)
			{
				d = anim.CurDirection;
			}
			TriggerChanged(this, new TriggerArgs(m_currentTriggeringObj, true, d));
		}
	}
	
	protected virtual void OnTriggerStay(Collider other)
	{
		m_skippedActor = false;
		// Passing true keeps an object already recorded as inside accepted even if the mask would
		// now reject it, for example after m_exclusiveToActor changes.
		if (!ShouldTrigger(other, true))
		{
			IgnoreCollision(other);
			m_skippedActor = true;
			return;
		}
		
		// Records objects that OnTriggerEnter missed, such as ones already overlapping; no
		// TriggerChanged is raised here.
		if (m_currentTriggeringObj != null && m_trackActors && m_actorsInside.IndexOf(m_currentTriggeringObj.gameObject) < 0)
		{
			m_actorsInside.Add(m_currentTriggeringObj.gameObject);
		}
	}
	
	protected virtual void OnTriggerExit(Collider other)
	{
		m_skippedActor = false;
		if (!ShouldTrigger(other, false))
		{
			IgnoreCollision(other);
			m_skippedActor = true;
			return;
		}
		
		// Only a listed object is removed, but the exit notification below is sent either way.
		if (m_currentTriggeringObj != null && m_trackActors)
		{
			int index = m_actorsInside.IndexOf(m_currentTriggeringObj.gameObject);
			if (index >= 0)
			{
				m_actorsInside.RemoveAt(index);	
			}
		}
		
		if (TriggerChanged != null)
		{
			CurrentDirection d = CurrentDirection.DirForward;
			BasicAnimation anim = m_currentTriggeringObj.GetComponent<BasicAnimation>();
			if (anim != null)
			{
				d = anim.CurDirection;
			}
			TriggerChanged(this, new TriggerArgs(m_currentTriggeringObj, false, d));
		}
	}
	
	protected void IgnoreCollision(Collider other)
	{
		// Uses the object's own collider property here, not m_collider.
		if (collider != null && other != null && gameObject.IsLive() && other.IsLive())
		{
		    Physics.IgnoreCollision(other, collider);
		}
	}
	
	/// <summary>
	/// Has the side effect of setting m_currentTriggeringObj, which the rest of the callback and
	/// the subclasses read.
	/// </summary>
	private bool IsValidTriggeringObject(Collider other)
	{
		if (other == null)
		{
			m_currentTriggeringObj = null;
			return false;
		}
		
		if (other.CompareTag("CanTrigger"))
		{
			m_currentTriggeringObj = other.transform;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Tests an arbitrary object with the tag and the mask only, without the tracked-actor shortcut
	/// and without changing m_currentTriggeringObj.
	/// </summary>
	public bool ShouldTrigger(GameObject obj)
	{
		if (!obj.CompareTag("CanTrigger"))
		{
			return false;
		}

		return DoesObjectSatisfyMask(obj.transform);
	}
	
	protected bool ShouldTrigger(Collider other, bool checkTracking)
	{
		if (!IsValidTriggeringObject(other))
		{
			return false;
		}
		
		if ( checkTracking && IsTrackedActor(other.gameObject))
		{
			return true;
		}
		
		bool satisfy = DoesObjectSatisfyMask(m_currentTriggeringObj);
		
		return satisfy;
	}
	
	protected bool DoesObjectSatisfyMask(Transform triggeringObj)
	{
		bool satisfy = DoesObjectSatisfyMask_Impl(triggeringObj);
		return satisfy;
	}
	
	protected bool DoesObjectSatisfyMask_Impl(Transform triggeringObj)
	{
		int mask = GetExclusiveActorTypeFromMask();
		// Anything short-circuits all other bits: it accepts any object except one on the
		// "AudioListener" layer.
		if (DoesMaskApply(mask, ActorType.Anything))
		{
			// Ignore the audio listener object, so it can be locked to the listener.
			return triggeringObj.gameObject.layer != LayerMask.NameToLayer("AudioListener");
		}
		
		// m_exclusiveToActor stays null until Update copies it, so before then Other matches
		// nothing.
		if (DoesMaskApply(mask, ActorType.Other) && triggeringObj == m_exclusiveToActor)
		{
			return true;
		}
		
		// The remaining bits are tried in order and the first match returns true; players are
		// matched by comparing transforms, after Unity's bool test skips a missing or destroyed
		// player, and AI kinds are matched by the presence of a component.
		if (DoesMaskApply(mask, ActorType.Girl))
		{
			GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);
			if ((girl) && triggeringObj == girl.transform)
			{
				return true;
			}
		}
		
		if (DoesMaskApply(mask, ActorType.Companion))
		{
			GameObject companion = PlayerManager.GetPlayer(ActorType.Companion);
			if ((companion) && triggeringObj == companion.transform)
			{
				return true;
			}
		}
		
        if (DoesMaskApply(mask, ActorType.LittlePeople))
        {
            LittlePeopleAI lpAI = triggeringObj.GetComponent<LittlePeopleAI>();
            if (lpAI != null)
            {
                return true;
            }
        }
		
        if (DoesMaskApply(mask, ActorType.Owl))
        {
            OwlAI owlAI = triggeringObj.GetComponent<OwlAI>();
            if (owlAI != null)
            {
                return true;
            }
        }
		
        if (DoesMaskApply(mask, ActorType.Rabbit))
        {
            RabbitAI rabbitAI = triggeringObj.GetComponent<RabbitAI>();
            if (rabbitAI != null)
            {
                return true;
            }
        }
		
        if (DoesMaskApply(mask, ActorType.PolarBear))
        {
            BearAI bearAI = triggeringObj.GetComponent<BearAI>();
            if (bearAI != null)
            {
                return true;
            }
        }

        if (DoesMaskApply(mask, ActorType.Manslayer))
        {
            ManslayerAI suitAI = triggeringObj.GetComponent<ManslayerAI>();
            if (suitAI != null)
            {
                return true;
            }
        }
		
		if (DoesMaskApply(mask, ActorType.AllPlayers))
		{
			PartnerAI partnerAI = triggeringObj.GetComponent<PartnerAI>();
			if (partnerAI != null)
			{
				return true;
			}
		}
		
		if (DoesMaskApply(mask, ActorType.AllPrey))
        {
            PreyAI preyAI = triggeringObj.GetComponent<PreyAI>();
            if (preyAI != null)
            {
                return true;
            }
        }
        
        if (DoesMaskApply(mask, ActorType.AllPredators))
        {
            PredatorAI predAI = triggeringObj.GetComponent<PredatorAI>();
            if (predAI != null)
            {
                return true;
            }
        }
		
        if (DoesMaskApply(mask, ActorType.AnyAI))
        {
            BaseAI AI = triggeringObj.GetComponent<BaseAI>();
            if (AI != null)
            {
                return true;
            }
        }
		
        if (DoesMaskApply(mask, ActorType.AudioListener))
        {
            AudioListener listener = triggeringObj.gameObject.GetComponent<AudioListener>();
            if (listener != null)
            {
                return true;
            }
        }
		
        if (DoesMaskApply(mask, ActorType.CurrentResponders))
        {
            // The non-generic GetComponent with typeof finds a component that implements the
            // interface.
            ISurfaceCurrentResponder responder = triggeringObj.gameObject.GetComponent(typeof(ISurfaceCurrentResponder)) as ISurfaceCurrentResponder;
			UnderwaterCurrentFollower followCurrent = triggeringObj.gameObject.GetComponent<UnderwaterCurrentFollower>();
            if (responder != null || followCurrent != null)
            {
                return true;
            }
        }
		
		if (DoesMaskApply(mask, ActorType.BuoyantObjects))
		{
			BuoyantObject buoyancy = triggeringObj.gameObject.GetComponent<BuoyantObject>();
			if (buoyancy != null)
			{
				return true;
			}
		}

		// Reached when no set bit matched, which includes a mask of 0.
		return false;
	}

	public bool IsObjectInside(GameObject obj)
	{
		// Same membership test as IsTrackedActor.
		if (m_trackActors && m_actorsInside != null && m_actorsInside.IndexOf(obj) >= 0)
		{
			return true;
		}
		
		return false;
	}

	public virtual float GetTraversalPercentage()
	{
		// Gives the fraction of the collider's world bounds width at the last triggering object's
		// x; with min.x 2, size.x 4 and x 3 it returns 0.25. The result is not clamped, so
		// positions outside give values below 0 or above 1.
		if (m_currentTriggeringObj != null && m_collider != null)
		{
			Bounds bnds = m_collider.bounds;
			return (m_currentTriggeringObj.position.x - bnds.min.x)/bnds.size.x;
		}
		
		return 0.0f;
	}

	public float GetTraversalPercentage(float xPos)
	{
		if (m_collider != null)
		{
			Bounds bnds = m_collider.bounds;
			// Same fraction for a given x; a zero-width bounds gives an infinite or NaN float
			// rather than an exception.
			return (xPos - bnds.min.x)/bnds.size.x;
		}
		
		return 0.0f;
	}
	
	public float GetVerticalTraversalPercentage(float yPos)
	{
		if (m_collider != null)
		{
			Bounds bnds = m_collider.bounds;
			// Vertical counterpart, measured from bounds min.y over size.y.
			return (yPos - bnds.min.y)/bnds.size.y;
		}
		
		return 0.0f;
	}

	public float GetPercentagePosition(float xPct)
	{
		if (m_collider != null)
		{
			Bounds bnds = m_collider.bounds;
			// Inverse of GetTraversalPercentage: with center.x 4 and size.x 4, an input of 0.25
			// gives 4 + (0.25 - 0.5) * 4 = 3.
			return bnds.center.x + (xPct - 0.5f)*bnds.size.x;
		}
		
		return 0.0f;
	}

	public Vector2 GetSize()
	{
		Vector2 result = Vector2.zero;
		if (m_collider != null)
		{
			// The Vector3 size converts to Vector2, dropping z.
			result = m_collider.bounds.size;
		}
		return result;
	}
	
	public Vector3 GetMinBound()
	{
		Vector3 result = Vector3.zero;
		if (m_collider != null)
		{
			result = m_collider.bounds.min;
		}
		return result;
	}
	
	public Vector3 GetMaxBound()
	{
		Vector3 result = Vector3.zero;
		if (m_collider != null)
		{
			result = m_collider.bounds.max;
		}
		return result;
	}
	
	public bool IsPointInside(Vector3 point)
	{
		if (m_collider == null)
		{
			return false;
		}
		// Treat trigger type like the internal colliders
		switch (m_shape)
		{
		case TriggerShape.Box:
			BoxCollider boxColl = m_collider as BoxCollider;
			// The center is the world position plus the collider's local center offset, and the
			// local size halved serves as the extents; the transform's rotation and scale are not
			// applied.
			return MathUtils.IntersectionTest.CheckPointInBoundingBox(point, transform.position + boxColl.center, boxColl.size * 0.5f);
			
		case TriggerShape.Sphere:
			SphereCollider sphereColl = m_collider as SphereCollider;
			return MathUtils.IntersectionTest.CheckPointInBoundingSphere(point, transform.position + sphereColl.center, sphereColl.radius);
			
		case TriggerShape.Capsule:
			CapsuleCollider capsuleColl = m_collider as CapsuleCollider;
			
            Vector3 extents1 = Vector3.zero;
            Vector3 extents2 = Vector3.zero;
            Vector3 point1 = transform.position + capsuleColl.center;
            // extent is the distance from the capsule center to each end sphere's center; height 3
            // and radius 0.5 give 1. Direction values 0, 1 and 2 select the X, Y and Z axes.
            float extent = capsuleColl.height * 0.5f - capsuleColl.radius;
            switch (capsuleColl.direction)
            {
                case 0:
                    extents1 = point1 + capsuleColl.transform.InverseTransformDirection(Vector3.right) * extent;
                    extents2 = point1 + capsuleColl.transform.InverseTransformDirection(-Vector3.right) * extent;
                    break;
                case 1:
                    extents1 = point1 + capsuleColl.transform.InverseTransformDirection(Vector3.up) * extent;
                    extents2 = point1 + capsuleColl.transform.InverseTransformDirection(Vector3.down) * extent;
                    break;
                case 2:
                    extents1 = point1 + capsuleColl.transform.InverseTransformDirection(Vector3.forward) * extent;
                    extents2 = point1 + capsuleColl.transform.InverseTransformDirection(-Vector3.forward) * extent;
                    break;
            }
			
			return MathUtils.IntersectionTest.CheckPointInBoundingCapsule(point, 
																		extents1, 
																		extents2, 
																		capsuleColl.radius);
		}
		// Reached for TriggerShape.None.
		return false;
	}
	
	public virtual void OnDrawGizmos()
	{
		if ((gameObject.collider == null))
		{
			return;
		}
		
		// Drawing in the transform's local space lets the collider's local center and size be used
		// directly; the matrix is reset at the end so that later gizmos are not affected.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = m_triggerColor;
		switch (m_shape)
		{
		case TriggerShape.Box:
			BoxCollider boxColl = gameObject.collider as BoxCollider;
			if ((boxColl))
			{
				Gizmos.DrawCube(boxColl.center, boxColl.size);
			}
			break;
		case TriggerShape.Sphere:
			SphereCollider sphereColl = gameObject.collider as SphereCollider;
			if ((sphereColl))
			{
				Gizmos.DrawSphere(sphereColl.center, sphereColl.radius);
			}
			break;
		case TriggerShape.Capsule:
			CapsuleCollider capsuleColl = gameObject.collider as CapsuleCollider;
			if ((capsuleColl))
			{
				// The capsule is drawn as two end spheres placed distFromMid on either side of the
				// center, joined by a box as long as the height minus the diameter; height 3 and
				// radius 0.5 give spheres 1 from the center and a box 2 long.
				float diameter = capsuleColl.radius*2.0f;
				float distFromMid = capsuleColl.height*0.5f - capsuleColl.radius;
				float fullLength = capsuleColl.height - diameter;
				switch (capsuleColl.direction)
				{
				case 0:
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(distFromMid, 0.0f, 0.0f), capsuleColl.radius);
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(-distFromMid, 0.0f, 0.0f), capsuleColl.radius);
					Gizmos.DrawCube(capsuleColl.center, new Vector3(fullLength, diameter, diameter));
					break;
				case 1:
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, distFromMid, 0.0f), capsuleColl.radius);
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, -distFromMid, 0.0f), capsuleColl.radius);
					Gizmos.DrawCube(capsuleColl.center, new Vector3(diameter, fullLength, diameter));
					break;
				case 2:
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, 0.0f, distFromMid), capsuleColl.radius);
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, 0.0f, -distFromMid), capsuleColl.radius);
					Gizmos.DrawCube(capsuleColl.center, new Vector3(diameter, diameter, fullLength));
					break;
				}
			}
			break;
		}
		Gizmos.matrix = Matrix4x4.identity;
	}
	
	public virtual void OnDrawGizmosSelected()
	{
		if ((gameObject.collider == null))
		{
			return;
		}
		
		Gizmos.matrix = transform.localToWorldMatrix;
		
		// Draws the same shapes as OnDrawGizmos, only in white instead of m_triggerColor.
		Color displayColor = Color.white;
		displayColor.a = 0.6f; // make it stand out on top of the other gizmos
		Gizmos.color = displayColor;
		switch (m_shape)
		{
		case TriggerShape.Box:
			BoxCollider boxColl = gameObject.collider as BoxCollider;
			if ((boxColl))
			{
				Gizmos.DrawCube(boxColl.center, boxColl.size);
			}
			break;
		case TriggerShape.Sphere:
			SphereCollider sphereColl = gameObject.collider as SphereCollider;
			if ((sphereColl))
			{
				Gizmos.DrawSphere(sphereColl.center, sphereColl.radius);
			}
			break;
		case TriggerShape.Capsule:
			CapsuleCollider capsuleColl = gameObject.collider as CapsuleCollider;
			if ((capsuleColl))
			{
				float diameter = capsuleColl.radius*2.0f;
				float distFromMid = capsuleColl.height*0.5f - capsuleColl.radius;
				float fullLength = capsuleColl.height - diameter;
				switch (capsuleColl.direction)
				{
				case 0:
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(distFromMid, 0.0f, 0.0f), capsuleColl.radius);
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(-distFromMid, 0.0f, 0.0f), capsuleColl.radius);
					Gizmos.DrawCube(capsuleColl.center, new Vector3(fullLength, diameter, diameter));
					break;
				case 1:
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, distFromMid, 0.0f), capsuleColl.radius);
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, -distFromMid, 0.0f), capsuleColl.radius);
					Gizmos.DrawCube(capsuleColl.center, new Vector3(diameter, fullLength, diameter));
					break;
				case 2:
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, 0.0f, distFromMid), capsuleColl.radius);
					Gizmos.DrawSphere(capsuleColl.center - new Vector3(0.0f, 0.0f, -distFromMid), capsuleColl.radius);
					Gizmos.DrawCube(capsuleColl.center, new Vector3(diameter, diameter, fullLength));
					break;
				}
			}
			break;
		}
		Gizmos.matrix = Matrix4x4.identity;
	}

	
	/// <summary>
	/// Restores the Other reference from its UUID. It first records a UUID for a reference that
	/// lacks one. Then, if the reference is null or force is set, it looks the object up. The
	/// reference is left unchanged when no object is found, or when that object's UniqueObject is
	/// being deleted or is an original reference.
	/// </summary>
	public virtual void CheckUpdatedReference(bool force = false)
	{
		// If we have something to update, but we have not called "InitUUIDMapping" yet, then call it now...
		if ( m_otherExclusiveToActor != null && string.IsNullOrEmpty(m_otherExclusiveToActorUuid))
            InitUUIDMapping();
			
		if (m_otherExclusiveToActor == null || force)
		{
			if (!string.IsNullOrEmpty(m_otherExclusiveToActorUuid))
			{
				GameObject go = RestoreSupport.GetUniqueGameObject(m_otherExclusiveToActorUuid);
				if ( go != null)
				{
					UniqueObject uo = go.GetComponent<UniqueObject>();
					if( uo.IsDeleting )	
						return;
					
					// Don't be referencing or cloning original objects, only the spawned ones...
					if( uo.IsOriginalReference )
						return;

					m_otherExclusiveToActor = go.transform;
				}
			}
		}
    }


	/// <summary>
	/// Makes sure the referenced object has a UniqueObject with a UUID, adding the component and
	/// generating the UUID when they are missing, then stores that UUID in the serialized field.
	/// </summary>
	protected void InitUUIDMapping()
	{
		if(m_otherExclusiveToActor != null)
		{
			UniqueObject uo = m_otherExclusiveToActor.GetComponent<UniqueObject>();
			if(uo == null)
			{
				uo = m_otherExclusiveToActor.gameObject.AddComponent<UniqueObject>();
			}

			if(string.IsNullOrEmpty(uo.UUID))
				uo.GenerateUUID();

			m_otherExclusiveToActorUuid = uo.UUID;
		}
	}
	
}
