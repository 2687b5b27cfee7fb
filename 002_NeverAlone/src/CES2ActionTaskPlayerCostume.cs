/*
 * Switches the girl's costume as a one-shot action: DoWork looks up the PlayerCostume component on
 * the Girl actor, assigns the costume chosen in the inspector and marks the action complete in the
 * same call.
 */
using UnityEngine;

public class CES2ActionTaskPlayerCostume : CESActionTask
{

	public CostumeType m_costumeType;

	public override ActionTaskType GetTaskType() { return ActionTaskType.PlayerCostume; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_costume.png"; } //Return path from ActionTask to Icon in assets folder

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.PlayerCostume);
	}

	public override void DoWork()
	{
		PlayerCostume playerCostume = PlayerManager.GetComponent<PlayerCostume>(ActorType.Girl);
		playerCostume.Costume = m_costumeType;
		m_parent.ActionCompleted = true;
	}
}
