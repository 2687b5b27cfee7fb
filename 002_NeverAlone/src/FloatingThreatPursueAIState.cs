/*
 * Chase state: signals aggression on entry, then moves Aggressive threats toward the current
 * target each frame until PursueTarget forces Retreat.
 */
using UnityEngine;

public class FloatingThreatPursueAIState : FloatingThreatAIState
{
    public FloatingThreatPursueAIState(int stateId, GameObject obj) : base(stateId, obj)
    {
    }

    public override void OnEnter(int previousStateID = -1)
    {
        base.OnEnter(previousStateID);

        m_threatAI.BecomeAggressive(true);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_threatAI.m_behaviorType != FloatingThreatBehaviorType.Aggressive)
        {
            return;
        }

        m_threatAI.PursueTarget();        
    }
}
