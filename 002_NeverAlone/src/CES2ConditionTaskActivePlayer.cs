/*
 * Condition task that tests whether the girl or the companion, chosen by the parent's subject
 * type, is the human-controlled character, with an option that also requires the other one to be
 * AI. Init caches both characters' CharacterAnimBase components whatever the subject type is.
 * CheckConditions works out AI control for each of them from their InputProxy.
 */
using UnityEngine;

public class CES2ConditionTaskActivePlayer : CESConditionTask
{
	/// <summary>
	/// When true, the other character must be AI controlled for the condition to pass.
	/// </summary>
	public bool m_activePlayerExclusive;

	private CharacterAnimBase m_theGirl;
	private CharacterAnimBase m_theCompanion;

	public CES2ConditionTaskActivePlayer() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.ActivePlayer;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_active_player.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.ActivePlayer);
	}

	public override void Init(CES2Condition parent)
	{
		base.Init(parent);

		GameObject girlObj = PlayerManager.GetPlayer(ActorType.Girl);
		if(girlObj)
			m_theGirl = girlObj.GetComponent<CharacterAnimBase>();

		GameObject compObj = PlayerManager.GetPlayer(ActorType.Companion);
		if(compObj)
			m_theCompanion = compObj.GetComponent<CharacterAnimBase>();
	}

	public override void CheckConditions()
	{
		// If the character the subject type asks for was not found, the condition fails at once.
		if((m_parent.m_subjectType == CESSubjectType.Girl && m_theGirl == null) || (m_parent.m_subjectType == CESSubjectType.Companion && m_theCompanion == null))
		{
			m_parent.ConditionSatisfied = false;
			return;
		}

		// A missing character or a missing InputProxy counts as not AI, so a null companion leaves
		// companionIsAI false.
		bool girlIsAI = (m_theGirl != null && m_theGirl.InputProxy != null && m_theGirl.InputProxy.IsAI());
		bool companionIsAI = (m_theCompanion != null && m_theCompanion.InputProxy != null && m_theCompanion.InputProxy.IsAI());

		// Example with subject Girl and a human-controlled girl: if exclusive is false the result
		// is true, and if exclusive is true it passes only when the companion is AI. An
		// AI-controlled subject, or a subject type other than Girl or Companion, falls to the
		// final else and gives false.
		if(m_parent.m_subjectType == CESSubjectType.Girl && !girlIsAI)
		{
			// If the designer is only looking for the girl, the companion must be AI controlled
			if(m_activePlayerExclusive)
				m_parent.ConditionSatisfied = companionIsAI;
			else
				m_parent.ConditionSatisfied = true;
		}
		else if(m_parent.m_subjectType == CESSubjectType.Companion && !companionIsAI)
		{
			// If the designer is only looking for the companion, the girl must be AI controlled
			if(m_activePlayerExclusive)
				m_parent.ConditionSatisfied = girlIsAI;
			else
				m_parent.ConditionSatisfied = true;
		}
		else
			m_parent.ConditionSatisfied = false;
	}
}
