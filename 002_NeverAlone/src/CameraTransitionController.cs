/*
 * Blends the game camera between two camera setups (dynamic, locked to a target, or locked to a
 * position) over the length of an animation curve. TransitionTo makes the current destination the
 * new source and stores the requested setup as the destination. It also snapshots the camera
 * transform, switches DynamicCamera and LockedCamera to calculate-only mode and starts a timer.
 * Update then works out both poses each frame, blends position, rotation, field of view and depth
 * of field by the curve value, and adds shake offsets on top. When the blend ends, Cleanup hands
 * the camera to the component that matches the destination and fires the one-shot finished
 * callback.
 */
using UnityEngine;
using MIVIRO;

public class CameraTransitionController : MonoBehaviour
{
    public delegate void TransitionFinishedHandler();
    /// <summary>
    /// Invoked once when a transition completes or is skipped, then cleared, so a caller must
    /// register again for each transition.
    /// </summary>
    public TransitionFinishedHandler TransitionFinishedOccurred;

    public Camera m_camera;
    /// <summary>
    /// Shake offsets set from outside; Update applies them only while the dynamic camera is in
    /// calculate-only mode.
    /// </summary>
    public Vector3 m_shakePositionOffset = Vector3.zero;
    public Vector3 m_shakeRotationOffset = Vector3.zero;
    /// <summary>
    /// Offsets applied on the previous frame, kept so they can be removed before the new ones are
    /// added.
    /// </summary>
    private Vector3 m_shakePositionOffsetPrev = Vector3.zero;
    private Vector3 m_shakeRotationOffsetPrev = Vector3.zero;


    AnimationCurve m_curve = null;
    CameraInfo m_cameraFrom;
    CameraInfo m_cameraTo;

    Transform m_focalTarget;
    bool m_cancelled = false;

    public void Start()
    {
        Reset();
    }

    private void OnEnable()
    {
        GameEventManager.Instance.Subscribe(OnZoneActivated, GameEvent.ZoneActivated);
    }

    private void OnDisable()
    {
        GameEventManager.Instance.Unsubscribe(OnZoneActivated, GameEvent.ZoneActivated);
    }

    public void TransitionTo(CameraInfo info, AnimationCurve curve)
    {
        // Going from dynamic to dynamic needs no blend, so the callback fires at once and no state
        // changes.
        if (m_cameraTo.m_state == CameraState.Dynamic && info.m_state == CameraState.Dynamic)
        {
            OnComplete();
            return;
        }

        // The previous destination becomes the source, so a transition that starts during another
        // one blends on from where that one was heading.
        m_cameraFrom = m_cameraTo;
        m_cameraTo = info;
        m_curve = curve;

        // The duration is the time of the curve's last keyframe, or 1 when the curve has no keys.
        m_maxTime = 1.0f;
        if (m_curve.length > 0)
        {
            Keyframe k = m_curve[m_curve.length - 1];
            m_maxTime = k.time;
        }

        m_dofs = new DepthOfField34[2] { m_camera.GetComponent<DepthOfField34>(), m_camera.GetComponentInChildren<DepthOfField34>() };
        m_mainTransform = m_camera.transform;

        // An interrupted transition is finished first: its destination (now m_cameraFrom) is
        // handed its camera component and any pending callback fires before the timer restarts.
        if (m_transitionTimer.IsTiming())
        {
            m_transitionTimer.StopTiming();
            Cleanup(m_cameraFrom);
        }
        m_transitionTimer.StartTiming();

        m_dynCamera = m_camera.GetComponent<DynamicCamera>();
        // In calculate-only mode the dynamic camera keeps computing a pose without moving the
        // camera, so Update can read PositionDynamic and RotationDynamic as a blend endpoint.
        m_dynCamera.CalculateValuesOnly = true;

        m_lockedCamera = m_camera.GetComponent<LockedCamera>();
        
        // Seeds the source's smoothing state from the LockedCamera's current locks, so the blend
        // starts from where the locked camera actually was.
        if (m_cameraFrom.m_state == CameraState.LockedToTarget)
        {
            m_cameraFrom.m_prevPositionLock = m_lockedCamera.PositionLock;
            m_cameraFrom.m_prevLookatLock = m_lockedCamera.LookatLock;
        }

        if (m_cameraTo.m_state == CameraState.LockedToTarget)
        {
            // The destination's smoothed look-at starts on its target, and its smoothed position
            // starts at the camera's current position.
            m_cameraTo.m_prevLookatLock = m_cameraTo.m_lookat.position;
            m_cameraTo.m_prevPositionLock = m_mainTransform.position;
        }
        else if (m_cameraTo.m_state == CameraState.LockedToPosition)
        {
            // A position-locked destination follows the destination transform through the
            // LockedCamera.
            m_lockedCamera.LockCamera = m_cameraTo.m_transform;
        }

        m_lockedCamera.CalculateValuesOnly = true;

        // Focus targets left null on either end default to the girl player's transform.
        m_girlTransform = Game.AcquireComponent<GamestateManager>().GetPlayer(ActorType.Girl).transform;
        if( m_cameraTo.m_focusTarget == null)
        {
            m_cameraTo.m_focusTarget = m_girlTransform;
        }

        if (m_cameraFrom.m_focusTarget == null)
        {
            m_cameraFrom.m_focusTarget = m_girlTransform;
        }

        //build the focus target
        if (m_cameraFrom.m_focusTarget != m_girlTransform || m_cameraTo.m_focusTarget != m_girlTransform)
        {
            GameObject obj = new GameObject("FocusOnMe");

            m_focalTarget = obj.transform;
            m_focalTarget.parent = m_dofs[0].transform;
            m_focalTarget.position = m_dofs[0].objectFocus .position;

            m_dofs[0].objectFocus = m_focalTarget;
            m_dofs[1].objectFocus = m_focalTarget;
        }
        else
        {
            info.m_focusTarget = m_girlTransform;
        }

        // A zero or negative lerp speed falls back to the LockedCamera's speed.
        if (info.m_lerpSpeed <= 0.0f)
        {
            info.m_lerpSpeed = m_lockedCamera.m_lerpSpeed;
        }

        // Snapshot of the current pose, used as the source pose when the source has no transform
        // of its own.
        m_cameraFrom.m_initPosition = m_mainTransform.position;
        m_cameraFrom.m_initRotation = m_mainTransform.rotation;
    }

    public void Update()
    {
        // While cancelled, the blend freezes: the timer keeps running, but nothing is applied
        // until Reset clears the flag.
        if (m_cancelled)
        {
            return;
        }

        if (m_transitionTimer.IsTiming())
        {
            // With no curve or an empty curve, e stays 1, so the camera snaps to the destination
            // and the blend ends this same frame.
            float e = 1.0f;
            if (m_curve != null && m_curve.length > 0)
            {
                e = m_curve.Evaluate(m_transitionTimer.GetElapsed());
                e = Mathf.Clamp01(e);
            }

            Vector3 prevPos = m_cameraFrom.m_transform ? m_cameraFrom.m_transform.position : m_cameraFrom.m_initPosition;
            Quaternion prevRot = m_cameraFrom.m_transform ? m_cameraFrom.m_transform.rotation : m_cameraFrom.m_initRotation;
            
            if (m_cameraFrom.m_state == CameraState.LockedToTarget)
            {
                // A locked source whose look-at target has gone ends the blend, handing over at once.
                if (m_cameraFrom.m_lookat == null)
                {
                    m_transitionTimer.StopTiming();
                    Cleanup(m_cameraTo);
                    return;
                }

                //lookat is calculated each frame, because Girl can move around
                Vector3 lookAtLock = m_cameraFrom.m_lookat.position + m_cameraFrom.m_offsetLookat;
                // Exponential smoothing: each frame moves a deltaTime * lerpSpeed share of the
                // remaining distance, so with deltaTime 0.02 and lerpSpeed 5 it covers 10% of the
                // gap.
                Vector3 lerpDestLookat = Vector3.Lerp(m_cameraFrom.m_prevLookatLock, lookAtLock, Time.deltaTime * m_cameraFrom.m_lerpSpeed);
                m_cameraFrom.m_prevLookatLock = lerpDestLookat;

                // The position goal is the unsmoothed look-at point plus the position offset, and
                // the rotation then looks from the smoothed position toward the smoothed look-at
                // point.
                Vector3 posLock = m_cameraFrom.m_offsetPosition + lookAtLock;
                prevPos = Vector3.Lerp(m_cameraFrom.m_prevPositionLock, posLock, Time.deltaTime * m_cameraFrom.m_lerpSpeed);
                m_cameraFrom.m_prevPositionLock = prevPos;

                prevRot = Quaternion.LookRotation(lerpDestLookat - prevPos);
            }
            else if (m_cameraFrom.m_state == CameraState.Dynamic)
            {
                prevPos = m_dynCamera.PositionDynamic;
                prevRot = m_dynCamera.RotationDynamic;
            }

            // A field of view of zero counts as unset and is filled from the camera's current one,
            // converted the same way as the others.
            if (m_cameraFrom.m_fov == 0.0f)
            {
                m_cameraFrom.m_fov = m_aspectRatio.ConvertFov(m_camera.fieldOfView);
            }

            if (m_cameraFrom.m_focalSize == 0.0f)
            {
                // Gives the source a positive focal size, so the blend at the focal-size step can
                // run.
                m_cameraFrom.m_focalSize = 0.01f;
            }

            Vector3 nextPos = m_cameraTo.m_transform ? m_cameraTo.m_transform.position : m_cameraTo.m_initPosition;
            Quaternion nextRot = m_cameraTo.m_transform ? m_cameraTo.m_transform.rotation : m_cameraTo.m_initRotation;
            
            if (m_cameraTo.m_state == CameraState.LockedToTarget)
            {
                //lookat is calculated each frame, because Girl can move around
                Vector3 lookAtLock = m_cameraTo.m_lookat.position + m_cameraTo.m_offsetLookat;
                Vector3 lerpDestLookat = Vector3.Lerp(m_cameraTo.m_prevLookatLock, lookAtLock, Time.deltaTime * m_cameraTo.m_lerpSpeed);
                m_cameraTo.m_prevLookatLock = lerpDestLookat;

                Vector3 posLock = m_cameraTo.m_offsetPosition + lookAtLock;
                nextPos = Vector3.Lerp(m_cameraTo.m_prevPositionLock, posLock, Time.deltaTime * m_cameraTo.m_lerpSpeed);
                m_cameraTo.m_prevPositionLock = nextPos;

                nextRot = Quaternion.LookRotation(lerpDestLookat - nextPos);
            }
            else if (m_cameraTo.m_state == CameraState.Dynamic)
            {
                nextPos = m_dynCamera.PositionDynamic;
                nextRot = m_dynCamera.RotationDynamic;
                // A dynamic destination's field of view is read again each frame, because the
                // dynamic camera can change it during the blend.
                m_cameraTo.m_fov = m_aspectRatio.ConvertFov(m_dynCamera.DynamicFov);
            }

            if (m_cameraTo.m_fov == 0.0f)
            {
                m_cameraTo.m_fov = m_aspectRatio.ConvertFov(m_camera.fieldOfView);
            }

            // Example: with e = 0.25 the camera sits a quarter of the way from the source pose to
            // the destination pose.
            m_mainTransform.position = Vector3.Lerp(prevPos, nextPos, e);
            m_mainTransform.rotation = Quaternion.Lerp(prevRot, nextRot, e);

            if (m_aspectRatio != null)
            {
                //FOV was already converted
                float fov = Mathf.Lerp(m_cameraFrom.m_fov, m_cameraTo.m_fov, e);
                m_aspectRatio.AdjustFovRaw(fov);
            }

            for (int i = 0; i < m_dofs.Length; ++i)
            {
                DepthOfField34 dof = m_dofs[i];
                if (dof != null)
                {
                    // The shared focus object follows a line between the two focus targets at the
                    // same curve value.
                    if (m_cameraFrom.m_focusTarget != m_girlTransform || m_cameraTo.m_focusTarget != m_girlTransform)
                    {
                        if (m_focalTarget != null)
                        {
                            if (m_cameraFrom.m_focusTarget == null)
                            {
                                break;
                            }

                            if (m_cameraTo.m_focusTarget == null)
                            {
                                break;
                            }

                            m_focalTarget.position = Vector3.Lerp(m_cameraFrom.m_focusTarget.position, m_cameraTo.m_focusTarget.position, e);
                        } 
                    }

                    // Each depth-of-field setting blends only when both ends give a positive
                    // value; otherwise the component keeps its current value.
                    if (m_cameraFrom.m_aperture > 0.0f && m_cameraTo.m_aperture > 0.0f)
                    {
                        dof.smoothness = DepthOfField34.ApertureToSmoothness(Mathf.Lerp(m_cameraFrom.m_aperture, m_cameraTo.m_aperture, e));
                    }

                    if (m_cameraFrom.m_focalSize > 0.0f && m_cameraTo.m_focalSize > 0.0f)
                    {
                        dof.focalSize = Mathf.Lerp(m_cameraFrom.m_focalSize, m_cameraTo.m_focalSize, e);
                    }

                    if (m_cameraFrom.m_focalLength > 0.0f && m_cameraTo.m_focalLength > 0.0f)
                    {
                        dof.focalZDistance = Mathf.Lerp(m_cameraFrom.m_focalLength, m_cameraTo.m_focalLength, e);
                    }
                }
            }
            
            // The blend ends when the timer passes the last keyframe time or the curve reaches 1,
            // whichever comes first.
            if (m_transitionTimer.IsRunElapsed(m_maxTime) || e >= 1.0f)
            {
                m_transitionTimer.StopTiming();
                Cleanup(m_cameraTo);
            }


            //this needs to be after our changes, because our changes are based off that value
            if (m_dynCamera.CalculateValuesOnly)
            {
                // Last frame's shake is removed before this frame's is added, so offsets replace
                // each other instead of piling up on the blended pose.
                m_mainTransform.position -= m_shakePositionOffsetPrev;
                m_mainTransform.Rotate(-m_shakeRotationOffsetPrev);

                m_mainTransform.position += m_shakePositionOffset;
                m_mainTransform.Rotate(m_shakeRotationOffset);

                m_shakePositionOffsetPrev = m_shakePositionOffset;
                m_shakeRotationOffsetPrev = m_shakeRotationOffset;
            }
        }
    }


    //Everything passed into the struct is movable/changable, if it matters to the camera
    private void Cleanup(CameraInfo complete)
    {
        // A dynamic destination takes the dynamic camera out of calculate-only mode. Any other
        // destination hands its look-at, offsets and speed to the LockedCamera, which then drives
        // the camera.
        if (complete.m_state == CameraState.Dynamic)
        {
            m_dynCamera.CalculateValuesOnly = false;
        }
        else
        {
            m_lockedCamera.LockTarget = complete.m_lookat != null ? complete.m_lookat.gameObject : null;
            m_lockedCamera.OffsetLookat = complete.m_offsetLookat;
            m_lockedCamera.OffsetPosition = complete.m_offsetPosition;
            m_lockedCamera.m_lerpSpeed = complete.m_lerpSpeed;
            m_lockedCamera.CalculateValuesOnly = false;
        }

        if (m_focalTarget != null)
        {
            // Focus goes back to the destination's target on the active camera's depth of field
            // before the temporary focus object is destroyed.
            CameraManager cameraManager = CameraManager.Instance;
            GameObject cameraObject = cameraManager.ActiveCameraObject;
            DepthOfField34 dof = cameraObject.GetComponent<DepthOfField34>();
            dof.objectFocus = complete.m_focusTarget;
            Destroy(m_focalTarget.gameObject);
        }


        OnComplete();
    }

    void OnComplete()
    {
        if (TransitionFinishedOccurred != null)
        {
            TransitionFinishedOccurred();
            // Cleared after invoking, so each registered handler runs at most once.
            TransitionFinishedOccurred = null;
        }
    }

    public void OnZoneActivated(GameEvent evt, GameObject instigator, GameEventArgs args)
    {
        // Entering a zone drops any blend in progress and returns both ends to the dynamic state.
        Reset();
    }

    public bool Cancelled
    {
        // Write-only. Setting it to true pauses Update, and Reset sets it back to false.
        set { m_cancelled = value; }
    }

    public void Reset()
    {
        // Expects a DynamicCamera on this GameObject, with an AspectRatio on it or on a child.
        m_dynCamera = GetComponent<DynamicCamera>();
        m_aspectRatio = m_dynCamera.GetComponentInChildren<AspectRatio>();

        m_transitionTimer.StopTiming();
        // Both ends start as dynamic setups holding the dynamic camera's current values, so a
        // first dynamic TransitionTo takes the early exit.
        m_cameraTo = new CameraInfo();
        m_cameraTo.m_fov = m_aspectRatio.ConvertFov(m_dynCamera.DynamicFov);
        m_cameraTo.m_focalSize = m_dynCamera.FocalSizeDynamic;
        m_cameraTo.m_focalLength = m_dynCamera.FocalLengthDynamic;
        m_cameraTo.m_aperture = m_dynCamera.ApertureDynamic;
        m_cameraTo.m_state = CameraState.Dynamic;
        
        m_cameraFrom = new CameraInfo();
        m_cameraFrom.m_fov = m_aspectRatio.ConvertFov(m_dynCamera.DynamicFov);
        m_cameraFrom.m_focalSize = m_dynCamera.FocalSizeDynamic;
        m_cameraFrom.m_focalLength = m_dynCamera.FocalLengthDynamic;
        m_cameraFrom.m_aperture = m_dynCamera.ApertureDynamic;
        m_cameraFrom.m_state = CameraState.Dynamic;
        
        m_camera = transform.GetComponent<Camera>();

        Cancelled = false;
    }


    
    Timer m_transitionTimer = new Timer();
    /// <summary>
    /// Blend duration in timer time; TransitionTo sets it from the curve.
    /// </summary>
    float m_maxTime = 1.0f;

    Transform m_mainTransform;
    LockedCamera m_lockedCamera;
    Camera m_mainCamera;
    
    DynamicCamera m_dynCamera;
    DepthOfField34[] m_dofs;
    AspectRatio m_aspectRatio;
    Transform m_girlTransform;
}
