/*
 * Condition task that passes while an ActorController subject's Bypass flag is set. The subject is
 * the mapped controller for an Other subject type, and otherwise the ActorController component on
 * the player the parent's subject type names.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskBypassCharCtrl : CESConditionTask
{
	public ActorController m_otherActorController;
	
	private ActorController m_theSubject;

	public CES2ConditionTaskBypassCharCtrl() { }

	public override CESConditionTask.ConditionTaskType GetTaskType() { return ConditionTaskType.BypassCharacterController; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_charctrl_bypass.png"; }
	public static string GetCategorizedType() { return CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.BypassCharacterController); }

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// The mapping is validated before it is registered, so the reference list holds the mapped
		// controller.
		m_otherActorController = theObject.ValidateCESMapping<ActorController>("m_otherActorController", m_otherActorController);
		if(m_otherActorController)
			referenceList.Add(new CESReferenceObject(m_otherActorController.gameObject, CESObjectType.Condition));
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherActorController;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player)
				m_theSubject = player.GetComponent<ActorController>();
		}
	}

	public override void CheckConditions()
	{
		// A missing subject, from an unmapped controller or a player without an ActorController,
		// fails the condition.
		if (m_theSubject == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}
		m_parent.ConditionSatisfied = m_theSubject.Bypass;
	}
}
