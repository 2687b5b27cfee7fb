/*
 * Sets whether players take damage by writing a flag on the PlayerHealthManager, then completes
 * the action in the same call.
 */
using System.Xml.Serialization;

public class CES2ActionTaskEnablePlayerDamage : CESActionTask
{
    public bool m_enablePlayerDamage = true;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EnablePlayerDamage;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_godmode.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EnablePlayerDamage);
    }

    public override void DoWork()
    {
        PlayerHealthManager playerHealthManager = Game.AcquireComponent<PlayerHealthManager>();
        if (playerHealthManager != null)
            playerHealthManager.EnableDamage = m_enablePlayerDamage;
        // The action completes even when no PlayerHealthManager is found, and damage is left
        // unchanged in that case.
        m_parent.ActionCompleted = true;
    }
}
