/*
 * Plays the companion's encourage animation in the configured style and then completes. The
 * companion is always looked up by ActorType.Companion, whatever the parent's subject type is; if
 * none was found at Init, DoWork returns without completing the action.
 */
using UnityEngine;


public class CES2ActionTaskFoxBoyEncourage : CESActionTask
{
    public int m_style;

    private FoxBoyAnimController m_foxBoy;


    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.FoxBoyEncourage;
    }


    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_encourage.png";
    }


    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.FoxBoyEncourage);
    }


    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        GameObject foxObj = PlayerManager.GetPlayer(ActorType.Companion);
        if(foxObj != null)
        {
            m_foxBoy = foxObj.GetComponent<FoxBoyAnimController>();
        }
    }


    public override void DoWork()
    {
        if(m_foxBoy == null)
            return;

        m_foxBoy.Encourage(m_style);
        m_parent.ActionCompleted = true;
    }
}
