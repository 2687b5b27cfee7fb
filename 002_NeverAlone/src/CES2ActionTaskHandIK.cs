/*
 * Drives manual hand IK on the girl toward up to two target transforms, with the weight following
 * m_handIKCurve over m_handIKDuration seconds. Init finds the girl's controller, DoWork starts the
 * timer, and DoUpdate pushes positions and weights every frame while the timer runs, then stops it
 * and completes the action.
 */
using System.Collections.Generic;
using UnityEngine;


public class CES2ActionTaskHandIK : CESActionTask
{
    public Transform m_leftHandIKObject;
    public Transform m_rightHandIKObject;
    public AnimationCurve m_handIKCurve;
    public float m_handIKDuration = 1;

    GirlAnimController m_girlCtrl;
    Timer m_ikTimer;

    public override ActionTaskType GetTaskType() {
        return ActionTaskType.HandIK;
    }

    public override string GetTaskIconPath() {
        return "Assets/Gizmos/CES/ces_action_hand.png";
    }

    public static string GetCategorizedType() {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.HandIK);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList) {
        // Check for duplicates to avoid errors in the middle of saves
        this.m_leftHandIKObject = theObject.ValidateCESMapping<Transform>("m_leftHandIKObject", m_leftHandIKObject);

        if (m_leftHandIKObject) {
            referenceList.Add(new CESReferenceObject(m_leftHandIKObject.gameObject, CESObjectType.Action));
        }

        this.m_rightHandIKObject = theObject.ValidateCESMapping<Transform>("m_rightHandIKObject", m_rightHandIKObject);
        
        if (m_rightHandIKObject) {
            referenceList.Add(new CESReferenceObject(m_rightHandIKObject.gameObject, CESObjectType.Action));
        }
    }

    public override void Init(CES2Action parent) {
        base.Init(parent);
        m_ikTimer = new Timer();

        GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);
        if (girl) {
            this.m_girlCtrl = girl.GetComponent<GirlAnimController>();
        }
    }

    public override void DoWork() {
        this.m_ikTimer.StartTiming();
    }

    public override void DoUpdate() {
        base.DoUpdate();

        if (m_ikTimer.IsTiming()) {
            this.m_girlCtrl.DoManualHandIK = true;

            // The curve is sampled on normalized time and clamped to 0..1; with a duration of 2
            // and 0.5 s elapsed it is sampled at 0.25.
            float ikPct = Mathf.Clamp(this.m_handIKCurve.Evaluate(this.m_ikTimer.GetElapsed() / this.m_handIKDuration), 0, 1);

            // Positions are copied every frame, so moving targets are followed; a hand without a
            // target is not written.
            if (this.m_leftHandIKObject) {
                this.m_girlCtrl.ManualHandIKPositionLeft = this.m_leftHandIKObject.position;
                this.m_girlCtrl.ManualHandIKWeightLeft = ikPct;
            }

            if (this.m_rightHandIKObject) {
                this.m_girlCtrl.ManualHandIKPositionRight = this.m_rightHandIKObject.position;
                this.m_girlCtrl.ManualHandIKWeightRight = ikPct;
            }

            // Stopping the timer also makes later DoUpdate calls skip every IK write.
            if (this.m_ikTimer.IsRunElapsed(this.m_handIKDuration)) {
                this.m_ikTimer.StopTiming();

                this.m_girlCtrl.ProhibitFidget = false;
                m_parent.ActionCompleted = true;
            }
        }
    }

    public override void OnInterrupt() {
        this.m_ikTimer.StopTiming();

        // Does the same cleanup as normal completion, without waiting for the duration.
        this.m_girlCtrl.ProhibitFidget = false; 
        m_parent.ActionCompleted = true;
    }

    public override bool UsesProgressBar() {
        // A duration of zero or less shows no progress bar.
        return m_parent.IsActivated && !m_parent.ActionCompleted && m_handIKDuration > 0;
    }

    public override float ProgressBarPct {
        get {
            return m_ikTimer != null ? m_ikTimer.GetElapsedPercentage(m_handIKDuration) : 0;
        }
    }
}
