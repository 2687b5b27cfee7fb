/*
 * Sets whether the companion may sit. Init caches the companion's FoxAnimController through
 * PlayerManager, and DoWork writes m_enableSit to AllowSitting and completes the action at once.
 */
using UnityEngine;

public class CES2ActionTaskAllowCompanionSit : CESActionTask 
{
    public bool m_enableSit;
    private FoxAnimController m_theCompanion;

    public override ActionTaskType GetTaskType() { return ActionTaskType.AllowCompanionSit; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_sit.png"; }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowCompanionSit);
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        // The companion is looked up whatever subject type the parent action names.
        GameObject player = PlayerManager.GetPlayer(ActorType.Companion);
        if (player)
        {
            this.m_theCompanion = player.GetComponent<FoxAnimController>();
        }
    }

    public override void DoWork()
    {
        this.m_theCompanion.AllowSitting = m_enableSit;
        m_parent.ActionCompleted = true;
    }
}
