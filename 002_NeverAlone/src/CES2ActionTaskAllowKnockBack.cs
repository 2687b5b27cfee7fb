/*
 * Sets whether a character can be knocked back. Init resolves the subject from the mapped
 * m_otherKnockBackSubject for the Other subject type, or from the player's CharacterAnimBase
 * otherwise. DoWork applies m_allowKnockBack and completes the parent action in one call.
 */
using UnityEngine;

using System.Collections.Generic;


public class CES2ActionTaskAllowKnockBack : CESActionTask
{
	public CharacterAnimBase	m_otherKnockBackSubject;
	public bool				m_allowKnockBack = false;

	private CharacterAnimBase	m_theSubject = null;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AllowKnockBack; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_knockback.png"; }
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowKnockBack);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// Re-validates the mapped subject and adds its GameObject to the reference list only when
		// it resolves.
		this.m_otherKnockBackSubject = theObject.ValidateCESMapping<CharacterAnimBase>( "m_otherKnockBackSubject", this.m_otherKnockBackSubject);
		if (this.m_otherKnockBackSubject)
		{
			referenceList.Add( new CESReferenceObject( this.m_otherKnockBackSubject.gameObject, CESObjectType.Action) );
		}	
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			this.m_theSubject = this.m_otherKnockBackSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				this.m_theSubject = player.GetComponent<CharacterAnimBase>();
			}
		}
	}
	
	public override void DoWork()
	{
		// With no resolved subject, the action is left incomplete rather than failing.
		if (this.m_theSubject == null)
		{
			return;
		}

		this.m_theSubject.AllowKnockBack = this.m_allowKnockBack;
		this.m_parent.ActionCompleted = true;
	}
}
