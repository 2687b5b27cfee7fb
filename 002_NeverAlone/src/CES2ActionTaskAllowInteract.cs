/*
 * Sets whether the parent action's player subject may interact, then fires ActorCanInteractUpdated
 * and completes the action, all in one DoWork call.
 */
using UnityEngine;



public class CES2ActionTaskAllowInteract : CESActionTask 
{
	public bool				m_allowInteract = true;
	private CharacterAnimBase	m_theSubject = null;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AllowInteract; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_allow_interact.png"; }
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowInteract);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		// The Other subject type resolves no subject, so DoWork then does nothing.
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
			this.m_theSubject.AllowInteraction = m_allowInteract;
			// Raised after AllowInteraction changes, so listeners see the new value; the event's
			// source is this task's GameObject, not the subject.
			GameEventManager.Instance.FireEvent(GameEvent.ActorCanInteractUpdated, gameObject, null);
			m_parent.ActionCompleted = true;
		}
	}
}
