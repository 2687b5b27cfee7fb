/*
 * Moves a PathController along a PathGuide spline; the controller is either the referenced object
 * or the one on the player chosen by subject type. Init resolves the subject and rewinds it,
 * DoWork assigns the guide and starts motion, and DoUpdate advances it each frame, either from the
 * speed curve or from a published scrub percentage. Two subscriptions let other CES objects change
 * the speed and the scrub value, and the loop type decides what happens at the spline's end.
 */
using System.Collections.Generic;
using UnityEngine;


public class CES2ActionTaskFollowSpline : CESActionTask
{
    public PathController m_otherSplineObject;
    public PathGuide m_splinePathGuide;
    public float m_splineSpeed = 1;
    /// <summary>
    /// Speed multiplier sampled by path percentage; the default is a flat 1 across the whole path.
    /// </summary>
    public AnimationCurve m_splineSpeedCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 1), new Keyframe(1, 1) });
    public ActionLoopType m_splineLoopType;
    public bool m_startSplineReversed;
    public bool m_startSplineAtCurrent;

    private PathController m_theSubject;
    private bool m_moving;
    private bool m_reverse;
    /// <summary>
    /// Speed as set in the inspector, captured in Init and passed to UpdateSubscriptionValue as the
    /// base that published speed values are applied against.
    /// </summary>
    private float m_originalSpeed;

    public override ActionTaskType GetTaskType() {
        return ActionTaskType.FollowSpline;
    }

    public override string GetTaskIconPath() {
        return "Assets/Gizmos/CES/ces_action_spline.png";
    }

    public static string GetCategorizedType() {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.FollowSpline);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList) {
        // Check for duplicates to avoid errors in the middle of saves
        m_otherSplineObject = theObject.ValidateCESMapping<PathController>("m_otherSplineObject", m_otherSplineObject);

        if (m_otherSplineObject) {
            referenceList.Add(new CESReferenceObject(m_otherSplineObject.gameObject, CESObjectType.Action));
        }

        m_splinePathGuide = theObject.ValidateCESMapping<PathGuide>("m_splinePathGuide", m_splinePathGuide);

        if (m_splinePathGuide) {
            referenceList.Add(new CESReferenceObject(m_splinePathGuide.gameObject, CESObjectType.Action));
        }
    }

    public override void MapSubscriptions() {
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Speed", UpdateSpeed));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2(SCRUB_PERCENTAGE_NAME, UpdateScrubPercentage));
    }

    public void UpdateSpeed(float theValue, PublisherUpdateMethod method) {
        m_parent.UpdateSubscriptionValue(ref m_splineSpeed, m_originalSpeed, theValue, method);
    }

    public void UpdateScrubPercentage(float theValue, PublisherUpdateMethod method) {
        m_parent.UpdateScrubPercentage(ref m_scrubPercentage, theValue, method);
    }

    public override void Init(CES2Action parent) {
        base.Init(parent);

        if (m_parent.m_subjectType == CESSubjectType.Other) {
            m_theSubject = m_otherSplineObject;
        } 
        else {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            
            if (player != null) {
                m_theSubject = player.GetComponent<PathController>();
            }
        }

        if (m_theSubject != null) {
            m_reverse = m_startSplineReversed;
            m_theSubject.ResetPathPercentage(m_reverse);
        }
        
        m_originalSpeed = m_splineSpeed;
    }

    public override void DoWork() {
        // Without both a subject and a guide, m_moving stays false and DoUpdate does nothing, so
        // the action never completes by itself.
        if (m_theSubject == null || m_splinePathGuide == null) {
            return;
        }

        // Required to ensure that our first scrub pass works
        m_parent.UpdateSubscriptions();

        // Player subjects are forced into Follow mode with all curve axes in use; an Other subject
        // keeps its own settings.
        if (m_parent.m_subjectType != CESSubjectType.Other) {
            m_theSubject.MovementMode = PathController.MoveMode.Follow;
            m_theSubject.ignoreCurveX = false;
            m_theSubject.ignoreCurveY = false;
            m_theSubject.ignoreCurveZ = false;
        }

        m_theSubject.pathGuide = m_splinePathGuide;
        
        // When starting at the current position, the controller keeps the percentage it already
        // has instead of rewinding to the start, or to the end if reversed.
        if (!m_startSplineAtCurrent) {
            m_theSubject.ResetPathPercentage(this.m_reverse);
        }


        m_moving = true;
    }

    public override void DoUpdate() {
        base.DoUpdate();

        if (this.m_moving) {
            m_parent.UpdateSubscriptions();

            if (this.m_scrubSubscribed) {
                // While scrubbed, position comes only from the published percentage, clamped to
                // 0..1, and end-of-spline handling is skipped, so the action cannot finish through
                // the loop logic.
                m_theSubject.PathPercentage = Mathf.Clamp01(this.m_scrubPercentage);
            }
            else {
                // Example: a curve value of 1, m_splineSpeed 2 and a 0.02 s frame give a step of
                // 0.04, which becomes -0.04 when running in reverse.
                float speed = m_splineSpeedCurve.Evaluate(m_theSubject.PathPercentage) * m_splineSpeed;
                m_theSubject.MoveOnSpline(speed * Time.deltaTime * (m_reverse ? -1 : 1));

                bool hitSplineEnd = (!m_reverse && m_theSubject.PathPercentage >= 1) || (m_reverse && m_theSubject.PathPercentage <= 0);

                // End handling only runs in Follow mode. DoWork sets that mode only for player
                // subjects, so an Other subject must already be in Follow mode to ever complete.
                if (m_theSubject.MovementMode == PathController.MoveMode.Follow && hitSplineEnd) {
                    switch (m_splineLoopType) {
                        case ActionLoopType.Once:
                            this.m_moving = false;
                            m_parent.ActionCompleted = true;
                            break;
                        case ActionLoopType.Loop:
                            // ResetPathPercentage is given the direction, so a loop returns to
                            // whichever end the current direction starts from.
                            m_theSubject.ResetPathPercentage(m_reverse);
                            break;
                        case ActionLoopType.PingPong:
                            // Only the direction flips; the percentage stays at the end it
                            // reached, and the next frame moves back away from it.
                            this.m_reverse = !this.m_reverse;
                            break;
                    }
                }
            }
        }
    }

    public override void OnInterrupt() {
        this.m_moving = false;
        m_parent.ActionCompleted = true;
    }
}
