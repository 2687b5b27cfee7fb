/*
 * Action task that shakes whichever camera the camera manager reports as active, using an
 * inspector-set curve, then marks its parent action complete in the same call.
 */
using UnityEngine;

/// <summary>
/// Camera Shake task.
/// </summary>
public class CES2ActionTaskCameraShake : CESActionTask
{
	/// <summary>
	/// Handed unchanged to CameraShake.Shake each time the task runs.
	/// </summary>
	public AnimationCurve						m_cameraShakeCurve;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.ShakeCamera;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_camera_shake.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ShakeCamera);
	}
	
	public override void DoWork()
	{
		CameraManager cameraManager = Game.Acquire<CameraManager>();
		if(cameraManager==null)
		{
			m_parent.ActionCompleted = true;
			return;			
		}
		GameObject activeCameraObject = cameraManager.ActiveCameraObject;
		if(activeCameraObject != null)
		{
			CameraShake cameraShake = activeCameraObject.GetComponent<CameraShake>();
			if(cameraShake == null)
			{
				m_parent.ActionCompleted = true;
				return;
			}
			cameraShake.Shake(m_cameraShakeCurve);
		}
		// Also reached when no camera is active, so the action completes without a shake instead
		// of waiting.
		m_parent.ActionCompleted = true;
	}
}
