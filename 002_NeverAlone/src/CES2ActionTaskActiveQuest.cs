using UnityEngine;

/////////////////////////////////////////////////////
// Sets the active quest.
/////////////////////////////////////////////////////
public class CES2ActionTaskActiveQuest : CESActionTask
{
	// The name of the quest to activate or clear...depending on m_clearQuest;
	public string m_questName;
	public int m_questIdx;
	public bool m_clearQuest;
	//////////////////////////////
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.SetActiveQuest;
	}
	
	//////////////////////////////
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_quest.png";
	}
	
	////////////////////////////////////////////
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.SetActiveQuest);
	}
	
	/////////////////////////////
	public override void DoWork()
	{
		// Check to see if we want to clear the quest or activate;
		if(m_clearQuest)
		{
			QuestSystem.Instance.ClearActiveQuest();
			m_parent.ActionCompleted = true;
		}
		else
		{
			// Activate a specific quest;
			QuestItem questItem = QuestSystem.Instance.FindQuest(m_questName);
			// An unknown quest name leaves the action incomplete, so it never finishes.
			if(questItem != null)
			{
				// The quest is stored by its UniqueID, not by name.
				QuestSystem.Instance.ActiveQuestID = questItem.UniqueID;
				
				m_parent.ActionCompleted = true;
			}
		}
	}
}
