/*
 * Condition task that is true when a BasicAnimation subject's current state has the hash of
 * m_animStateName, or, optionally, when the state it is moving into does. Init resolves the
 * subject as Other or as a player. CheckConditions hashes the name with Animator.StringToHash on
 * each call and compares the result with CurrentStateHash and NextStateHash.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskAnimationState : CESConditionTask
{
	public BasicAnimation m_otherAnimStateSubject;
	public string m_animStateName;
	public int m_animStateIdx;
	/// <summary>
	/// When true, a transition already under way into the named state counts as being in it.
	/// </summary>
	public bool m_animStateUseTrans = true;

	private BasicAnimation m_theSubject;

	public CES2ConditionTaskAnimationState() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.AnimationState;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_animstate.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.AnimationState);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherAnimStateSubject = theObject.ValidateCESMapping<BasicAnimation>("m_otherAnimStateSubject", m_otherAnimStateSubject);
		if(m_otherAnimStateSubject)
			referenceList.Add(new CESReferenceObject(m_otherAnimStateSubject.gameObject, CESObjectType.Condition));
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherAnimStateSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player)
				m_theSubject = player.GetComponent<BasicAnimation>();
		}
	}

	public override void CheckConditions()
	{
		if(m_theSubject == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		// The comparison uses the hashed name only; m_animStateIdx is not read here.
		bool currentStateCheck = (m_theSubject.CurrentStateHash == Animator.StringToHash(m_animStateName));

		bool transitionStateCheck = false;
		if(m_animStateUseTrans)
			transitionStateCheck = (m_theSubject.NextStateHash == Animator.StringToHash(m_animStateName));

		// Example: current state A, next state B, and a name of B. This passes with
		// m_animStateUseTrans true and fails with it false.
		m_parent.ConditionSatisfied = currentStateCheck || transitionStateCheck;
	}
}
