using UnityEngine;

/// <summary>
/// Digs into the object: while interact is held its MorphGroup advances by m_digRate a second, and
/// the dig ends when the group is fully morphed or interact is let go.
/// </summary>
public class DigBehavior : InteractiveBehavior
{
	public float m_digRate = 0.5f;

	private MorphGroup m_morphGroup;

	public override bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (!base.Begin(obj, trigger))
			return false;
		m_morphGroup = obj.GetComponentInChildren<MorphGroup>();
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsActive)
			return;

		if (!m_animCtrl.InputProxy.IsInteractHeld() || m_morphGroup == null)
		{
			End();
			EndInteraction();
			return;
		}

		float value = Mathf.Clamp01(m_morphGroup.GetValue() + m_digRate * Time.deltaTime);
		m_morphGroup.SetValue(value);
		if (value >= 1.0f)
		{
			End();
			EndInteraction();
		}
	}
}
