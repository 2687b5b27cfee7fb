using UnityEngine;

/// <summary>
/// Holds on to a post against the wind: while interact is held the actor stays put and no wind
/// drift applies; letting go ends the grab.
/// </summary>
public class WindGrabBehavior : InteractiveBehavior
{
	private bool m_allowedWindDrift;
	private Vector3 m_holdPosition;

	public override bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (!base.Begin(obj, trigger))
			return false;
		m_allowedWindDrift = m_animCtrl.AllowWindDrift;
		m_animCtrl.AllowWindDrift = false;
		m_holdPosition = transform.position;
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsActive)
			return;

		if (!m_animCtrl.InputProxy.IsInteractHeld())
		{
			End();
			EndInteraction();
			return;
		}
		transform.position = m_holdPosition;
	}

	public override void End()
	{
		if (IsActive)
			m_animCtrl.AllowWindDrift = m_allowedWindDrift;
		base.End();
	}
}
