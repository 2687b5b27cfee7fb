/*
 * Condition task that reports the state of a BolaAttack subject: spinning when m_bolaSpinning is
 * set, and deployed otherwise. Init takes the mapped BolaAttack for an Other subject, or the
 * component on the matching player. CheckConditions reads the chosen flag each time it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskBola : CESConditionTask
{
	public BolaAttack m_otherBolaSubject;
	/// <summary>
	/// Picks which flag is tested; false means the deployed flag is checked, not that the bola must
	/// not be spinning.
	/// </summary>
	public bool m_bolaSpinning = true;

	private BolaAttack m_theSubject;

	public CES2ConditionTaskBola() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.Bola;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_bola.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Bola);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherBolaSubject = theObject.ValidateCESMapping<BolaAttack>("m_otherBolaSubject", m_otherBolaSubject);
		if(m_otherBolaSubject)
			referenceList.Add(new CESReferenceObject(m_otherBolaSubject.gameObject, CESObjectType.Condition));
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherBolaSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player != null)
				m_theSubject = player.GetComponent<BolaAttack>();
		}
	}

	public override void CheckConditions()
	{
		// A missing subject, from an unmapped BolaAttack or a player without one, makes the
		// condition false.
		if (m_theSubject == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		if (m_bolaSpinning)
			m_parent.ConditionSatisfied = m_theSubject.IsSpinning;
		else
			m_parent.ConditionSatisfied = m_theSubject.IsDeployed;
	}
}
