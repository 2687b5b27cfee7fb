/*
 * Retreat state: drops aggression and starts the pursuit cooldown on entry. Each frame it steers
 * Aggressive threats back to the retreat point until they arrive and switch to Patrol.
 */
using UnityEngine;

public class FloatingThreatRetreatAIState : FloatingThreatAIState
{
    public FloatingThreatRetreatAIState(int stateId, GameObject obj) : base(stateId, obj)
    {
    }

    public override void OnEnter(int previousStateID = -1)
    {
        base.OnEnter(previousStateID);

        m_threatAI.BecomeAggressive(false);
        m_threatAI.StartCooldown();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_threatAI.m_behaviorType != FloatingThreatBehaviorType.Aggressive)
        {
            return;
        }

        m_threatAI.ReturnToPath();
    }
}
