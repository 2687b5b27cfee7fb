using UnityEngine;

/// <summary>
/// Lets the actor scrub through the object's animation, as when hauling a lever: while interact is
/// held, the stick in the facing direction moves the animation forward and the other way moves it
/// back. The interaction ends at the end of the animation or when interact is let go.
/// </summary>
public class ScrubbedAnimBehavior : InteractiveBehavior
{
	/// <summary>
	/// Share of the animation scrubbed per second at full stick.
	/// </summary>
	public float m_scrubRate = 0.5f;

	private BasicAnimation m_objectAnim;
	private float m_scrub;

	public override bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (!base.Begin(obj, trigger))
			return false;
		m_objectAnim = obj.GetComponentInChildren<BasicAnimation>();
		m_scrub = 0.0f;
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsActive)
			return;

		IAnimationInput input = m_animCtrl.InputProxy;
		if (!input.IsInteractHeld())
		{
			End();
			EndInteraction();
			return;
		}

		float push = input.GetDesiredSpeed() * (m_animCtrl.IsForwardDirection ? 1.0f : -1.0f);
		m_scrub = Mathf.Clamp01(m_scrub + push * m_scrubRate * Time.deltaTime);
		if (m_objectAnim != null)
			m_objectAnim.ForceAnimationPct(m_scrub);

		if (m_scrub >= 1.0f)
		{
			End();
			EndInteraction();
		}
	}
}
