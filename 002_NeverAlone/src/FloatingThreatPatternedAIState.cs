/*
 * Patterned state: for Patterned threats, it toggles the extend/retract animation on entry and
 * again each time the current pose's hold time elapses.
 */
using UnityEngine;

public class FloatingThreatPatternedAIState : FloatingThreatAIState
{
    public FloatingThreatPatternedAIState(int stateId, GameObject obj) : base(stateId, obj)
    {
    }

    public override void OnEnter(int previousStateID = -1)
    {
        base.OnEnter(previousStateID);

        // Toggling on entry makes the first pose change happen at once instead of after a hold.
        m_threatAI.PlayPatternedAnimation();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_threatAI.m_behaviorType != FloatingThreatBehaviorType.Patterned)
        {
            return;
        }

        if (m_threatAI.IsPatternChangeTime)
        {
            m_threatAI.PlayPatternedAnimation();
        }
    }
}
