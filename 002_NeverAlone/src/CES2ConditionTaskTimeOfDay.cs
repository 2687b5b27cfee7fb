/*
 * Compares the active zone's day or night state with m_dayTime and stores whether they match in
 * the parent condition.
 */
using UnityEngine;

public class CES2ConditionTaskTimeOfDay : CESConditionTask
{
	public bool m_dayTime = true;

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.TimeOfDay; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_timeofday.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.TimeOfDay)); }

    public override void CheckConditions()
    {
        Zone activeZone = ZoneManager.Instance.ActiveZoneObject;
        // With no active zone the method returns without writing anything, so the parent keeps
        // whatever result it held before.
        if (activeZone == null)
            return;

        EnvironmentManager envMgr = activeZone.EnvironmentManager;
		if (envMgr == null)
		{ m_parent.ConditionSatisfied = false; return; }

		m_parent.ConditionSatisfied = (envMgr.IsDayTime == m_dayTime);
	}
}
