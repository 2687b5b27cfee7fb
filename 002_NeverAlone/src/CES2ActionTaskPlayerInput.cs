/*
 * Turns player input on or off as a one-shot action: the inspector flag is inverted into
 * InputSystem's ignore flag, the action completes, and a coroutine from BELVONIACinematicUtils is
 * started on the GamestateManager singleton.
 */
using UnityEngine;

public class CES2ActionTaskPlayerInput : CESActionTask
{
	
	public bool m_enableInput;

	public override ActionTaskType GetTaskType() { return ActionTaskType.EnablePlayerInput; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_input.png"; } //Return path from ActionTask to Icon in assets folder

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Input) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EnablePlayerInput);
	}

	public override void DoWork()
	{
		InputSystem.SetPlayerInputIgnored(!m_enableInput);
		m_parent.ActionCompleted = true;
		GameObjectSingleton<GamestateManager>.Instance.StartCoroutine(BELVONIACinematicUtils.FixAIPausedAfterCinematicCoroutine());
	}
}
