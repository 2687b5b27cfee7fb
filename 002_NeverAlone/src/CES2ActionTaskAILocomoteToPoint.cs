using UnityEngine;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////
// Locomotes the assigned AI to a specific point.
///////////////////////////////////////////////////////////////
public class CES2ActionTaskAILocomoteToPoint : CESActionTask
{
	// Used as the AI subject if the subject type is set to CESSubjectType.Other.
	public BaseAI m_otherLocomoteSubject;
	// The Transform of our destination.
	public Transform m_locomoteDestination;
	// Should we continue to update our path so long as we have not reached our destination?
	public bool m_updateLocomotion;
	// The amount of time we wait before updating our path.
	public float m_updateLocomoteFreq = 1.0f;
	
	// Private
	private BaseAI m_theSubject;
	private Timer m_updateTimer;
	
	//////////////////////////////
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.LocomoteToPoint;
	}
	
	//////////////////////////////
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_locomote.png";
	}
	
	////////////////////////////////////////////
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.LocomoteToPoint);
	}
	
	//////////////////////////////////////////////////////////////////////////////////
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// Mappings are validated and re-assigned before being listed, so the reference list holds
		// the resolved objects.
		m_otherLocomoteSubject = theObject.ValidateCESMapping<BaseAI>("m_otherLocomoteSubject", m_otherLocomoteSubject);
		if(m_otherLocomoteSubject)
			referenceList.Add(new CESReferenceObject(m_otherLocomoteSubject.gameObject, CESObjectType.Action));
		
		m_locomoteDestination = theObject.ValidateCESMapping<Transform>("m_locomoteDestination", m_locomoteDestination);
		if(m_locomoteDestination)
			referenceList.Add(new CESReferenceObject(m_locomoteDestination.gameObject, CESObjectType.Action));
	}
	
	//////////////////////////////////////
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		// If named AI object is the subject, use that. Otherwise, just find the AI object on our player.
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherLocomoteSubject;
		}
		else
		{
			var subj = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(subj)
				m_theSubject = subj.GetComponent<BaseAI>();
		}
		
		// Subscribe to our AI's destination reached event.
		if(m_theSubject)
			m_theSubject.DestinationReached += new BaseAI.DestinationHandler(OnPointReached);
		
		// Create our timer.
		m_updateTimer = new Timer();
	}
	
	/////////////////////////
	public override void Term()
	{
		base.Term();
		
		// Unsubscribe from AI destination reached event.
		if(m_theSubject)
			m_theSubject.DestinationReached -= new BaseAI.DestinationHandler(OnPointReached);
	}
	
	/////////////////////////////
	public override void DoWork()
	{
		// Ensure we have an AI.
		if(!m_theSubject)
			return;
		
		// Ensure we have a destination.
		if(m_locomoteDestination == null)
			return;
		
		// Halt-n-Start the stupid thing...move to given point.
		m_theSubject.MoveToPointCES(m_parent.System, m_locomoteDestination.position);
		// The timer starts with the first move so re-pathing in DoUpdate waits a full interval.
		m_updateTimer.StartTiming();
	}
	
	/////////////////////////////
	public override void DoUpdate()
	{
		base.DoUpdate();
		
		// If we're not activated, or we don't want to update our destination, bail.
		if(m_parent.ActionCompleted) return;
		// Re-pathing assumes a subject and destination; DoWork's null checks do not guard this
		// path.
		if(m_updateLocomotion == false) return;
		
		// We want to update our path and we're not already timing, start the timer.
		if(m_updateTimer.IsRunElapsed(m_updateLocomoteFreq))
		{
			// The timer restarts before re-issuing, so with a frequency of 1.0 the path is
			// refreshed about once per second.
			m_updateTimer.StartTiming();	// Reset our timer
			m_theSubject.MoveToPointCES(m_parent.System, m_locomoteDestination.position);
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////
	private void OnPointReached(BaseAI aiObject, DestinationArgs args)
	{
		// The event is shared by all listeners, so only this action's own active subject may
		// complete it.
		if(m_parent.IsSystemActive == false) return;
		if(m_parent.IsActivated == false) return;
		if(aiObject != m_theSubject) return;
		
		// Our AI reached his destination.
		m_parent.ActionCompleted = true;
	}
	
	//////////////////////////
	public override void OnInterrupt()
	{
		// Interrupting stops the AI in place and counts as completion.
		if(m_theSubject) m_theSubject.StopMoving();
		m_parent.ActionCompleted = true;
	}
}
