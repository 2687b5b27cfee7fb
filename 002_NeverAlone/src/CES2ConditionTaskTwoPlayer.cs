/*
 * Satisfied exactly when PlayerManager reports two-player play.
 */
using UnityEngine;

public class CES2ConditionTaskTwoPlayer : CESConditionTask
{
    public override ConditionTaskType GetTaskType() { return ConditionTaskType.TwoPlayer; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_two_player.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.TwoPlayer)); }

    //-------------------------------------------------------------------------

    public override void CheckConditions()
	{
        // This is read fresh on every check and needs no subject; only the base Init's parent link
        // is used.
        m_parent.ConditionSatisfied = PlayerManager.IsTwoPlayer;
	}
}
