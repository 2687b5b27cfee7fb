/*
 * Condition task that reports whether a mapped CaptureTrigger is occupied. It ignores the parent's
 * subject type and has no Init override, reading IsOccupied straight from the trigger on each
 * check.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskCaptureOccupancy : CESConditionTask
{
	public CaptureTrigger m_captureTrigger;

	public CES2ConditionTaskCaptureOccupancy() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.CaptureOccupancy;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_magnet.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.CaptureOccupancy);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_captureTrigger = theObject.ValidateCESMapping<CaptureTrigger>("m_captureTrigger", m_captureTrigger);
		if(m_captureTrigger)
			referenceList.Add(new CESReferenceObject(m_captureTrigger.gameObject, CESObjectType.Condition));
	}

	public override void CheckConditions()
	{
		// An unmapped trigger fails the condition rather than throwing.
		if (m_captureTrigger == null)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		m_parent.ConditionSatisfied = m_captureTrigger.IsOccupied;
	}
}
