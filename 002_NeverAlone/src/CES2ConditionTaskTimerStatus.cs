/*
 * Queries a timer kept by the parent's system, looked up by m_timerName. It checks either whether
 * the timer is running or whether it has passed m_timerDuration, and it shows the timer's elapsed
 * time as extra text.
 */
using UnityEngine;

public class CES2ConditionTaskTimerStatus : CESConditionTask
{
    public string m_timerName;

    public int m_timerIdx = 0;
    public bool m_timerCheckElapsed = false;
    public float m_timerDuration = 0.0f;

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.TimerStatus; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_stopwatch.png"; }

    public override bool HasExtraText() { return true; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.TimerStatus)); }

    //-------------------------------------------------------------------------

    public override string GetExtraText()
    {
        return m_parent.System.GetTimerElapsedString(m_timerName);
    }

    //-------------------------------------------------------------------------

    public override void CheckConditions()
    {
        // In elapsed mode the system is asked about the configured duration. Otherwise the
        // condition holds only while the named timer is timing.
        if (m_timerCheckElapsed)
            m_parent.ConditionSatisfied = m_parent.System.IsTimerElapsed(m_timerName, m_timerDuration);
        else
            m_parent.ConditionSatisfied = m_parent.System.IsTiming(m_timerName);
    }
}
