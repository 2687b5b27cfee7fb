/*
 * Action task that tells a scene-assigned capture trigger to expel. It registers that trigger as
 * an action reference of the CES object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Capture Expulsion task.
/// </summary>
public class CES2ActionTaskCaptureExpulsion : CESActionTask
{
	public CaptureTrigger			m_captureTrigger;

	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.CaptureExpulsion;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_magnet.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CaptureExpulsion);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// The validated mapping replaces the field, and only a non-null result is added to the
		// reference list.
		m_captureTrigger = theObject.ValidateCESMapping<CaptureTrigger>("m_captureTrigger", m_captureTrigger);
		if (m_captureTrigger)
			referenceList.Add(new CESReferenceObject(m_captureTrigger.gameObject, CESObjectType.Action));
	}
	
	public override void DoWork()
	{
		// With no trigger assigned, nothing here marks the action complete.
		if(m_captureTrigger != null)
		{
			m_captureTrigger.Expel();
			m_parent.ActionCompleted = true;
		}
	}
}
