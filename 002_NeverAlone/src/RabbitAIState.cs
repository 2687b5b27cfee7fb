using UnityEngine;

/// <summary>
/// A state of the rabbit's AI; it finds the RabbitAI on the actor.
/// </summary>
public class RabbitAIState : AIState
{
	protected RabbitAI m_rabbitAI;

	public RabbitAIState(int stateId, GameObject obj) : base(stateId, obj)
	{
		m_rabbitAI = obj.GetComponent<RabbitAI>();
	}
}
