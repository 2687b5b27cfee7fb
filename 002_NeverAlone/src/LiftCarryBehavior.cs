using UnityEngine;

/// <summary>
/// Lifts the object, carries it at m_carryOffset above the actor, and puts it down in front once a
/// stop is requested. With an Animator the PickUp and PutDown animations decide when the girl holds
/// it (GirlAnimController.IsCarrying); without one it is held and released at once.
/// </summary>
public class LiftCarryBehavior : InteractiveBehavior
{
	public enum EventType
	{
		PickedUp,
		Dropped,
	}

	public Vector3 m_carryOffset = new Vector3(0.0f, 2.0f, 0.0f);
	public float m_putDownDistance = 0.75f;

	private GirlAnimController m_girlCtrl;
	private bool m_held;
	private bool m_wasHeld;

	protected override void Awake()
	{
		base.Awake();
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	private bool Animated { get { return m_animCtrl.LayerCount > 0; } }

	private bool Held
	{
		get { return (m_girlCtrl != null) ? m_girlCtrl.IsCarrying : m_held; }
		set
		{
			m_held = value;
			if (m_girlCtrl != null)
			{
				m_girlCtrl.IsCarrying = value;
				m_girlCtrl.LiftCarryEventType = value ? EventType.PickedUp : EventType.Dropped;
			}
		}
	}

	public override bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (!base.Begin(obj, trigger))
			return false;

		m_wasHeld = false;
		if (m_girlCtrl != null)
			m_girlCtrl.LiftCarryEventType = EventType.PickedUp;
		if (Animated)
			m_animCtrl.SetAnimFlag("PickUp", true);
		else
			Held = true;
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsActive)
			return;
		if (m_interactiveObject == null)
		{
			End();
			EndInteraction();
			return;
		}

		if (Held)
		{
			m_wasHeld = true;
			m_interactiveObject.transform.position = transform.position + m_carryOffset;
			if (m_animCtrl.InputProxy.IsInteractStopRequested(true))
			{
				if (Animated)
					m_animCtrl.SetAnimFlag("PutDown", true);
				else
					Held = false;
			}
		}
		else if (m_wasHeld)
		{
			float ahead = m_animCtrl.IsForwardDirection ? m_putDownDistance : -m_putDownDistance;
			m_interactiveObject.transform.position = transform.position + new Vector3(ahead, 0.0f, 0.0f);
			End();
			EndInteraction();
		}
	}
}
