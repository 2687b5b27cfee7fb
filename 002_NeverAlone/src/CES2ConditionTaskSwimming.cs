/*
 * Reports whether a chosen character's swimming and submerged states both match two configured
 * flags. Init picks the character once: the assigned one, or the player chosen by the parent
 * condition's subject type. CheckConditions then compares that character's current state on each
 * call and writes the result into the parent condition.
 */
using UnityEngine;

public class CES2ConditionTaskSwimming : CESConditionTask
{
    public CharacterAnimBase m_otherSwimmingSubject = null;
    public bool m_isSwimming = true;
    public bool m_isSubmerged = true;

    private CharacterAnimBase m_theSubject = null;

    //-------------------------------------------------------------------------

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.Swimming; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_swimming.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Swimming)); }

    public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
    {
        // The validated mapping replaces the serialized field, and the object is added to the
        // reference list only when one is present.
        m_otherSwimmingSubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherSwimmingSubject", m_otherSwimmingSubject);
        if (m_otherSwimmingSubject)
            referenceList.Add(new CESReferenceObject(m_otherSwimmingSubject.gameObject, CESObjectType.Condition));
    }

    //-------------------------------------------------------------------------

	public override void Init(CES2Condition parent)
    {
        base.Init(parent);

        // The subject is fixed here, so Init must run before CheckConditions. A player object
        // without a CharacterAnimBase leaves the subject null, and every check then reports false.
        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_otherSwimmingSubject;
        }
        else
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

        // Both flags must match. With m_isSwimming true and m_isSubmerged false, a character that
        // is swimming but also submerged fails.
        m_parent.ConditionSatisfied = (m_theSubject.IsSwimming == m_isSwimming) && (m_theSubject.IsSubmerged == m_isSubmerged);
    }
}
