/*
 * Condition task that is true when a legacy Animation is playing and the state whose name matches
 * m_animationClip's name is enabled. Init takes a snapshot of the component's states into
 * m_clipInfo, caching each name. CheckConditions scans that list, so states added to the component
 * after Init are not seen.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ConditionTaskAnimationClip : CESConditionTask
{
	public Animation m_animationSubject;
	public AnimationClip m_animationClip;

	/// <summary>
	/// Built in Init, and left empty when no animation subject is mapped.
	/// </summary>
	private List<ClipInfo> m_clipInfo;

	public class ClipInfo
	{
		public AnimationState m_state;
		public string m_name;
	}

	public CES2ConditionTaskAnimationClip() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.AnimationClip;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_animclip.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.AnimationClip);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_animationSubject = theObject.ValidateCESMapping<Animation>("m_animationSubject", m_animationSubject);
		if(m_animationSubject)
			referenceList.Add(new CESReferenceObject(m_animationSubject.gameObject, CESObjectType.Condition));
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);
		m_clipInfo = new List<ClipInfo>();
		// With no subject the list stays empty, and CheckConditions fails on its null check.
		if(m_animationSubject == null)
			return;
		foreach(AnimationState state in m_animationSubject)
		{
			ClipInfo info = new ClipInfo();
			info.m_state = state;
			info.m_name = state.name;
			m_clipInfo.Add(info);
		}
	}

	public override void CheckConditions()
	{
		if(m_animationSubject == null || !m_animationSubject.isPlaying)
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		// Returns at the first enabled state with a matching name. m_animationClip must be set,
		// since its name is read on every pass through the loop.
		for(int i = 0; i < m_clipInfo.Count; ++i)
		{
			ClipInfo clip = m_clipInfo[i];
			// Compare by asset name
			if(clip.m_name == m_animationClip.name && clip.m_state.enabled)
			{
				m_parent.ConditionSatisfied = true;
				return;
			}
		}

		m_parent.ConditionSatisfied = false;
	}
}
