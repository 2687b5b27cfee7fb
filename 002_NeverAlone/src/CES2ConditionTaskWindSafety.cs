/*
 * Reports whether a character is protected from wind by any of three enabled means: holding a grab
 * post, standing in wind cover or hunkering down. Init resolves the character once.
 * CheckConditions tries the means in that order and stops at the first that applies.
 */
using UnityEngine;

public class CES2ConditionTaskWindSafety : CESConditionTask
{
	public CharacterAnimBase m_otherWindSafetySubject = null;
	public bool m_useWindCover = true;
	public bool m_useGrabPosts = true;
	public bool m_useHunkerDown = true;

	private CharacterAnimBase m_theSubject = null;

    //-------------------------------------------------------------------------

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.WindSafety; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_wind.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.WindSafety)); }

    public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
    {
        m_otherWindSafetySubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherWindSafetySubject", m_otherWindSafetySubject);
        if (m_otherWindSafetySubject)
            referenceList.Add(new CESReferenceObject(m_otherWindSafetySubject.gameObject, CESObjectType.Condition));
    }

    //-------------------------------------------------------------------------

    public override void Init(CES2Condition parent)
	{
		base.Init(parent);

		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherWindSafetySubject;
		}
		else
		{
			GameObject playerObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (playerObject != null)
				m_theSubject = playerObject.GetComponent<CharacterAnimBase>();
		}
	}

	public override void CheckConditions()
	{
		if (m_theSubject == null)
		{ m_parent.ConditionSatisfied = false; return; }

		// The grab component is looked up on every check rather than cached; if it is absent, this
		// means is simply skipped.
		WindGrabBehavior windGrab = m_theSubject.GetComponent<WindGrabBehavior>();
		// A grab counts only while the behavior is active and actually holds an interactive
		// object.
		if (m_useGrabPosts && windGrab != null && windGrab.IsActive && windGrab.InteractiveObject != null)
		{
			m_parent.ConditionSatisfied = true;
			return;
		}

		if (m_useWindCover && m_theSubject.InWindCoverPosition)
		{
			m_parent.ConditionSatisfied = true;
			return;
		}

		if (m_useHunkerDown && m_theSubject.IsHunkeringDown)
		{
			m_parent.ConditionSatisfied = true;
			return;
		}

		// Reached when no enabled means applies, including when all three flags are off.
		m_parent.ConditionSatisfied = false;

	}
}
