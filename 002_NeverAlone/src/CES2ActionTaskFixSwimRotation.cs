/*
 * Turns a swimming character from whatever rotation it has when the action fires to a fixed world
 * rotation of 90 degrees about Y, blending over m_swimFixDuration seconds. Init resolves the
 * subject once, DoWork records the starting rotation and starts the timer, and DoUpdate drives the
 * blend each frame until the timer passes the duration, then marks the parent action completed.
 */
using System.Collections.Generic;
using UnityEngine;


public class CES2ActionTaskFixSwimRotation : CESActionTask
{
    /// <summary>
    /// Blend time in seconds; it is also the divisor of the Slerp factor and of the progress bar.
    /// </summary>
    public float m_swimFixDuration = 1;
    public CharacterAnimBase m_otherSwimSubject;

    private CharacterAnimBase m_theSubject;
    private Quaternion m_initialRotation;

    private Timer m_timer;

    public override ActionTaskType GetTaskType() {
        return ActionTaskType.FixSwimRotation;
    }

    public override string GetTaskIconPath() {
        return "Assets/Gizmos/CES/ces_action_swim_fix.png";
    }

    public static string GetCategorizedType() {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.FixSwimRotation);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList) {
        // Check for duplicates to avoid errors in the middle of saves
        this.m_otherSwimSubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherSwimSubject", m_otherSwimSubject);

        if (m_otherSwimSubject) {
            referenceList.Add(new CESReferenceObject(m_otherSwimSubject.gameObject, CESObjectType.Action));
        }
    }

    public override void Init(CES2Action parent) {
        base.Init(parent);

        // For CESSubjectType.Other the subject is the inspector reference. Otherwise it is looked up
        // from the player of that actor type, and it stays null if no such player exists.
        if (m_parent.m_subjectType == CESSubjectType.Other) {
            m_theSubject = m_otherSwimSubject;
        } else {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            
            if (player) {
                m_theSubject = player.GetComponent<CharacterAnimBase>();
            }
        }

        m_timer = new Timer();
    }

    public override void DoWork() {
        if (m_theSubject != null) {
            m_timer.StartTiming();

            // Captured once at the start rather than each frame, so the blend follows a fixed arc
            // from this rotation to the target instead of easing in ever smaller steps.
            m_initialRotation = m_theSubject.transform.rotation;
        }
    }

    public override void DoUpdate() {
        base.DoUpdate();

        // With no resolved subject the action never completes by itself; only an interrupt ends
        // it.
        if (m_theSubject == null)
            return;

        Quaternion neutralRotation = Quaternion.Euler(0, 90, 0);
        // With a duration of 1 and 0.5 s elapsed the factor is 0.5, halfway along the arc; Unity
        // clamps the factor at 1, so any frame past the duration holds the target rotation
        // exactly.
        m_theSubject.transform.rotation = Quaternion.Slerp(m_initialRotation, neutralRotation, m_timer.GetElapsed() / m_swimFixDuration);

        if (m_timer.IsRunElapsed(m_swimFixDuration)) {
            m_parent.ActionCompleted = true;
        }
    }

    /// <summary>
    /// Ends the action without finishing the blend, leaving the character at whatever partial
    /// rotation it had reached.
    /// </summary>
    public override void OnInterrupt() {
        m_timer.StopTiming();
        m_parent.ActionCompleted = true;
    }

    public override bool UsesProgressBar() {
        return m_parent.IsActivated && !m_parent.ActionCompleted && m_swimFixDuration > 0;
    }

    public override float ProgressBarPct {
        get {
            return m_timer != null ? m_timer.GetElapsedPercentage(m_swimFixDuration) : 0;
        }
    }
}
