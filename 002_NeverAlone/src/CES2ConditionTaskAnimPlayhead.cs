/*
 * Condition task that compares an animation's normalized playback position with m_normalizedTime,
 * using either a legacy Animation component or a BasicAnimation wrapper. For an Other subject,
 * Init takes the legacy component or the mapped BasicAnimation according to m_useLegacyAnim. For a
 * player subject, Init always takes the player's BasicAnimation. CheckConditions then reads the
 * playhead on the path m_useLegacyAnim selects.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskAnimPlayhead : CESConditionTask
{
	public BasicAnimation m_otherAnimationSubject;
	public Animation m_legacyAnimationSubject;
	public bool m_useLegacyAnim;
	public float m_normalizedTime;
	/// <summary>
	/// Used on the legacy path only: it wraps normalized time into the 0 to 1 range so that loop
	/// repeats are ignored.
	/// </summary>
	public bool m_ignoreLoopCount;

	private BasicAnimation m_theMecanimSubject;
	private Animation m_theLegacySubject;

	public CES2ConditionTaskAnimPlayhead() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.AnimationPlayhead;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_anim_playhead.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AnimationPlayhead);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherAnimationSubject = theObject.ValidateCESMapping<BasicAnimation>("m_otherAnimationSubject", m_otherAnimationSubject);
		if(m_otherAnimationSubject)
			referenceList.Add(new CESReferenceObject(m_otherAnimationSubject.gameObject, CESObjectType.Condition));

		m_legacyAnimationSubject = theObject.ValidateCESMapping<Animation>("m_legacyAnimationSubject", m_legacyAnimationSubject);
		if(m_legacyAnimationSubject)
			referenceList.Add(new CESReferenceObject(m_legacyAnimationSubject.gameObject, CESObjectType.Condition));
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			if(m_useLegacyAnim)
				m_theLegacySubject = m_legacyAnimationSubject;
			else
				m_theMecanimSubject = m_otherAnimationSubject;
		}
		else
		{
			// A player subject only fills m_theMecanimSubject, so with m_useLegacyAnim set and a
			// player subject, the null check in CheckConditions fails the condition.
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(player)
				m_theMecanimSubject = player.GetComponent<BasicAnimation>();
		}
		
	}

	public override void CheckConditions()
	{
		if((m_useLegacyAnim && m_theLegacySubject == null) || (!m_useLegacyAnim && (m_theMecanimSubject == null)))
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		if (m_useLegacyAnim)
		{
			// If the legacy animation is not playing, or none of its states is enabled,
			// ConditionSatisfied is not written and keeps its last value.
			if(m_theLegacySubject.isPlaying)
			{
				foreach(AnimationState anim in m_theLegacySubject)
				{
					if(anim.enabled)
					{
						// Normalized time counts loops, so 2.25 means a quarter of the way into
						// the third play. With m_ignoreLoopCount set, 2.25 % 1 gives 0.25, and a
						// GreaterThan test against 0.2 passes.
						float time = anim.normalizedTime;
						if(m_ignoreLoopCount)
							time %= 1.0f;
						switch(m_parent.m_varCompType)
						{
						case ComparisonType.Equals:
							m_parent.ConditionSatisfied = time == m_normalizedTime;
							break;
						case ComparisonType.GreaterThan:
							m_parent.ConditionSatisfied = time > m_normalizedTime;
							break;
						case ComparisonType.LessThan:
							m_parent.ConditionSatisfied = time < m_normalizedTime;
							break;
						}
						// Only the first enabled state is compared; this break leaves the foreach.
						break;
					}
				}
			}
		}
		else
		{
			// m_ignoreLoopCount has no effect on this path; CurrentStateElapsedPct is compared as
			// it is.
			switch(m_parent.m_varCompType)
			{
			case ComparisonType.Equals:
				m_parent.ConditionSatisfied = m_theMecanimSubject.CurrentStateElapsedPct == m_normalizedTime;
				break;
			case ComparisonType.GreaterThan:
				m_parent.ConditionSatisfied = m_theMecanimSubject.CurrentStateElapsedPct > m_normalizedTime;
				break;
			case ComparisonType.LessThan:
				m_parent.ConditionSatisfied = m_theMecanimSubject.CurrentStateElapsedPct < m_normalizedTime;
				break;
			}
		}
	}
}
