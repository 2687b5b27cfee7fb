/*
 * Turns enforcement of the dynamic camera's X and Y extents on or off. Init finds the
 * DynamicCamera on the active camera object. DoWork copies both flags and completes in the same
 * call.
 */
using UnityEngine;

public class CES2ActionTaskCameraExtents : CESActionTask
{
	public bool m_enforceXExtents = true;
	public bool m_enforceYExtents = true;
	
	private DynamicCamera m_dynamicCamera;

	public override ActionTaskType GetTaskType () { return ActionTaskType.CameraExtents; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_camera_extents.png"; }
	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CameraExtents); }

	public override void Init (CES2Action parent)
	{
		base.Init(parent);

		CameraManager camMan = Game.Acquire<CameraManager>();
		GameObject cam = camMan.ActiveCameraObject;
		m_dynamicCamera = cam.GetComponent<DynamicCamera>();
	}

	public override void DoWork()
	{
		// If the active camera has no DynamicCamera, the flags are not set, but the action still
		// completes.
		if (m_dynamicCamera == null)
		{
			m_parent.ActionCompleted = true;
			return;
		}
		
		m_dynamicCamera.m_enforceXExtents = m_enforceXExtents;
		m_dynamicCamera.m_enforceYExtents = m_enforceYExtents;
		
		// Force update the player extents when we change the camera extents.  Break instances where over the extents.
		if (!m_enforceXExtents && !m_enforceYExtents)
		{
			// Each event names one player and passes zero vectors with both flags false.
			GameEventManager.Instance.FireEvent(GameEvent.CameraExtentsReached, m_dynamicCamera.gameObject, new PlayerExtentsArgs(PlayerManager.GetPlayer(ActorType.Girl), Vector2.zero, Vector2.zero, false, false));
			GameEventManager.Instance.FireEvent(GameEvent.CameraExtentsReached, m_dynamicCamera.gameObject, new PlayerExtentsArgs(PlayerManager.GetPlayer(ActorType.Companion), Vector2.zero, Vector2.zero, false, false));
		}
		
		m_parent.ActionCompleted = true;
	}
}
