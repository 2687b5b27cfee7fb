/*
 * Reads one axis of a Transform's position, rotation or scale, in world or local space, and
 * compares it with one or two thresholds. Init picks the Transform: the assigned object, or the
 * selected player's transform. CheckConditions extracts the vector, selects the axis and moves
 * negative angles into the positive range. It then applies the parent's comparison type, adding a
 * second comparison and an And/Or join when range mode is on.
 */
using UnityEngine;

public class CES2ConditionTaskTransformValue : CESConditionTask
{
    public Transform m_otherTransformObject = null;

    public TransformValueType m_valueType;
    public MathUtils.AxisDirection m_compareAxis;
    public float m_compareValue = 0.0f;
    public float m_compareValue2 = 0.0f;
    public bool m_compareToRange = false;
    public ComparisonType m_varCompType2;
    public IterativeLogicType m_logicType = IterativeLogicType.And;
    public bool m_useGlobalValues = true;

    private Transform m_theSubject = null;

    //-------------------------------------------------------------------------

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.TransformValue; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_transform.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.TransformValue)); }

    public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
    {
        // The validated mapping is written back before use, and the object is added to the
        // reference list only when one is present.
        m_otherTransformObject = theObject.ValidateCESMapping<Transform>("m_otherTransformObject", m_otherTransformObject);
        if (m_otherTransformObject)
            referenceList.Add(new CESReferenceObject(m_otherTransformObject.gameObject, CESObjectType.Condition));
    }

    //-------------------------------------------------------------------------

    public override void Init(CES2Condition parent)
    {
        base.Init(parent);

        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_otherTransformObject;
        }
        else
        {
            GameObject playerObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (playerObject)
                m_theSubject = playerObject.transform;
        }
    }

    //-------------------------------------------------------------------------

    public override void CheckConditions()
    {
        if (m_theSubject == null)
        { m_parent.ConditionSatisfied = false; return; }

        // An unrecognized value type or axis leaves the zero default, so the value compared is 0.
        Vector3 objectValue = Vector3.zero;
        switch (m_valueType)
        {
            // Global mode uses world position, world Euler angles and lossyScale. Local mode uses
            // the values relative to the parent transform.
            case TransformValueType.Position: objectValue = (m_useGlobalValues) ? m_theSubject.position : m_theSubject.localPosition; break;
            case TransformValueType.Rotation: objectValue = (m_useGlobalValues) ? m_theSubject.eulerAngles : m_theSubject.localEulerAngles; break;
            case TransformValueType.Scale: objectValue = (m_useGlobalValues) ? m_theSubject.lossyScale : m_theSubject.localScale; break;
        }

        float compareValue = 0.0f;
        switch (m_compareAxis)
        {
            case MathUtils.AxisDirection.X_Axis: compareValue = objectValue.x; break;
            case MathUtils.AxisDirection.Y_Axis: compareValue = objectValue.y; break;
            case MathUtils.AxisDirection.Z_Axis: compareValue = objectValue.z; break;
        }

        // Convert negative degree values to positive values.
        if (m_valueType == TransformValueType.Rotation && compareValue < 0.0f)
            compareValue += 360.0f;

        // In range mode, the parent's comparison type applies to m_compareValue and m_varCompType2
        // applies to m_compareValue2. With GreaterThan 10 and LessThan 20 joined by And, 15 passes
        // and 25 fails. Joined by Or, 25 passes because it is above 10.
        if (m_compareToRange)
        {
            bool comparison1 = false;
            bool comparison2 = false;

            // Any comparison type other than GreaterThan or LessThan falls through to exact float
            // equality. The same fallback applies to the second comparison below.
            if (m_parent.m_varCompType == ComparisonType.GreaterThan)
                comparison1 = compareValue > m_compareValue;
            else if (m_parent.m_varCompType == ComparisonType.LessThan)
                comparison1 = compareValue < m_compareValue;
            else
                comparison1 = compareValue == m_compareValue;

            if (m_varCompType2 == ComparisonType.GreaterThan)
                comparison2 = compareValue > m_compareValue2;
            else if (m_varCompType2 == ComparisonType.LessThan)
                comparison2 = compareValue < m_compareValue2;
            else
                comparison2 = compareValue == m_compareValue2;

            if (m_logicType == IterativeLogicType.And)
                m_parent.ConditionSatisfied = (comparison1 && comparison2);
            else
                m_parent.ConditionSatisfied = (comparison1 || comparison2);
        }
        else
        {
            // Single mode uses only the first threshold and the parent's comparison type.
            if (m_parent.m_varCompType == ComparisonType.GreaterThan)
                m_parent.ConditionSatisfied = compareValue > m_compareValue;
            else if (m_parent.m_varCompType == ComparisonType.LessThan)
                m_parent.ConditionSatisfied = compareValue < m_compareValue;
            else
                m_parent.ConditionSatisfied = compareValue == m_compareValue;
        }
    }
}
