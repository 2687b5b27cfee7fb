/// <summary>
/// Condition task that compares the quest system's active quest with m_questName by title, or, when
/// m_noQuest is set, checks that no quest is active. If m_noQuest is false and no quest is active,
/// ConditionSatisfied is left unwritten and keeps its previous value.
/// </summary>
public class CES2ConditionTaskActiveQuest : CESConditionTask
{
	public string m_questName;
	public int m_questIdx;
	public bool m_noQuest;

	public CES2ConditionTaskActiveQuest() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.ActiveQuest;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_quest.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.ActiveQuest);
	}

	public override void CheckConditions()
	{
		QuestItem activeQuest = Singleton<QuestSystem>.Instance.ActiveQuest;
		if(m_noQuest)
			m_parent.ConditionSatisfied = activeQuest == null;
		else if(activeQuest != null)
			m_parent.ConditionSatisfied = activeQuest.m_title == m_questName;
	}
}
