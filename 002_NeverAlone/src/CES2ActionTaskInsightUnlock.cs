/*
 * Unlocks an insight by id through the SaveLoadManager. When that call returns true, it shows the
 * insight icon and plays the unlock sound, unless capture mode is on or m_showIcon is false. The
 * action completes in every case, including an empty id.
 */
using UnityEngine;


public class CES2ActionTaskInsightUnlock : CESActionTask
{
    public string m_insightId;
    public bool m_showIcon = true;


    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.InsightUnlock;
    }


    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_insight.png";
    }


    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.InsightUnlock);
    }


    public override void DoWork()
    {
        SaveLoadManager man = Game.AcquireComponent<SaveLoadManager>();

        if (!string.IsNullOrEmpty(m_insightId))
        {
            if (man.InsightUnlocked(m_insightId, false, false))
            {
                if (!GameObjectSingleton<GamestateManager>.Instance.CaptureMode && m_showIcon)
                {
                    UIManager ui = Game.AcquireComponent<UIManager>();
                    // The sound plays even when no UIManager is found; only the icon depends on
                    // it.
                    if (ui != null)
                    {
                        ui.ShowInsightIcon(m_insightId, false, false);
                    }
                    AudioController.Play("Sfx_Insight_Unlocked");
                }
            }
        }

        m_parent.ActionCompleted = true;
    }
}
