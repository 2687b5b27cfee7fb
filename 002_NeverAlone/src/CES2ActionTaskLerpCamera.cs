/*
 * An action task that moves the active camera to match another camera's placement and field of
 * view, using the CameraTransitionController on the active camera. Init caches the target's
 * DepthOfField34 along with the controller and the AspectRatio. DoWork packs the target into a
 * CameraInfo with the LockedToPosition state and starts the transition along m_cameraLerpCurve.
 * Completion waits until the controller raises TransitionFinishedOccurred, at which point
 * TransitionFinished unsubscribes and marks the action done.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskLerpCamera : CESActionTask
{
    public Camera m_lerpToCamera;
    public AnimationCurve m_cameraLerpCurve;
    public bool m_disableDOF;

    private GameObject m_focalObject;
    private DepthOfField34 m_dof;

    private CameraTransitionController m_camTransition;
    private AspectRatio m_aspectRatio;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.LerpToCamera;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_camera_lerp.png";
    }
    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        // Init needs an active camera to already exist, since it is dereferenced here without
        // checks.
        m_dof = m_lerpToCamera != null ? m_lerpToCamera.GetComponent<DepthOfField34>() : null;

        // The controller and the AspectRatio come from whichever camera is active at Init, not at
        // DoWork.
        Camera currentCamera = CameraManager.Instance.ActiveCamera;
        m_camTransition = currentCamera.GetComponent<CameraTransitionController>();
        m_aspectRatio = currentCamera.GetComponentInChildren<AspectRatio>();
    }
    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.LerpToCamera);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_lerpToCamera = theObject.ValidateCESMapping<Camera>("m_lerpToCamera", m_lerpToCamera);
        if (m_lerpToCamera)
            referenceList.Add(new CESReferenceObject(m_lerpToCamera.gameObject, CESObjectType.Action));
    }

    public override void DoWork()
    {
        if (m_lerpToCamera == null)
        {
            m_parent.ActionCompleted = true;
            return;
        }
        // Both early exits complete the action, so the sequence does not stall on a missing target
        // or controller.
        if (m_camTransition == null)
        {
            m_parent.ActionCompleted = true;
            return;
        }

        MIVIRO.CameraInfo info = new MIVIRO.CameraInfo();
        // The target camera's field of view is passed through the active camera's AspectRatio
        // conversion before it is used.
        info.m_fov = m_aspectRatio.ConvertFov(m_lerpToCamera.fieldOfView);
        info.m_transform = m_lerpToCamera.transform;
        info.m_state = CameraState.LockedToPosition;
        // Depth-of-field settings are copied only when the target camera has a DepthOfField34;
        // otherwise those CameraInfo fields keep their defaults.
        if (m_dof != null)
        {
            info.m_aperture = DepthOfField34.SmoothnessToAperture(m_dof.smoothness);
            info.m_focalSize = m_dof.focalSize;
            info.m_focalLength = m_dof.focalZDistance;
            info.m_focusTarget = m_dof.objectFocus;
        }

        // Subscribing before starting the transition means that a finish raised from inside
        // TransitionTo is still caught.
        m_camTransition.TransitionFinishedOccurred += TransitionFinished;
        m_camTransition.TransitionTo(info, m_cameraLerpCurve);
    }

    public void TransitionFinished()
    {
        // Unsubscribing first stops later transitions on the same controller from completing this
        // action again.
        m_camTransition.TransitionFinishedOccurred -= TransitionFinished;
        m_parent.ActionCompleted = true;
    }
}
