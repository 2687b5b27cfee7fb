/*
 * Condition task that reports whether a chosen AI actor is in a given state. Init picks the
 * subject once: the mapped actor when the parent's subject type is Other, otherwise the BaseAI on
 * the matching player. CheckConditions then writes the parent's ConditionSatisfied by asking that
 * subject about m_AIStateID.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskAIState : CESConditionTask
{
	public BaseAI m_otherAIStateActor;
	public int m_AIStateID;
	public string m_AIStateName;

	private BaseAI m_theSubject;

	public CES2ConditionTaskAIState() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.AIState;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_aistate.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.AIState);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// The validated mapping replaces the serialized field before it is registered, so the
		// reference list holds the mapped actor.
		m_otherAIStateActor = theObject.ValidateCESMapping<BaseAI>("m_otherAIStateActor", m_otherAIStateActor);
		if(m_otherAIStateActor)
		{
			referenceList.Add(new CESReferenceObject(m_otherAIStateActor.gameObject, CESObjectType.Condition));
		}
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherAIStateActor;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player)
				m_theSubject = player.GetComponent<BaseAI>();
		}
	}

	public override void CheckConditions()
	{
		// A missing subject, from an unmapped actor or a player without BaseAI, makes the
		// condition false instead of throwing.
		if (m_theSubject == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}
		// Only the numeric ID takes part in the test; m_AIStateName is not read here.
		m_parent.ConditionSatisfied = m_theSubject.IsInState(m_AIStateID);
	}
}
