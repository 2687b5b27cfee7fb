/*
 * Action task listed under the Camera category. Its work step only marks the parent action
 * complete, and its per-frame update goes straight to the base class.
 */
using UnityEngine;

/// <summary>
/// Camera Zoom task.
/// </summary>
public class CES2ActionTaskCameraZoom : CESActionTask
{
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.CameraZoom;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_camera_zoom.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CameraZoom);
	}
	
	public override void DoUpdate()
	{
		base.DoUpdate();
	}
	
	public override void DoWork()
	{
		m_parent.ActionCompleted = true;
	}
	
	
}
