/*
 * Ends the game through the GamestateManager singleton, then marks the action complete right after
 * that call returns.
 */
using System.Xml.Serialization;
using UnityEngine;

public class CES2ActionTaskEndLevel : CESActionTask
{
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EndLevel;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_endlevel.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EndLevel);
    }

    public override void DoWork()
    {
        GamestateManager.Instance.EndGame();

        m_parent.ActionCompleted = true;
    }
}
