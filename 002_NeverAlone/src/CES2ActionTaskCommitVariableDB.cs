/*
 * Commits the variable database entry named by m_varKey, but only when the gamestate manager
 * exists and the parent reports its system as active. In every case the action completes in the
 * same call.
 */
using UnityEngine;

/// <summary>
/// Commit Variable DB task.
/// </summary>
public class CES2ActionTaskCommitVariableDB : CESActionTask
{
	public string							m_varKey;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.CommitVariableDB;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_commitvar.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CommitVariableDB);
	}
	
	public override void DoWork()
	{
		if(GameObjectSingleton<GamestateManager>.Instance && m_parent.IsSystemActive)
		{
			VariableDatabase vardb = Game.Acquire<VariableDatabase>();
			// A missing database simply completes the action.
			if(vardb == null)
			{
				m_parent.ActionCompleted = true;
				return;
			}

			vardb.Commit(m_varKey);
		}
		m_parent.ActionCompleted = true;
	}
}
