/*
 * Condition task that is true while an ActivateBehavior subject is active and interacting with an
 * object, or with one specific object. Init resolves the subject with the same Other-versus-player
 * split as the other condition tasks. CheckConditions reads IsActive and InteractiveObject afresh
 * on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskActivating : CESConditionTask
{
	public ActivateBehavior m_otherActivateSubject;
	public GameObject m_activatedObject;

	private ActivateBehavior m_theSubject;

	public CES2ConditionTaskActivating() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.Activating;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_activation.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Activating);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// Both mapped fields are validated and registered on their own; either one may be null,
		// and a null one is simply left off the list.
		m_otherActivateSubject = theObject.ValidateCESMapping<ActivateBehavior>("m_otherActivateSubject", m_otherActivateSubject);
		if(m_otherActivateSubject)
		{
			referenceList.Add(new CESReferenceObject(m_otherActivateSubject.gameObject, CESObjectType.Condition));
		}

		m_activatedObject = theObject.ValidateCESMapping("m_activatedObject", m_activatedObject);
		if(m_activatedObject)
		{
			referenceList.Add(new CESReferenceObject(m_activatedObject, CESObjectType.Condition));
		}
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		// For a player subject, the component lookup leaves m_theSubject null if the player has no
		// ActivateBehavior; CheckConditions handles that case.
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherActivateSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player)
				m_theSubject = player.GetComponent<ActivateBehavior>();
		}
	}

	public override void CheckConditions()
	{
		if (m_theSubject == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		// Both tests are needed, because being active without an interactive object gives false.
		// For example, if the subject is active on a lever and m_activatedObject is null, the
		// result is true; if m_activatedObject names a different object, the result is false.
		if (m_theSubject.IsActive && m_theSubject.InteractiveObject != null)
		{
			// If we're not looking for a specific object, any activation is okay
			m_parent.ConditionSatisfied = m_activatedObject == null || m_theSubject.InteractiveObject == m_activatedObject;
		}
		else
		{
			m_parent.ConditionSatisfied = false;
		}
	}
}
