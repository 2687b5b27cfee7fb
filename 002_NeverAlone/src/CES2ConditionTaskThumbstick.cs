/*
 * Tests a player's desired movement input against one direction. Horizontal mode reads
 * DesiredSpeed, vertical mode reads DesiredVertical, and in both the sign must agree with
 * m_thumbPositive. Init only looks up player subjects, so with subject type Other no subject is
 * assigned and every check reports false.
 */
using UnityEngine;

public class CES2ConditionTaskThumbstick : CESConditionTask
{
    public bool m_thumbHorizontal = false;
    public bool m_thumbPositive = false;

    private CharacterAnimBase m_theSubject = null;

    //-------------------------------------------------------------------------

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.Thumbstick; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_thumbstick.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Input) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Thumbstick)); }

    //-------------------------------------------------------------------------

    public override void Init(CES2Condition parent)
    {
        base.Init(parent);

        if (m_parent.m_subjectType != CESSubjectType.Other)
        {
            GameObject playerObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (playerObject)
                m_theSubject = playerObject.GetComponent<CharacterAnimBase>();
        }
    }

    public override void CheckConditions()
    {
        if (m_theSubject == null)
        { m_parent.ConditionSatisfied = false; return; }

        if (m_thumbHorizontal)
        {
            // Horizontal values under 0.1 in magnitude count as no input, so 0.05 fails even when
            // positive input is wanted.
            if (Mathf.Abs(m_theSubject.DesiredSpeed) < 0.1f)
            {
                m_parent.ConditionSatisfied = false;
                return;
            }

            m_parent.ConditionSatisfied = (m_thumbPositive && m_theSubject.DesiredSpeed > 0.0f || !m_thumbPositive && m_theSubject.DesiredSpeed < 0.0f);
        }
        else
        {
            // The vertical dead zone is wider at 0.5. A value of -0.7 satisfies a negative
            // request, while -0.3 fails in either direction.
            if (Mathf.Abs(m_theSubject.DesiredVertical) < 0.5f)
            {
                m_parent.ConditionSatisfied = false;
                return;
            }

            m_parent.ConditionSatisfied = (m_thumbPositive && m_theSubject.DesiredVertical > 0.0f || !m_thumbPositive && m_theSubject.DesiredVertical < 0.0f);
        }
    }
}
