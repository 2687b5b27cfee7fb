/*
 * Turns a transform to face a point, which is either a fixed position or a reference object's
 * position, plus an offset. DoWork computes the signed horizontal angle to the target and either
 * snaps at once or starts a timer. DoUpdate then rotates a share of that angle each frame, and
 * when the time has elapsed it snaps the final orientation with LookAt. The target position can be
 * driven through three subscriptions, X, Y and Z Position, which are measured against values
 * captured in Init.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskFaceObject : CESActionTask
{
    public Transform m_otherObjectToRotate;
    /// <summary>
    /// A value of exactly zero means no fixed position, and the reference object's position is used
    /// instead.
    /// </summary>
    public Vector3 m_faceTowardsPosition = Vector3.zero;
    public Transform m_faceTowardsObject;
    public CESSubjectType m_referenceObjType;
    public Vector3 m_offset = Vector3.zero;
    /// <summary>
    /// This is both the turn's duration for the timer and the divisor of the angle; zero or less
    /// snaps immediately.
    /// </summary>
    public float m_faceSpeed = 10.0f;
    //Internal
    private Transform m_theSubject;
    private Transform m_refObject;
    private float m_angle;
    private Timer m_timer;
    /// <summary>
    /// These hold the baseline of m_faceTowardsPosition taken in Init, and every subscription
    /// update is passed this baseline.
    /// </summary>
    public float m_originalX, m_originalY, m_originalZ;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.FaceObject;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_face.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.FaceObject);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_otherObjectToRotate = theObject.ValidateCESMapping<Transform>("m_otherObjectToRotate", m_otherObjectToRotate);
        if (m_otherObjectToRotate)
        {
            referenceList.Add(new CESReferenceObject(m_otherObjectToRotate.gameObject, CESObjectType.Action));
        }

        m_faceTowardsObject = theObject.ValidateCESMapping<Transform>("m_faceTowardsObject", m_faceTowardsObject);
        if (m_faceTowardsObject)
        {
            referenceList.Add(new CESReferenceObject(m_faceTowardsObject.gameObject, CESObjectType.Action));
        }
    }

    public override void MapSubscriptions()
    {
        // Each subscription feeds one axis of m_faceTowardsPosition through its matching Update
        // method.
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("X Position", UpdateX));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Y Position", UpdateY));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Z Position", UpdateZ));
    }
    public void UpdateX(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_faceTowardsPosition.x, m_originalX, theValue, method);
    }
    public void UpdateY(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_faceTowardsPosition.y, m_originalY, theValue, method);
    }
    public void UpdateZ(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_faceTowardsPosition.z, m_originalZ, theValue, method);
    }


    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        m_timer = new Timer();

        if (m_parent.m_subjectType == CESSubjectType.No_Player_Indicated)
        {
            m_theSubject = m_otherObjectToRotate;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (player)
            {
                m_theSubject = player.transform;
            }
        }

        // The face target is resolved separately from the subject, using its own subject type.
        if (m_referenceObjType == CESSubjectType.No_Player_Indicated)
        {
            m_refObject = m_faceTowardsObject;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_referenceObjType);
            if (player)
            {
                m_refObject = player.transform;
            }
        }

        // Captured from the configured position, so that later subscription updates are measured
        // from it.
        m_originalX = m_faceTowardsPosition.x;
        m_originalY = m_faceTowardsPosition.y;
        m_originalZ = m_faceTowardsPosition.z;
    }

    public override void DoWork()
    {
        if (m_theSubject == null)
        {
            return;
        }

        // Subscriptions are applied before the target is read, so a published position takes
        // effect in this same call.
        m_parent.UpdateSubscriptions();

        Vector3 lookPos = (m_faceTowardsPosition == Vector3.zero ? m_refObject.position : m_faceTowardsPosition);
        Vector3 actLookPos = lookPos + m_offset;

        Vector3 newDir = actLookPos - m_theSubject.position;
        // Zeroing y keeps the angle horizontal, so only yaw is computed here.
        newDir.y = 0.0f;
        newDir.Normalize();

        m_angle = Vector3.Angle(m_theSubject.forward, newDir);
        // The cross product is checked against up to find the side. The result is positive when
        // the target lies to the right, which keeps the angle positive; otherwise the angle is
        // negated so that Rotate turns left.
        float dirCross = Mathf.Sign(Vector3.Dot(Vector3.Cross(m_theSubject.forward, newDir), Vector3.up));
        if (dirCross < 0)
        {
            m_angle *= -1.0f;
        }

        //minor support for instant tweening.
        if (m_faceSpeed <= 0)
        {
            CompleteFacing();
            m_parent.ActionCompleted = true;
        }
        else
        {
            m_timer.StartTiming();
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (m_timer.IsTiming())
        {
            // Updates here change only the final LookAt target, because m_angle was fixed in
            // DoWork.
            m_parent.UpdateSubscriptions();

            // Each frame turns angle times frame time over the duration. For an angle of 90 and an
            // m_faceSpeed of 2, a 0.02 second frame turns 0.9 degrees, which adds up to about 90
            // degrees over 2 seconds.
            float rotAmt = (m_angle * Time.deltaTime) / m_faceSpeed;
            m_theSubject.Rotate(Vector3.up, rotAmt);
            if (m_timer.IsRunElapsed(m_faceSpeed))
            {
                // The snap corrects any leftover from frame timing. LookAt uses the full target
                // point, so a height difference also tilts the subject.
                CompleteFacing();

                m_timer.StopTiming();
                m_parent.ActionCompleted = true;
            }
        }
    }

    private void CompleteFacing()
    {
        Vector3 lookPos = (m_faceTowardsPosition == Vector3.zero ? m_refObject.position : m_faceTowardsPosition);
        Vector3 actLookPos = lookPos + m_offset;
        m_theSubject.LookAt(actLookPos);
    }

    public override void OnInterrupt()
    {
        // Stops the turn where it is; the action is not marked complete.
        m_timer.StopTiming();
    }

    public override bool UsesProgressBar()
    {
        // Shown only while a timed turn is running.
        return m_parent.IsActivated && !m_parent.ActionCompleted && m_faceSpeed > 0.0f;
    }
    public override float ProgressBarPct
    {
        get
        {
            if (m_timer != null)
            {
                return m_timer.GetElapsedPercentage(m_faceSpeed);
            }
            else
            {
                return 0.0f;
            }
        }
    }
}
