/*
 * Checks whether a humanoid is on a ladder or a rope, and optionally whether it is a specific one.
 * Init takes the subject from the assigned controller or from the selected player's
 * HumanoidAnimController. CheckConditions looks only at the chosen traversal kind, matches the
 * optional mount or rope object, and reports false in every other case.
 */
using UnityEngine;

public class CES2ConditionTaskTraversal : CESConditionTask
{
    public HumanoidAnimController m_otherTraversalSubject = null;
    public TraversalType m_traversalSystemType = TraversalType.Ladder;
    public Transform m_ladderMountObject = null;
    public UltimateRope m_ropeObject = null;

    private HumanoidAnimController m_theSubject = null;

    //-------------------------------------------------------------------------

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.Traversal; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_ladder.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Traversal)); }

    public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
    {
        // Each of the three optional references is validated and written back, and it is listed
        // only when present.
        m_otherTraversalSubject = theObject.ValidateCESMapping<HumanoidAnimController>("m_otherTraversalSubject", m_otherTraversalSubject);
        if (m_otherTraversalSubject)
            referenceList.Add(new CESReferenceObject(m_otherTraversalSubject.gameObject, CESObjectType.Condition));

        m_ladderMountObject = theObject.ValidateCESMapping<Transform>("m_ladderMountObject", m_ladderMountObject);
        if (m_ladderMountObject)
            referenceList.Add(new CESReferenceObject(m_ladderMountObject.gameObject, CESObjectType.Condition));

        m_ropeObject = theObject.ValidateCESMapping<UltimateRope>("m_ropeObject", m_ropeObject);
        if (m_ropeObject)
            referenceList.Add(new CESReferenceObject(m_ropeObject.gameObject, CESObjectType.Condition));
    }

    //-------------------------------------------------------------------------

	public override void Init(CES2Condition parent)
    {
        base.Init(parent);

        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_otherTraversalSubject;
        }
        else
        {
            GameObject playerObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (playerObject)
                m_theSubject = playerObject.GetComponent<HumanoidAnimController>();
        }
    }

	public override void CheckConditions()
    {
        if (m_theSubject == null)
        { m_parent.ConditionSatisfied = false; return; }

        // The ladder branch is entered only while the subject is on a ladder. If Ladder is chosen
        // and the subject is on a rope, the else-if is skipped because the type does not match,
        // and the check reaches the final false.
        if (m_traversalSystemType == TraversalType.Ladder && m_theSubject.IsOnLadder)
        {
            // A null mount object accepts any ladder. Otherwise it must be the same mount the
            // subject reports.
            if (m_ladderMountObject == null
                || m_ladderMountObject == m_theSubject.LadderMountObject)
            {
                m_parent.ConditionSatisfied = true;
                return;
            }
        }
        else if (m_traversalSystemType == TraversalType.Rope && m_theSubject.IsOnRope)
        {
            // The same rule applies to ropes: null accepts any rope, otherwise the subject's
            // active rope must be this one.
            if (m_ropeObject == null
                || m_ropeObject == m_theSubject.ActiveRope)
            {
                m_parent.ConditionSatisfied = true;
                return;
            }
        }

        // Reached when the subject is not on the chosen kind of traversal, or when the specific
        // object does not match.
        m_parent.ConditionSatisfied = false;
	}
}
