/*
 * Sets whether players may switch as a one-shot action: when a GamestateManager exists its
 * ProhibitPlayerSwitching flag takes the inspector value and ActorCanSwitchUpdated is fired with
 * this task's GameObject; without a manager nothing is set, yet the action still completes.
 */
using UnityEngine;

public class CES2ActionTaskProhibitPlayerSwitch : CESActionTask
{
	public bool m_prohibitSwitch = true;

	public override ActionTaskType GetTaskType() { return ActionTaskType.ProhibitPlayerSwitch; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_prohibitswitch.png"; } //Return path from ActionTask to Icon in assets folder
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Input) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ProhibitPlayerSwitch);
	}

	public override void DoWork()
	{
		if (GameObjectSingleton<GamestateManager>.HasInstance())
		{
			GameObjectSingleton<GamestateManager>.Instance.ProhibitPlayerSwitching = m_prohibitSwitch;
			
			GameEventManager.Instance.FireEvent(GameEvent.ActorCanSwitchUpdated, gameObject);
		}
		
		m_parent.ActionCompleted = true;
	}
}
