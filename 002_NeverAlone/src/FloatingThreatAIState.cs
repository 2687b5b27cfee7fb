/*
 * Shared base for the floating-threat states; it caches the actor's FloatingThreatAI for its
 * subclasses to drive.
 */
using UnityEngine;

public class FloatingThreatAIState : AIState
{
    public FloatingThreatAIState(int stateId, GameObject obj) : base(stateId, obj)
    {
        m_threatAI = m_actor.GetComponent<FloatingThreatAI>();
    }

    protected FloatingThreatAI m_threatAI = null;    
}
