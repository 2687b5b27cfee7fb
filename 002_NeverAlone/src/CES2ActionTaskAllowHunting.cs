/*
 * Sets whether the companion may hunt. Init caches the companion's FoxAnimController, and DoWork
 * writes m_allowHunting to CanHunt and completes the action, or does nothing if no controller was
 * found.
 */
using UnityEngine;

public class CES2ActionTaskAllowHunting : CESActionTask 
{
	public bool						m_allowHunting = true;
	private FoxAnimController		m_theSubject = null;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AllowHunting; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_allow_hunting.png"; }
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowHunting);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		// This is always the companion, whatever subject type the parent action names.
		GameObject player = PlayerManager.GetPlayer(ActorType.Companion);
		if (player)
		{
			this.m_theSubject = player.GetComponent<FoxAnimController>();
		}
	}
	
	public override void DoWork()
	{
		if (this.m_theSubject != null)
		{
			this.m_theSubject.CanHunt = m_allowHunting;
			m_parent.ActionCompleted = true;
		}
	}
}
