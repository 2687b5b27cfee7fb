/*
 * Triggers a checkpoint for the active player. It uses the assigned checkpoint when there is one,
 * and otherwise re-runs the last checkpoint stored in the save/load manager.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Checkpoint task.
/// </summary>
public class CES2ActionTaskCheckpoint : CESActionTask
{
	public Checkpoint						m_checkpoint;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.Checkpoint;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_save.png";
	}
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.Checkpoint);
	}
		
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_checkpoint = theObject.ValidateCESMapping<Checkpoint>("m_checkpoint", m_checkpoint);
		if (m_checkpoint != null)
			referenceList.Add(new CESReferenceObject(m_checkpoint.gameObject, CESObjectType.Action));
	}

	public override void DoWork()
	{
		// If the manager or its stored checkpoint is missing, no checkpoint happens, but the
		// action still completes.
		if(m_checkpoint == null)
		{
			SaveLoadManager manager = Game.AcquireComponent<SaveLoadManager>();
			if(!manager)
			{
				m_parent.ActionCompleted = true;
				return;
			}

			Checkpoint lastCP = manager.m_checkpoint;
			if(lastCP != null)
			{
				lastCP.DoCheckpoint(GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer());
			}
		}
		else
		{
			m_checkpoint.DoCheckpoint(GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer());
		}

		// Reached on every path that gets here, so this action never stays pending.
		m_parent.ActionCompleted = true;
	}
}
