/*
 * Swaps control between the two players as a one-shot action, completing whether or not a swap
 * took place.
 */
using UnityEngine;

public class CES2ActionTaskPlayerSwitch : CESActionTask
{
	public override ActionTaskType GetTaskType() { return ActionTaskType.PlayerSwitch; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_active_player.png"; } //Return path from ActionTask to Icon in assets folder
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.PlayerSwitch);
	}

	public override void DoWork()
	{
		GameObject activePlayer = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
		GameObject inactivePlayer = GameObjectSingleton<GamestateManager>.Instance.GetInactivePlayer();
		// Both an active and an inactive player must exist, or nothing changes. An active Girl
		// hands control to the Companion; in every other case the Girl becomes active.
		if (activePlayer != null && inactivePlayer != null)
		{
			GameObject Girl = GameObjectSingleton<GamestateManager>.Instance.GetPlayer(ActorType.Girl);
			if (activePlayer == Girl)
			{
				GameObjectSingleton<GamestateManager>.Instance.SetActivePlayer(ActorType.Companion);
			}
			else
			{
				GameObjectSingleton<GamestateManager>.Instance.SetActivePlayer(ActorType.Girl);
			}
		}

		m_parent.ActionCompleted = true;
	}
}
