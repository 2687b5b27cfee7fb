/*
 * Tracks the interactive objects the actor is near, picks the closest one it may use and hands it
 * to the behavior component for that interaction type. Objects enter and leave the candidate list
 * through AddTriggeringObject and RemoveTriggeringObject. An interact request in Update, or a held
 * button reported through UpdateTriggeringObject, runs BeginInteraction. That filters candidates
 * with CanInteract, sorts them with ClosestObj, stores the nearest as pending and asks the anim
 * controller for Interaction usage. A later Update that sees the usage granted calls
 * DoInteraction, which enables the behavior and calls Begin; EndInteraction disables it again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ActorInteraction : MonoBehaviour
{
	/// <summary>
	/// Indexed by the trigger's interaction type cast to int, so a behavior's position in this list
	/// decides which interaction type it serves.
	/// </summary>
	List<InteractiveBehavior> m_behaviors;
    InteractiveBehavior m_activeBehavior;
    CharacterAnimBase m_animCtrl;
	ActorController m_charCtrl;

    GameObject m_currentInteractiveObj;
    /// <summary>
    /// Chosen by BeginInteraction but only started once the anim controller grants Interaction
    /// usage.
    /// </summary>
    GameObject m_pendingInteractiveObj;

    GameObject m_interactionTransform;

    /// <summary>
    /// Candidate objects reported by triggers; duplicates are refused in AddTriggeringObject.
    /// </summary>
    List<GameObject> m_activeInteractiveObjs = new List<GameObject>();

	void Start ()
	{
        m_animCtrl = GetComponent<CharacterAnimBase>();
        m_charCtrl = GetComponent<ActorController>();
		
        m_activeInteractiveObjs.Clear();

		m_behaviors = new List<InteractiveBehavior>();

		// GetComponent returns null for a missing component, which keeps the index positions
		// intact; callers check the entry before using it.
		m_behaviors.Add(GetComponent<ActivateBehavior>());
        m_behaviors.Add(GetComponent<PushPullBehavior>());
        m_behaviors.Add(GetComponent<LiftCarryBehavior>());
		m_behaviors.Add(GetComponent<ScrubbedAnimBehavior>());
		m_behaviors.Add(GetComponent<CollectibleBehavior>());
		m_behaviors.Add(GetComponent<DigBehavior>());
		m_behaviors.Add(GetComponent<ConsumableBehavior>());
	    m_behaviors.Add(GetComponent<WindGrabBehavior>());
    }

    void Update()
    {
        if (m_animCtrl == null)
            return;

        if (m_animCtrl.InputProxy == null)
        {
            return;
        }

	    // Update any interactions given permission by the anim controller
        if(m_animCtrl.InputProxy.IsInteractGranted(InteractUsage.Interaction))
        {
            // Granting happens a frame or more after BeginInteraction asked for it, so the object
            // is kept here between frames.
            if (m_pendingInteractiveObj != null)
            {
                DoInteraction(m_pendingInteractiveObj);
            }
        }

		// Clear the interaction usage 
		m_animCtrl.SetInteractUsage(InteractUsage.Interaction, false);

        //record interaction request
		if (m_activeBehavior == null && m_animCtrl.InputProxy != null && m_animCtrl.InputProxy.IsInteractRequested())
		{
			// Only asked for while no behavior is running, so a running interaction is never
			// replaced by a new request.
			BeginInteraction(false);
		}
    }

    public void ClearPendingInteraction()
    {
        m_pendingInteractiveObj = null;
    }

    private void BeginInteraction(bool onButtonHold)
    {
        // Cleared first, so an early return or an empty result leaves nothing pending.
        m_pendingInteractiveObj = null;

		if (m_animCtrl == null || !m_animCtrl.IsInteractible)
		{
			return;
		}

		if(NumInteractiveObjects > 0)
		{
			//find all valid interactions, then sort to find the one that's closest to us
			List<GameObject> validObjs = new List<GameObject>();

		    for (int i = 0; i < NumInteractiveObjects; i++)
		    {
                GameObject interactiveObjInstance = m_activeInteractiveObjs[i];

                if (interactiveObjInstance == null)
                    continue;

                InteractionTrigger trigger = interactiveObjInstance.GetComponentInChildren<InteractionTrigger>();
                if (CanInteract(trigger))
                {
			        validObjs.Add(interactiveObjInstance);
                }
		    }
			
			//sort by closest
			if(validObjs.Count > 0)
			{
				ClosestObj comparer = new ClosestObj();
				comparer.CompareActor = this.gameObject;
				
				// Sorting puts the nearest valid object first; ties within floating-point
				// tolerance keep no defined order.
				validObjs.Sort(comparer);

                // When started by a held button, the nearest object's behavior can refuse, and
                // then no farther object is tried instead.
                InteractiveBehavior testBehavior = m_behaviors[(int)validObjs.First().GetComponentInChildren<InteractionTrigger>().m_interactionType];
                if (testBehavior != null)
                {
                    if (onButtonHold == true && testBehavior.m_buttonHoldCanInitiate == false)
                    {
                        return;
                    }
                }

                m_pendingInteractiveObj = validObjs.First();

                // Only a request; DoInteraction runs on a later Update when the anim controller
                // grants it.
                m_animCtrl.SetInteractUsage(InteractUsage.Interaction, true);
			}
		}
    }

    /// <summary>
    /// Rejects a null trigger, an actor that is turning, on or near a ledge, jumping or falling, a
    /// point out of range, a point below the actor, or a point the actor is not facing when facing
    /// is required.
    /// </summary>
    public bool CanInteract(InteractionTrigger trigger)
    {
        //We'll only initate interaction if...
        //We are not turning, ledge hanging or grabbing onto or ledge moving, or jumping
        //We are withing the interactive objects max area (ie we're close enough to it)
        //We are facing the objects centerincharacter

        if (trigger == null)
            return false;

        if (m_animCtrl.DoingTurn || 
			m_animCtrl.IsInLedgeStates() || 
			m_animCtrl.IsLedgeBrinking ||
			m_animCtrl.IsJumping || 
			m_animCtrl.IsFalling)
        {
            return false;
        }
        
        Vector3 interactPoint = trigger.GetInteractiveCenterPoint();
        Vector3 directionToPoint = interactPoint - (m_charCtrl != null ? m_charCtrl.CapsuleCenterPoint : transform.position);

        //first check boxcollider
        BoxCollider box = trigger.gameObject.GetComponent<BoxCollider>();
        if (box)
        {
            float sqrDistToPoint = directionToPoint.sqrMagnitude;
			// The box size is scaled to world units and its squared diagonal is the limit; a 2 by
			// 2 by 1 box at unit scale gives 9, so the point must lie within 3 units.
			Vector3 boxSize = Vector3.Scale(box.size, trigger.transform.lossyScale);
            float sqrMaxSize = (boxSize).sqrMagnitude;
            if (sqrDistToPoint > sqrMaxSize)
            {
                //point is further out than distnace. ignore
                return false;
            }
        }

        //check to see if the point is below us, we'll ignore it if it is
        Vector3 diffY = interactPoint - transform.position;
        // Uses the transform position, not the capsule center, so a point level with the actor's
        // origin still passes.
        if (diffY.y < 0)
        {
            return false;
        }

        float dotTest = Vector3.Dot(directionToPoint.normalized, transform.forward);
        // The && binds first: passes if facing is not required, or if the point is in front at all
        // and close interaction is allowed, or if the cosine to forward exceeds 0.3, roughly 73
        // degrees either side.
        if (!trigger.m_facingRequired || (dotTest > 0 && trigger.m_allowInteractWhenClose || dotTest > 0.3f))
        {
            return true;
        }
        return false;
    }

    [Obsolete("Use Look At Points instead")]
    public void SetNewInteractionPoint(GameObject character, Vector3 target )
    {
        if (m_interactionTransform == null)
        {
            LookAheadPoint lap = FindObjectOfType(typeof(LookAheadPoint)) as LookAheadPoint;
            if(lap != null)
            {
				m_interactionTransform = lap.gameObject;
            }
        }
    }

    /// <summary>
    /// Disabling the behavior lets UpdateTriggeringObject and Update start a new interaction.
    /// </summary>
    public void EndInteraction()
    {
        m_currentInteractiveObj = null;
        if (m_activeBehavior != null)
        {
            m_activeBehavior.enabled = false;
            m_activeBehavior = null;
        }
    }


	public int NumInteractiveObjects
	{
		get
		{
			return m_activeInteractiveObjs.Count;
		}
	}

	public GameObject CurrentInteractiveObject
	{
		get
		{
			return m_currentInteractiveObj;
		}
	}


    public void AddTriggeringObject(GameObject triggerObj)
    {
        if (triggerObj == null)
            return;

        if (m_activeInteractiveObjs.Contains(triggerObj) == true)
            return;

        m_activeInteractiveObjs.Add(triggerObj);

        // The event fires only when an object was actually added.
        GameEventManager.Instance.FireEvent(GameEvent.ActorInteractiveObjectsUpdated, this.gameObject, null);
    }

	public void UpdateTriggeringObject(GameObject triggerObj, InteractionTrigger trigger)
	{
		// Ignored while an interaction is running, while there is no trigger, or while the
		// behavior for this trigger's type is already enabled.
		if(m_currentInteractiveObj)
		{
			return;
		}

		if (trigger == null)
		{
			return;
		}

		if (m_behaviors[(int)trigger.m_interactionType] && m_behaviors[(int)trigger.m_interactionType].enabled)
		{
			return;
		}

		bool canInteract = CanInteract(trigger);
		if(m_activeBehavior == null && canInteract)
		{
			if (m_animCtrl.InputProxy != null)
			{
				if (m_animCtrl.InputProxy.IsInteractHeld())
				{
					// Passing true lets BeginInteraction abandon the attempt when the nearest
					// object's behavior cannot be started by a held button.
					BeginInteraction(true);
				}
			}
		}
	}

    public void RemoveTriggeringObject(GameObject triggerObj)
    {
        // The event fires only if the object was in the list, yet the IK point is still switched
        // off below whenever it has a trigger.
        if (m_activeInteractiveObjs.Remove(triggerObj) == true)
        {
            GameEventManager.Instance.FireEvent(GameEvent.ActorInteractiveObjectsUpdated, this.gameObject, null);
        }

        InteractionTrigger trigger = triggerObj.GetComponentInChildren<InteractionTrigger>();
        if (!trigger)
        {
            return;
        }

        GirlAnimController animController = m_animCtrl.gameObject.GetComponent<GirlAnimController>();
        if (animController)
        {
            animController.IKInterestPoint = false;
        }
    }

    public bool IsInteracting()
    {
        return m_activeBehavior != null;
    }

    /// <summary>
    /// Skips the permission step and starts the interaction at once, even for an object not in the
    /// candidate list.
    /// </summary>
    public void ForceInteraction(GameObject interactiveObj)
    {
		DoInteraction(interactiveObj);
    }

    void DoInteraction(GameObject interactiveObj)
    {
        m_currentInteractiveObj = interactiveObj;

        InteractionTrigger trigger = m_currentInteractiveObj.GetComponentInChildren<InteractionTrigger>();
        if (!trigger)
        {
            return;
        }

        // The behavior is enabled before Begin; if Begin returns false, the interaction is ended
        // again.
        m_activeBehavior = m_behaviors[(int)trigger.m_interactionType];
        if (m_activeBehavior)
        {
            m_activeBehavior.enabled = true;
            // A refused Begin undoes the enabling and clears the current object through
            // EndInteraction.
            if (!m_activeBehavior.Begin(m_currentInteractiveObj, trigger))
            {
                EndInteraction();
                return;
            }

			// Turn off the IK points when interacting with anything - it's not pretty!
			GirlAnimController animController = m_animCtrl.gameObject.GetComponent<GirlAnimController>();
				if(animController != null)
				{
					animController.IKInterestPoint = false;
				}

		}
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        if (NumInteractiveObjects > 0)
        {
            Gizmos.DrawRay(transform.position, transform.forward * 2.0f);
        }
    }
}
