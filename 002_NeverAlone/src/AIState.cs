using UnityEngine;

/// <summary>
/// A state of a BaseAI's machine, identified by an int. The AI calls the hooks as it enters,
/// updates and leaves the state, reaches a destination, or hears an animation event.
/// </summary>
public class AIState
{
	protected int m_stateId;
	protected GameObject m_actor;

	public AIState(int stateId, GameObject actor)
	{
		m_stateId = stateId;
		m_actor = actor;
	}

	public virtual void OnEnter(int previousStateID = -1) { }
	public virtual void OnUpdate() { }
	public virtual void OnExit() { }
	public virtual void OnAnimationEventFired(string paramName) { }
	public virtual void OnReachedDestination(bool arriving) { }
}
