/*
 * Sends an AI to a state given by number. Init resolves the subject once: the inspector-assigned
 * actor when the parent's subject type is Other, otherwise the BaseAI on the matching player.
 * DoWork then calls GotoState with m_changeAIStateID.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Change AI State task.
/// </summary>
public class CES2ActionTaskChangeAIState : CESActionTask
{
	public BaseAI							m_otherChangeAIStateActor;
	public int								m_changeAIStateID;
	public string							m_changeAIStateName;
	
	private BaseAI							m_theSubject;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.ChangeAIState;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_aistate.png";
	}
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ChangeAIState);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherChangeAIStateActor = theObject.ValidateCESMapping<BaseAI>("m_otherChangeAIStateActor", m_otherChangeAIStateActor);
		if (m_otherChangeAIStateActor != null)
			referenceList.Add(new CESReferenceObject(m_otherChangeAIStateActor.gameObject, CESObjectType.Action));
	}
	
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		// The subject is fixed here, so a player that appears after Init is not picked up.
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherChangeAIStateActor;
		}
		else
		{
			GameObject subjectObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(subjectObject)
			{
				m_theSubject = subjectObject.GetComponent<BaseAI>();			
			}
		}
	}
	
	public override void DoWork()
	{
		// Without a subject, the action is not marked complete.
		if(m_theSubject != null)
		{
			m_theSubject.GotoState(m_changeAIStateID);
			m_parent.ActionCompleted = true;
		}
	}
}
