using UnityEngine;

/// <summary>
/// Brings the active camera back to its dynamic settings through a transition, with at most one
/// restore running across all instances at a time.
/// </summary>
public class CES2ActionTaskRestoreCamera : CESActionTask
{
	public AnimationCurve      m_cameraLerpCurve = null;

	Transform				   m_focalTarget;  
	bool					   m_xextents;
	bool					   m_yextents;
	DynamicCamera			   m_dynamicCamera;
	CameraTransitionController m_transitionController;
	AspectRatio				   m_aspectRatio;

	/// <summary>
	/// Static, so it is shared by every instance; if the transition never finishes it stays true,
	/// and ResetCameraRestore clears it.
	/// </summary>
	static bool				   m_isRestoring = false;

	public override ActionTaskType GetTaskType() { return ActionTaskType.RestoreCamera; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_camera_restore.png"; } //Return path from ActionTask to Icon in assets folder

	//Something odd with this being statically handled in CES with a restart. This is a hack fix to reset it at the start 
	//of a level
	public static void ResetCameraRestore()
	{
		m_isRestoring = false;
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.RestoreCamera);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		Camera activeCamera = CameraManager.Instance.ActiveCamera;
		m_dynamicCamera = activeCamera.GetComponent<DynamicCamera>();
		m_transitionController = activeCamera.GetComponent<CameraTransitionController>();
		m_aspectRatio = activeCamera.GetComponentInChildren<AspectRatio>();
	}

	public override void DoWork()
	{
		//We are already in a restore attempt
		if (m_isRestoring)
		{
			// A second restore that arrives while one is running completes at once without
			// starting a transition.
			m_parent.ActionCompleted = true;
			return;
		}

		//Safety check
		if (!m_dynamicCamera)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		//Safety check
		if (!m_transitionController)
		{
			m_parent.ActionCompleted = true;
			return;
		}

		//We are restoring
		m_isRestoring = true;

		//Restore the camera to its dynamic settings
		MIVIRO.CameraInfo camInfo;
		camInfo = new MIVIRO.CameraInfo();
		camInfo.m_state = CameraState.Dynamic;
		camInfo.m_aperture = m_dynamicCamera.ApertureDynamic;
		camInfo.m_focalSize = m_dynamicCamera.FocalSizeDynamic;
		camInfo.m_focalLength = m_dynamicCamera.FocalLengthDynamic;
		// m_aspectRatio has no null check here; the FOV is converted by it before use.
		camInfo.m_fov = m_aspectRatio.ConvertFov(m_dynamicCamera.DynamicFov);

		//By default we enforce XE and YE - we want to allow them to go out of the camera range because we are
		//triggering off of the framerate
		m_xextents = m_dynamicCamera.m_enforceXExtents;
		m_yextents = m_dynamicCamera.m_enforceYExtents;
		m_dynamicCamera.EnforceXExtents = false;
		m_dynamicCamera.EnforceYExtents = false;

		//Start on the finish callback for knowing when we are done
		m_transitionController.TransitionFinishedOccurred += OnTransitionFinished;

		//Start the transition
		m_transitionController.TransitionTo(camInfo, m_cameraLerpCurve);
	}

	public void OnTransitionFinished()
	{
		// The handler removes itself so it runs only once per restore.
		m_transitionController.TransitionFinishedOccurred -= OnTransitionFinished;
		m_dynamicCamera.m_enforceXExtents = m_xextents;
		m_dynamicCamera.m_enforceYExtents = m_yextents;
		m_isRestoring = false;

		//Action completed
		m_parent.ActionCompleted = true;
	}
}
