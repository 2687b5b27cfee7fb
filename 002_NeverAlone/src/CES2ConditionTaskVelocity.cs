/*
 * Compares an object's velocity with either a fixed value or a second object's velocity. The
 * velocity comes from a VelocityAggregate's smoothed velocity when one is present, otherwise from
 * a non-kinematic Rigidbody. Init resolves the subject and the optional reference and caches their
 * components and validity once. CheckConditions works on squared magnitudes, signed by the x
 * direction unless m_velocityAbsolute is set, and applies the parent's comparison type.
 * GetExtraText reports the subject's plain speed.
 */
using UnityEngine;

public class CES2ConditionTaskVelocity : CESConditionTask
{
    public GameObject m_otherVelocitySubject = null;
    public bool m_velocityAbsolute = false;
    public float m_velocityComparisonValue = 0.0f;
    public bool m_useVelocityReference = false;
    public CESSubjectType m_velocityRefType;
    public GameObject m_otherVelocityReference = null;

    private GameObject m_theSubject = null;
    private VelocityAggregate m_velocity = null;
    private Rigidbody m_rigidbody = null;
    private bool m_validSubject = false;

    private GameObject m_theReference = null;
    private VelocityAggregate m_velocityRef = null;
    private Rigidbody m_rigidbodyRef = null;
    private bool m_validReference = false;

    //-------------------------------------------------------------------------

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.Velocity; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_velocity.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Velocity)); }

    public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
    {
        // The reference object is always validated, but it is added to the list only when
        // reference mode is on.
        m_otherVelocitySubject = theObject.ValidateCESMapping("m_otherVelocitySubject", m_otherVelocitySubject);
        if (m_otherVelocitySubject)
            referenceList.Add(new CESReferenceObject(m_otherVelocitySubject, CESObjectType.Condition));

        m_otherVelocityReference = theObject.ValidateCESMapping("m_otherVelocityReference", m_otherVelocityReference);
        if (m_useVelocityReference && m_otherVelocityReference)
            referenceList.Add(new CESReferenceObject(m_otherVelocityReference, CESObjectType.Condition));
    }

    //-------------------------------------------------------------------------

    public override void Init(CES2Condition parent)
    {
        base.Init(parent);

        // Subject
        if (m_parent.m_subjectType == CESSubjectType.Other)
            m_theSubject = m_otherVelocitySubject;
        else
            m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);

        // Reference
        if (m_useVelocityReference)
        {
            if (m_velocityRefType == CESSubjectType.Other)
                m_theReference = m_otherVelocityReference;
            else
                m_theReference = PlayerManager.GetPlayer(m_velocityRefType);
        }

        // Subject Setup
        m_validSubject = false;
        // A subject is valid if it has a VelocityAggregate, or a Rigidbody that is not kinematic.
        // A kinematic body alone is rejected.
        if (m_theSubject != null)
        {
            m_velocity = m_theSubject.GetComponent<VelocityAggregate>();
            m_rigidbody = m_theSubject.GetComponent<Rigidbody>();

            m_validSubject = (m_velocity != null)
                            || (m_rigidbody != null && !m_rigidbody.isKinematic);
        }

        // Reference Setup
        m_validReference = false;
        // The reference is checked the same way, and m_validReference is consulted before
        // reading it.
        if (m_theReference != null)
        {
            m_velocityRef = m_theReference.GetComponent<VelocityAggregate>();
            m_rigidbodyRef = m_theReference.GetComponent<Rigidbody>();

            m_validReference = (m_velocityRef != null)
                            || (m_rigidbodyRef != null && !m_rigidbodyRef.isKinematic);
        }
    }

    public override void CheckConditions()
    {
        // An invalid subject, or an invalid reference in reference mode, makes the condition false
        // without reading any velocity.
        if (!m_validSubject || (m_useVelocityReference && !m_validReference))
        {
            m_parent.ConditionSatisfied = false;
            return;
        }

        // Subject
        float subjectVelocity = (m_velocity != null) ?
                m_velocity.GetSmoothedVelocity().sqrMagnitude
                : m_rigidbody.velocity.sqrMagnitude;

        // Squared speeds avoid square roots. In signed mode the sign of x then marks direction, so
        // a velocity of (-3,4,0) gives 25 * -1 = -25. Mathf.Sign treats an x of 0 as positive.
        if (!m_velocityAbsolute)
            subjectVelocity *= Mathf.Sign((m_velocity != null) ? m_velocity.GetSmoothedVelocity().x : m_rigidbody.velocity.x);

        // Reference
        float referenceVelocity = 0.0f;
        // The reference velocity gets the same squaring and signing, so both sides are on one
        // scale.
        if (m_useVelocityReference)
        {
            referenceVelocity = (m_velocityRef != null) ?
                m_velocityRef.GetSmoothedVelocity().sqrMagnitude
                : m_rigidbodyRef.velocity.sqrMagnitude;

            if (!m_velocityAbsolute)
                referenceVelocity *= Mathf.Sign((m_velocityRef != null) ? m_velocityRef.GetSmoothedVelocity().x : m_rigidbodyRef.velocity.x);
        }
        else
        {
            // Without a reference, the fixed value is passed through MathUtils.Square and
            // multiplied by its own sign, so a negative entry stays negative, like a subject
            // moving toward negative x in signed mode.
            referenceVelocity = MathUtils.Square(m_velocityComparisonValue) * Mathf.Sign(m_velocityComparisonValue);
        }

        // Comparison
        switch (m_parent.m_varCompType)
        {
            // Equals needs an exact match of the two squared, signed floats.
            case ComparisonType.Equals: m_parent.ConditionSatisfied = (subjectVelocity == referenceVelocity); break;
            case ComparisonType.GreaterThan: m_parent.ConditionSatisfied = (subjectVelocity > referenceVelocity); break;
            case ComparisonType.LessThan: m_parent.ConditionSatisfied = (subjectVelocity < referenceVelocity); break;
        }
	}

    public override bool HasExtraText() { return true; }
    public override string GetExtraText()
    {
        // Shows the unsquared magnitude to two decimals, read from the same source CheckConditions
        // prefers.
        float vel = (m_velocity != null) ?
                        m_velocity.GetSmoothedVelocity().magnitude
                        : m_rigidbody.velocity.magnitude;

        return vel.ToString("N2");
    }
}
