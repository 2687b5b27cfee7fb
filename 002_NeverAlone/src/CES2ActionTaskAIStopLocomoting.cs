using UnityEngine;
using System.Collections.Generic;

/////////////////////////////////////////////////////
// Stops the AI object from locomoting.
/////////////////////////////////////////////////////
public class CES2ActionTaskAIStopLocomoting : CESActionTask
{
	// Used as the AI subject if the subject type is set to CESSubjectType.Other.
	public BaseAI m_otherLocomoteSubject;
	
	// Private
	private BaseAI m_theSubject;
	
	//////////////////////////////
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.StopLocomoting;
	}
	
	//////////////////////////////
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_stop.png";
	}
	
	////////////////////////////////////////////
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.StopLocomoting);
	}
	
	//////////////////////////////////////////////////////////////////////////////////
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherLocomoteSubject = theObject.ValidateCESMapping<BaseAI>("m_otherLocomoteSubject", m_otherLocomoteSubject);
		if(m_otherLocomoteSubject)
			referenceList.Add(new CESReferenceObject(m_otherLocomoteSubject.gameObject, CESObjectType.Action));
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
	}
	
	/////////////////////////////
	public override void DoWork()
	{
		// Ensure we have an AI.
		if(!m_theSubject)
			return;
		
		// Stop the AI where it is.
		m_theSubject.StopMoving();
		// Completion is set only when a subject exists; otherwise the action stays incomplete.
		m_parent.ActionCompleted = true;
	}
}
