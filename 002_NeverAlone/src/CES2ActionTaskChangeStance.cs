/*
 * Requests a stance change on a character's animation component. Init resolves the subject: the
 * assigned character when the subject type is Other, otherwise the matching player's
 * CharacterAnimBase. DoWork raises the Stance animation flag when the current stance differs from
 * m_desiredStance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Change Stance task.
/// </summary>
public class CES2ActionTaskChangeStance : CESActionTask
{
	public CharacterAnimBase				m_otherStanceSubject;
	public CharacterStance					m_desiredStance;
	
	private CharacterAnimBase				m_theSubject;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.ChangeStance;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_stance.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ChangeStance);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherStanceSubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherStanceSubject", m_otherStanceSubject);
		if (m_otherStanceSubject != null)
			referenceList.Add(new CESReferenceObject(m_otherStanceSubject.gameObject, CESObjectType.Action));
	}
	
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherStanceSubject;
		}
		else
		{
			GameObject subjectObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(subjectObject)
			{
				m_theSubject = subjectObject.GetComponent<CharacterAnimBase>();			
			}
		}
	}
	
	public override void DoWork()
	{
		if(!m_theSubject)
		{
			return;
		}

		// Only the flag is set; m_desiredStance is used just as the value to compare against. If
		// the subject already has that stance, nothing is sent, but the action still completes.
		if(m_theSubject.CurrentStance != m_desiredStance)
		{
			m_theSubject.SetAnimFlag("Stance", true);
		}
		
		m_parent.ActionCompleted = true;
	}
}
