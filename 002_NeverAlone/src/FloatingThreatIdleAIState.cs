/*
 * Idle state with no behavior of its own beyond the base AIState.
 */
using UnityEngine;

public class FloatingThreatIdleAIState : FloatingThreatAIState
{
    public FloatingThreatIdleAIState(int stateId, GameObject obj) : base(stateId, obj)
    {
    }
}
