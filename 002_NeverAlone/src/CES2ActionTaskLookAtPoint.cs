/*
 * An action task that turns a humanoid's gaze toward a point over a set duration. Init resolves
 * which controller to drive and which point to look at. The controller is the assigned one for
 * Other, or the girl player's HumanoidAnimController for Girl. The point is the assigned transform
 * for Other, or otherwise the gaze bone of the matching player's CharacterAnimBase. DoWork starts
 * a timer, and each DoUpdate feeds a curve-shaped weight to LookAtPositionManually until the
 * duration has run out, at which point the action completes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskLookAtPoint : CESActionTask
{
    public HumanoidAnimController m_otherLookAtSubject;
    public CESSubjectType m_lookAtObjectType;
    public Transform m_lookAtObject;
    public float m_lookAtDuration = 1.0f;
    public AnimationCurve m_lookAtCurve;

    private HumanoidAnimController m_humanCtrl;
    private Transform m_theLookAtObject;

    private Timer m_lookAtTimer;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.LookAtPoint;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_lookat.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.LookAtPoint);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_lookAtObject = theObject.ValidateCESMapping<Transform>("m_lookAtObject", m_lookAtObject);
        if (m_lookAtObject)
            referenceList.Add(new CESReferenceObject(m_lookAtObject.gameObject, CESObjectType.Action));
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        m_lookAtTimer = new Timer();
        // Only the Other and Girl subject types produce a controller. For any other type
        // m_humanCtrl stays null and DoWork starts no timer.
        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_humanCtrl = m_otherLookAtSubject;
        }
        else if (m_parent.m_subjectType == CESSubjectType.Girl)
        {
            GameObject player = PlayerManager.GetPlayer(ActorType.Girl);
            if (player)
                m_humanCtrl = player.GetComponent<HumanoidAnimController>();
        }

        // The look-at target is chosen by its own subject type, independent of the parent
        // action's.
        if (m_lookAtObjectType == CESSubjectType.Other)
        {
            m_theLookAtObject = m_lookAtObject;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_lookAtObjectType);
            if (player)
            {
                CharacterAnimBase characterAnimBase = player.GetComponent<CharacterAnimBase>();
                if (characterAnimBase)
                    m_theLookAtObject = characterAnimBase.m_gazeUponBone;
            }
        }
    }

    public override void DoWork()
    {
        if (m_humanCtrl != null)
        {
            m_lookAtTimer.StartTiming();
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Nothing happens until DoWork has started the timer. While the look-at point is missing,
        // updates are skipped but the timer keeps running.
        if (m_lookAtTimer.IsTiming())
        {
            if (m_theLookAtObject != null)
            {
                // The weight is the curve evaluated at elapsed divided by duration, then clamped;
                // for example, duration 2 with 1 elapsed evaluates the curve at 0.5. The target
                // position is read again on every update, so a moving target is tracked.
                float lookAtPct = Mathf.Clamp01(m_lookAtCurve.Evaluate(m_lookAtTimer.GetElapsed() / m_lookAtDuration));
                m_humanCtrl.LookAtPositionManually(m_theLookAtObject.position, lookAtPct);

                // When done, stop timing
                if (m_lookAtTimer.IsRunElapsed(m_lookAtDuration))
                {
                    m_lookAtTimer.StopTiming();
                    m_parent.ActionCompleted = true;
                }
            }
        }
    }

    /// <summary>
    /// Stops the timer so DoUpdate no longer drives the gaze, and completes the action.
    /// </summary>
    public override void OnInterrupt()
    {
        m_lookAtTimer.StopTiming();
        m_parent.ActionCompleted = true;
    }

    public override bool UsesProgressBar()
    {
        // The bar requires a positive m_lookAtDuration, which is also the divisor used in
        // DoUpdate.
        return m_parent.IsActivated && !m_parent.ActionCompleted && m_lookAtDuration > 0.0f;
    }

    public override float ProgressBarPct
    {
        get
        {
            // The timer is null only before Init creates it.
            if (m_lookAtTimer != null)
                return m_lookAtTimer.GetElapsedPercentage(m_lookAtDuration);

            return 0.0f;
        }
    }
}
