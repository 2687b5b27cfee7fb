/*
 * An action task that locks the active camera onto a target object through the camera's
 * CameraTransitionController. The target is resolved in Init, from m_cameraTargetLockSubject or
 * from the player for the parent's subject type, and DoWork tries again if it is still missing.
 * DoWork then builds a LockedToTarget CameraInfo with the offsets and lerp speed and starts the
 * transition along m_cameraLockLerpCurve. It waits for TransitionFinishedOccurred, whose handler
 * unsubscribes and completes the action.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskLockCamera : CESActionTask
{
    public GameObject m_cameraTargetLockSubject;
    public float m_cameraLockLerpSpeed = 3.0f;
    public bool m_lookAtOnly = false;
    public AnimationCurve m_cameraLockLerpCurve;
    public Vector3 m_cameraLockPositionOffset;
    public Vector3 m_cameraLockLookatOffset;

    /// <summary>
    /// Resolved target object; its transform becomes the camera's look-at.
    /// </summary>
    private GameObject m_theSubject;

    private CameraTransitionController m_transition;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.LockTargetCamera;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_camera_lock.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Camera) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.LockTargetCamera);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_cameraTargetLockSubject = theObject.ValidateCESMapping("m_cameraTargetLockSubject", m_cameraTargetLockSubject);
        if (m_cameraTargetLockSubject)
            referenceList.Add(new CESReferenceObject(m_cameraTargetLockSubject, CESObjectType.Action));
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        if(m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_cameraTargetLockSubject;
        }
        else
        {
            m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);
        }
        
        // The controller comes from the camera that is active at Init.
        Camera currentCamera = CameraManager.Instance.ActiveCamera;
        m_transition = currentCamera.GetComponent<CameraTransitionController>();
    }

    public override void DoWork()
    {
        if (m_transition == null)
        {
            m_parent.ActionCompleted = true;
            return;
        }
        // A second attempt at resolving the subject, for a mapping or player that was not
        // available at Init. This time the mapping is revalidated through the parent action.
        if(m_theSubject == null)
        {
            m_cameraTargetLockSubject = m_parent.ValidateCESMapping("m_cameraTargetLockSubject", m_cameraTargetLockSubject);
            if(m_parent.m_subjectType == CESSubjectType.Other)
            {
                m_theSubject = m_cameraTargetLockSubject;
            }
            else
            {
                m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);
            }
        }
        // If there is still no subject, the action completes so the sequence continues without
        // moving the camera.
        if (m_theSubject == null)
        {
            m_parent.ActionCompleted = true;
            return;
        }

        MIVIRO.CameraInfo info = new MIVIRO.CameraInfo();
        info.m_lookat = m_theSubject.transform;
        info.m_offsetPosition = m_cameraLockPositionOffset;
        info.m_offsetLookat = m_cameraLockLookatOffset;
        info.m_lerpSpeed = m_cameraLockLerpSpeed;
        info.m_state = CameraState.LockedToTarget;

        // Completion waits for the controller's finish event instead of happening in this call.
        m_transition.TransitionFinishedOccurred += OnTransitionFinished;
        m_transition.TransitionTo(info, m_cameraLockLerpCurve);
    }

    public void OnTransitionFinished()
    {
        // Unsubscribing stops later transitions on the same controller from running this handler
        // again.
        m_transition.TransitionFinishedOccurred -= OnTransitionFinished;
        m_parent.ActionCompleted = true;
    }
}
