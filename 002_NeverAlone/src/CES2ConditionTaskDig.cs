/*
 * Condition task that is true while the companion's DigBehavior is active on an object that has a
 * MorphGroup, or on one specific MorphGroup. Init always looks up the companion, ignoring the
 * parent's subject type. CheckConditions looks at the interactive object's MorphGroup on each
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskDig : CESConditionTask
{
	public MorphGroup m_digMorpher;

	private DigBehavior m_theSubject;

	public CES2ConditionTaskDig() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.Digging;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_dig.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Digging);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_digMorpher = theObject.ValidateCESMapping<MorphGroup>("m_digMorpher", m_digMorpher);
		if(m_digMorpher)
			referenceList.Add(new CESReferenceObject(m_digMorpher.gameObject, CESObjectType.Condition));
	} 

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		// The morpher is what the companion is digging up, so the companion is the only subject type that can dig
		GameObject player = PlayerManager.GetPlayer(CESSubjectType.Companion);
		if(player)
			m_theSubject = player.GetComponent<DigBehavior>();
	}

	public override void CheckConditions()
	{
		if (m_theSubject == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		if(m_theSubject.IsActive && m_theSubject.InteractiveObject != null)
		{
			// GetComponent runs on every check; an interactive object with no MorphGroup falls
			// through to false.
			MorphGroup mg = m_theSubject.InteractiveObject.GetComponent<MorphGroup>();
			if(mg)
			{
				// If no dig morpher is specified, assume any object will pass
				m_parent.ConditionSatisfied = (m_digMorpher == null || mg == m_digMorpher);
				return;
			}
		}

		m_parent.ConditionSatisfied = false;
	}
}
