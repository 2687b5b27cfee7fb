/*
 * Condition task with no inputs and no subject; every check sets the parent's ConditionSatisfied
 * to true.
 */
using UnityEngine;

public class CES2ConditionTaskAlwaysTrue : CESConditionTask
{
	public CES2ConditionTaskAlwaysTrue() : base()
	{
	}

	public override CESConditionTask.ConditionTaskType GetTaskType()
	{
		return ConditionTaskType.AlwaysTrue;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_condition_true.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.AlwaysTrue);
	}

	public override void CheckConditions()
	{
		m_parent.ConditionSatisfied = true;
	}
}
