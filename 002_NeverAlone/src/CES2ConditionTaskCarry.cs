/*
 * Condition task that is true while a LiftCarryBehavior subject is active and holding an
 * interactive object, or holding the specific object named by m_liftCarriedObject. Init resolves
 * the subject as Other or as a player, and CheckConditions reads its state on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskCarry : CESConditionTask
{
	public LiftCarryBehavior m_otherLiftCarrySubject;
	public GameObject m_liftCarriedObject;

	private LiftCarryBehavior m_theSubject;

	public CES2ConditionTaskCarry() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.Carrying;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_carry.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Carrying);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// Only the carried object goes through validation and registration;
		// m_otherLiftCarrySubject is used as serialized.
		m_liftCarriedObject = theObject.ValidateCESMapping("m_liftCarriedObject", m_liftCarriedObject);
		if(m_liftCarriedObject)
			referenceList.Add(new CESReferenceObject(m_liftCarriedObject, CESObjectType.Condition));
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherLiftCarrySubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player)
				m_theSubject = player.GetComponent<LiftCarryBehavior>();
		}
	}

	public override void CheckConditions()
	{
		if (m_theSubject == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		// Examples: carrying anything with no target object gives true; carrying an object other
		// than the target gives false; not active gives false.
		if (m_theSubject.IsActive && m_theSubject.InteractiveObject != null)
		{
			// If we're not looking for a specific object, then carrying anything is okay
			m_parent.ConditionSatisfied = m_liftCarriedObject == null || m_theSubject.InteractiveObject == m_liftCarriedObject;
		}
		else
		{
			m_parent.ConditionSatisfied = false;
		}
	}
}
