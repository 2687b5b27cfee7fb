/*
 * Switches the time-of-day effects of the active zone's environment manager on or off, then
 * completes the action.
 */
using System.Xml.Serialization;

public class CES2ActionTaskEnvironmental : CESActionTask
{
    public bool m_enableEnvFx;
    private Endurance m_theSubject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EnvironmentalEffects;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_environment.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EnvironmentalEffects);
    }

    public override void DoWork()
    {
        Zone activeZone = ZoneManager.Instance.ActiveZoneObject;
        // With no active zone, or no environment manager in it, the task returns early and the
        // action stays incomplete.
        if (activeZone == null)
            return;

        EnvironmentManager m_ambientMgr = activeZone.EnvironmentManager;
        if (m_ambientMgr == null)
            return;

        // The flag is inverted: enabling effects clears the suspension, and disabling them sets
        // it.
        m_ambientMgr.SuspendTimeOfDayEffects = !m_enableEnvFx;

        m_parent.ActionCompleted = true;
    }
}
