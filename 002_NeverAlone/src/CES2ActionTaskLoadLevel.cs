/*
 * An action task that loads a scene whose name is built from m_levelName, and marks the action
 * complete right after requesting the load.
 */
using UnityEngine;
using System.IO;

public class CES2ActionTaskLoadLevel : CESActionTask
{
    public string m_levelName;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.LoadLevel;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_loadlevel.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.LoadLevel);
    }

    public override void DoWork()
    {
        string levelname = "Legacy_" + Path.GetFileNameWithoutExtension(m_levelName);
        Application.LoadLevel(levelname);
    	m_parent.ActionCompleted = true;
    }
}
