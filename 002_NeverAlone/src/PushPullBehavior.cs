using UnityEngine;

/// <summary>
/// Pushes or pulls the object along the level's X axis: while interact is held the object keeps
/// its distance to the actor, and letting go ends the interaction.
/// </summary>
public class PushPullBehavior : InteractiveBehavior
{
	private float m_offsetX;

	public override bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (!base.Begin(obj, trigger))
			return false;
		m_offsetX = obj.transform.position.x - transform.position.x;
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsActive)
			return;

		if (m_interactiveObject == null || !m_animCtrl.InputProxy.IsInteractHeld())
		{
			End();
			EndInteraction();
			return;
		}

		Vector3 pos = m_interactiveObject.transform.position;
		pos.x = transform.position.x + m_offsetX;
		m_interactiveObject.transform.position = pos;
	}
}
