/*
 * Drives a rabbit's fleeing behaviour: entering starts a timer and picks a flee destination, each
 * update picks a new one when the rabbit reports the flee path is due, switches to the
 * trapped-alert state if cornered, and arrival plays an escape animation whose "Escaped" event
 * cleans the rabbit up.
 */
using UnityEngine;

public class RabbitAIFleeState : RabbitAIState
{		
	public RabbitAIFleeState(int stateId, GameObject obj) : base(stateId, obj){}

	// ****************************************************************
	public override void OnEnter(int previousStateID = -1)
	{
		base.OnEnter(previousStateID);

		m_rabbitAI.PlayScanForDangerAnimation(false);
		m_rabbitAI.PlayPanicAnimation(false);
		m_rabbitAI.ShouldUpdatePath = true;
		m_rabbitAI.StartFleeUpdateTimer();
		m_rabbitAI.SetFleeDestination();
		m_rabbitAI.ClampSpeed = 1f;
	}

	// ****************************************************************
	public override void OnUpdate()
	{
		base.OnUpdate();

		if(m_rabbitAI.ShouldUpdateFleePath)
		{
			m_rabbitAI.ShouldUpdatePath = true;
			m_rabbitAI.SetFleeDestination();
		}

		if(m_rabbitAI.IsTrapped)
		{
			// UpdateDestination below still runs this frame after the state change is requested.
			m_rabbitAI.GotoState(RabbitAI.RabbitStateId.AlertTrapped);
		}

		m_rabbitAI.UpdateDestination();
	}

	// ****************************************************************
	public override void OnReachedDestination(bool arriving)
	{
		m_rabbitAI.PlayEscapeAnimation();
	}

	/// <summary>
	/// Fires when the animation hits an event.
	/// </summary>
	public override void OnAnimationEventFired(string paramName)
	{
		switch(paramName)
		{
		// Any other event name is ignored in this state.
		case "Escaped":
			{
				m_rabbitAI.CleanUp();
				break;
			}
		}
	}
}
