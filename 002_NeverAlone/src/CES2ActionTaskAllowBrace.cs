/*
 * Sets whether the parent action's player subject may brace, then fires ActorCanBraceUpdated and
 * completes the action, all in one DoWork call.
 */
using UnityEngine;



public class CES2ActionTaskAllowBrace : CESActionTask 
{
	public bool				m_allowBrace = true;
	private CharacterAnimBase	m_theSubject = null;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AllowBrace; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_allow_brace.png"; }
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowBrace);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		// The Other subject type resolves no subject here, so DoWork then does nothing and the
		// action never completes.
		if (m_parent.m_subjectType != CESSubjectType.Other)
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player != null)
			{
				this.m_theSubject = player.GetComponent<CharacterAnimBase>();
			}
		}
	}
	
	public override void DoWork()
	{
		if (this.m_theSubject != null)
		{
			this.m_theSubject.AllowBrace = m_allowBrace;
			// Fired after the flag is set, so listeners read the new value.
			GameEventManager.Instance.FireEvent(GameEvent.ActorCanBraceUpdated, gameObject, null); 
			m_parent.ActionCompleted = true;
		}
	}
}
