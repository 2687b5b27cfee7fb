/*
 * Shows the co-op popup through the UI manager as a gameplay action task, and finishes the parent
 * action in the same call once the popup has been requested.
 */
using System.Xml.Serialization;

public class CES2ActionTaskCoopPopup : CESActionTask
{
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.ShowCoopPopup;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_coop_tutorial.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ShowCoopPopup);
    }

    public override void DoWork()
    {
        // Without a game state manager the task returns before completing, so the parent action
        // stays incomplete and no popup is shown.
        if (!GamestateManager.HasInstance())
            return;

        UIManager uiManager = Game.AcquireComponent<UIManager>();
        uiManager.ShowCoopPopup();
        m_parent.ActionCompleted = true;
    }
}
