/*
 * Enables or disables the girl actor's bola ability. Init caches her GirlAnimController through
 * PlayerManager, and DoWork applies m_allowBola and completes the action in a single call.
 */
using UnityEngine;

public class CES2ActionTaskAllowBola : CESActionTask 
{
	public bool m_allowBola = true;
	private GirlAnimController m_theSubject = null;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AllowBola; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_allow_bola.png"; }
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowBola);
	}
	
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		GameObject player = PlayerManager.GetPlayer(ActorType.Girl);
		if (player)
		{
			this.m_theSubject = player.GetComponent<GirlAnimController>();
		}
	}
	
	public override void DoWork()
	{
		// If Init found no girl player or controller, DoWork does nothing and the action stays
		// incomplete.
		if (this.m_theSubject != null)
		{
			this.m_theSubject.EnableBola(this.m_allowBola);
			m_parent.ActionCompleted = true;
		}
	}
}
