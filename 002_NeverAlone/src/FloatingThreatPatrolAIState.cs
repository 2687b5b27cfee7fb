/*
 * Patrol state: turns spline following on for its duration. Each frame it moves Passive and
 * Aggressive threats along the path, and Aggressive ones also scan for targets to chase.
 */
using UnityEngine;

public class FloatingThreatPatrolAIState : FloatingThreatAIState
{
    public FloatingThreatPatrolAIState(int stateId, GameObject obj) : base(stateId, obj)
    {
    }

    public override void OnEnter(int previousStateID = -1)
    {
        base.OnEnter(previousStateID);

        m_threatAI.FollowPath = true;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Patterned threats do nothing while in this state.
        if ((m_threatAI.m_behaviorType != FloatingThreatBehaviorType.Passive) &&
            (m_threatAI.m_behaviorType != FloatingThreatBehaviorType.Aggressive))
        {
            return;
        }

        m_threatAI.UpdatePath();

        if (m_threatAI.m_behaviorType == FloatingThreatBehaviorType.Aggressive)
        {
            m_threatAI.ScanForPersuitTargets();
        }
    }

    public override void OnExit()
    {
        base.OnExit();

        m_threatAI.FollowPath = false;
    }
}
