/*
 * Tests the global wind against a threshold: either its overall speed, or its signed x component
 * when direction matters. It shows the current wind speed to one decimal as extra text.
 */
using UnityEngine;

public class CES2ConditionTaskWeatherEffect : CESConditionTask
{
    public bool m_considerDirection = false;
    public float m_windSpeedThreshold = 1.0f;
    public bool m_windForward = true;

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.WeatherEffect; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_weather.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.WeatherEffect)); }

    //-------------------------------------------------------------------------

    public override void CheckConditions()
    {
        if (m_considerDirection)
        {
            // In directional mode, forward needs x at or above the threshold and backward needs x
            // at or below its negative. With a threshold of 1, an x of -1.5 satisfies backward,
            // and an x of 0.5 satisfies neither.
            m_parent.ConditionSatisfied = (m_windForward && WeatherManager.WindVelocity.x >= m_windSpeedThreshold) ||
                                            (!m_windForward && WeatherManager.WindVelocity.x <= -m_windSpeedThreshold);
        }
        else
        {
            m_parent.ConditionSatisfied = (WeatherManager.WindSpeed >= m_windSpeedThreshold);
        }
    }

    public override bool HasExtraText() { return true; }
    public override string GetExtraText() { return WeatherManager.WindSpeed.ToString("N1"); }
}
