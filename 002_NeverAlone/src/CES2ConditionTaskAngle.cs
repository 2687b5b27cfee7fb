/*
 * Condition task that measures the angle between one local axis of a subject transform and a
 * reference axis, then compares it with m_angleCompareValue using the parent's comparison type.
 * The reference axis is either a world axis or an axis of another transform. Init picks the
 * subject, and CheckConditions rebuilds both direction vectors on every call, so it follows
 * rotation as it happens.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskAngle : CESConditionTask
{
	public Transform m_otherAngleObject;
	public MathUtils.AxisDirection m_angleAxis;
	/// <summary>
	/// When true, the reference axis is a world axis and m_angleReference is ignored.
	/// </summary>
	public bool m_angleRefGlobal = true;
	public float m_angleCompareValue;
	public Transform m_angleReference;
	public MathUtils.AxisDirection m_angleRefAxis;

	private Transform m_theSubject;

	public CES2ConditionTaskAngle() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.Angle;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_angle.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.Angle);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherAngleObject = theObject.ValidateCESMapping<Transform>("m_otherAngleObject", m_otherAngleObject);
		if(m_otherAngleObject)
			referenceList.Add(new CESReferenceObject(m_otherAngleObject.gameObject, CESObjectType.Condition));
		m_angleReference = theObject.ValidateCESMapping<Transform>("m_angleReference", m_angleReference);
		if(m_angleReference)
			referenceList.Add(new CESReferenceObject(m_angleReference.gameObject, CESObjectType.Condition));
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherAngleObject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player)
				m_theSubject = player.transform;
		}
	}

	public override void CheckConditions()
	{
		// A local reference needs m_angleReference; without it, or without a subject, the
		// condition fails.
		if(m_theSubject == null || (!m_angleRefGlobal && m_angleReference == null))
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		// Both vectors start at zero and are set by the two switches below.
		Vector3 subjAngle = Vector3.zero;
		Vector3 refAngle = Vector3.zero;

		switch(m_angleAxis)
		{
		case MathUtils.AxisDirection.X_Axis:
			subjAngle = m_theSubject.right;
			break;
		case MathUtils.AxisDirection.Y_Axis:
			subjAngle = m_theSubject.up;
			break;
		case MathUtils.AxisDirection.Z_Axis:
			subjAngle = m_theSubject.forward;
			break;
		}

		switch(m_angleRefAxis)
		{
		case MathUtils.AxisDirection.X_Axis:
			refAngle = m_angleRefGlobal ? Vector3.right : m_angleReference.right;
			break;
		case MathUtils.AxisDirection.Y_Axis:
			refAngle = m_angleRefGlobal ? Vector3.up : m_angleReference.up;
			break;
		case MathUtils.AxisDirection.Z_Axis:
			refAngle = m_angleRefGlobal ? Vector3.forward : m_angleReference.forward;
			break;
		}

		subjAngle.Normalize();
		refAngle.Normalize();

		// Vector3.Angle returns an unsigned angle between 0 and 180 degrees, so the direction of
		// rotation is lost. For example, a subject forward tilted 30 degrees to either side of
		// world forward gives 30 in both cases.
		float angle = Mathf.Abs(Vector3.Angle(subjAngle, refAngle));

		// GreaterThan and LessThan are strict. Any other comparison type uses exact float
		// equality, so with a compare value of 30 only an angle of exactly 30.0 passes.
		if (m_parent.m_varCompType == ComparisonType.GreaterThan)
			m_parent.ConditionSatisfied = angle > m_angleCompareValue;
		else if (m_parent.m_varCompType == ComparisonType.LessThan)
			m_parent.ConditionSatisfied = angle < m_angleCompareValue;
		else
			m_parent.ConditionSatisfied = angle == m_angleCompareValue;
	}
}
