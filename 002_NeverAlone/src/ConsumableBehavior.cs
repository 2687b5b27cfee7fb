using UnityEngine;

/// <summary>
/// Consumes the object: it is used up after m_consumeDuration seconds and gives back
/// m_enduranceRestored endurance when the zone keeps an endurance meter.
/// </summary>
public class ConsumableBehavior : InteractiveBehavior
{
	public float m_consumeDuration = 1.0f;
	public float m_enduranceRestored = 25.0f;

	private Timer m_timer = new Timer();

	public override bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (!base.Begin(obj, trigger))
			return false;
		m_timer.StartTiming();
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsActive || !m_timer.IsRunElapsed(m_consumeDuration))
			return;

		m_timer.StopTiming();
		if (GameObjectUniqueSingleton<EnduranceManager>.HasInstance())
			GameObjectUniqueSingleton<EnduranceManager>.Instance.Recover(m_enduranceRestored);
		if (m_interactiveObject != null)
			Destroy(m_interactiveObject);
		End();
		EndInteraction();
	}
}
