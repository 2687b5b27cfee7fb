/*
 * Sends the game back to the main menu as a one-shot action, calling Game.QuitToMainMenu and then
 * marking the action complete in the same DoWork call.
 */
using UnityEngine;

public class CES2ActionTaskResetGame : CESActionTask
{
	public override ActionTaskType GetTaskType() { return ActionTaskType.ResetGame; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_resetgame.png"; } //Return path from ActionTask to Icon in assets folder

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Demo) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ResetGame);
	}

	public override void DoWork()
	{
		Game.QuitToMainMenu();
		m_parent.ActionCompleted = true;
	}
}
