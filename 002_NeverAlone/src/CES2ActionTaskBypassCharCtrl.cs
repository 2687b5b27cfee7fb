/*
 * Sets the bypass and gravity flags on an ActorController in one step. Init finds the controller:
 * the designer-assigned one for Other, otherwise the player's. DoWork writes both flags and
 * completes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskBypassCharCtrl : CESActionTask
{
	public ActorController m_otherActorController;
	public bool m_bypass;
	public bool m_useGravity;
	
	private ActorController m_theSubject;

	public override ActionTaskType GetTaskType () { return ActionTaskType.BypassCharacterController; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_charctrl_bypass.png"; }

	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.BypassCharacterController); }

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherActorController = theObject.ValidateCESMapping<ActorController>("m_otherActorController", m_otherActorController);
		if (m_otherActorController)
		{
			referenceList.Add(new CESReferenceObject(m_otherActorController.gameObject, CESObjectType.Action));
		}
	}
	
	public override void Init (CES2Action parent)
	{
		base.Init(parent);
		
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherActorController;
		}
		else
		{
			GameObject go = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (go)
			{
				m_theSubject = go.GetComponent<ActorController>();
			}
		}
	}
	
	public override void DoWork ()
	{
		// Without a controller, DoWork returns before completion is flagged.
		if (m_theSubject == null)
		{
			return;
		}
		
		// Both flags are always written together, so a task that is only meant to bypass also sets
		// UseGravity from m_useGravity.
		m_theSubject.Bypass = m_bypass;
		m_theSubject.UseGravity = m_useGravity;
		m_parent.ActionCompleted = true;
	}
}
