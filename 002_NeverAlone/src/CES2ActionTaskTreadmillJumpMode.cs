/*
 * Turns treadmill jump mode on or off on a CharacterAnimBase, which Init takes either from a
 * mapped object or from the player matching the parent's subject type. DoWork applies the mode and
 * completes in one step.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Enter player into running man jump mode.
/// </summary>
public class CES2ActionTaskTreadmillJumpMode : CESActionTask
{
	public	CharacterAnimBase	m_otherTreadmillSubject;
	public	bool				m_enter 						= true;

	private	CharacterAnimBase	m_theSubject;


	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.TreadmillJumpMode;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_treadmill.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" 
			+ CES2Action.GetTaskTypeName(ActionTaskType.TreadmillJumpMode);
	}

    /// <summary>
    /// Validates the mapped subject and lists its GameObject as a reference of the action; nothing
    /// is added when the mapping is empty.
    /// </summary>
    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_otherTreadmillSubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherTreadmillSubject", m_otherTreadmillSubject);
        if (m_otherTreadmillSubject)
        {
            referenceList.Add(new CESReferenceObject(m_otherTreadmillSubject.gameObject, CESObjectType.Action));
        }
    }


	public override void Init(CES2Action parent)
	{
		base.Init(parent);

        if (m_parent.m_subjectType == CESSubjectType.OtherObject)
		{
			m_theSubject = m_otherTreadmillSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				// Stays null if the player has no CharacterAnimBase; DoWork then leaves the action
				// incomplete.
				m_theSubject = player.GetComponent<CharacterAnimBase>();
			}
		}
	}
	
	public override void DoWork()
	{
        // Without a subject, the flag is not written and the action is not marked complete.
        if (m_theSubject != null)
        {
            m_theSubject.TreadmillJumpMode = m_enter;
            m_parent.ActionCompleted = true;
        }
	}
}
