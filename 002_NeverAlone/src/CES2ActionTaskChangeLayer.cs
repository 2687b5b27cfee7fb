/*
 * Moves one scene object onto the layer named by m_layerName, looking up the name with
 * LayerMask.NameToLayer each time the task runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Change Layer task.
/// </summary>
public class CES2ActionTaskChangeLayer : CESActionTask
{
	public GameObject						m_layerChangeObject;
	public string							m_layerName;
	public int								m_layerIdx;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.ChangeLayer;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_layers.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ChangeLayer);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_layerChangeObject = theObject.ValidateCESMapping("m_layerChangeObject", m_layerChangeObject);
		if (m_layerChangeObject)
			referenceList.Add(new CESReferenceObject(m_layerChangeObject, CESObjectType.Action));
	}
	
	public override void DoWork()
	{
		// With no target object, the action is left incomplete.
		if(!m_layerChangeObject)
		{
			return;
		}
		// The layer index is resolved from its name at run time. NameToLayer returns -1 for a name
		// that is not defined.
		m_layerChangeObject.layer = LayerMask.NameToLayer(m_layerName);
		m_parent.ActionCompleted = true;
	}
}
