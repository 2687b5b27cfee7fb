using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks an interactive object. An actor with ActorInteraction that enters it is offered the
/// object, is checked again while it stays (so holding the button can start the interaction), and
/// loses the offer when it leaves. It also says how the actor is placed for the interaction.
/// </summary>
public class InteractionTrigger : TriggerBase
{
	public InteractionType m_interactionType = InteractionType.Activate;
	/// <summary>
	/// The object offered; this trigger's own object when unset. It must hold this trigger or have
	/// it below it.
	/// </summary>
	public GameObject m_interactiveObject;
	public bool m_facingRequired = true;
	public bool m_allowInteractWhenClose = false;
	/// <summary>
	/// Seconds an activation lasts; 0 or less uses the animation's length.
	/// </summary>
	public float m_interactionDuration = 0.0f;
	/// <summary>
	/// The interaction runs until a stop is requested instead of ending on time.
	/// </summary>
	public bool m_activeWhileInteracting = false;
	public InteractionLocatorType m_locatorType = InteractionLocatorType.Dynamic;
	/// <summary>
	/// Points the actor may be moved to for a dynamic placement; the nearest one is used.
	/// </summary>
	public List<Transform> m_dynamicLocators = new List<Transform>();
	public Transform m_locatorForward;
	public Transform m_locatorBackward;
	public bool m_locateWithRotation = false;

	void Awake()
	{
		if (m_interactiveObject == null)
			m_interactiveObject = gameObject;
	}

	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
		if (m_skippedActor || m_currentTriggeringObj == null)
			return;

		ActorInteraction actor = m_currentTriggeringObj.GetComponent<ActorInteraction>();
		if (actor != null)
			actor.AddTriggeringObject(m_interactiveObject);
	}

	protected override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay(other);
		if (m_skippedActor || m_currentTriggeringObj == null)
			return;

		ActorInteraction actor = m_currentTriggeringObj.GetComponent<ActorInteraction>();
		if (actor != null)
			actor.UpdateTriggeringObject(m_interactiveObject, this);
	}

	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);
		if (m_skippedActor || m_currentTriggeringObj == null)
			return;

		ActorInteraction actor = m_currentTriggeringObj.GetComponent<ActorInteraction>();
		if (actor != null)
			actor.RemoveTriggeringObject(m_interactiveObject);
	}

	/// <summary>
	/// The point the actor must reach and face: the centre of the trigger's volume.
	/// </summary>
	public Vector3 GetInteractiveCenterPoint()
	{
		return (m_collider != null) ? m_collider.bounds.center : transform.position;
	}

	/// <summary>
	/// The dynamic locator nearest the actor in the trigger, or zero when there is none.
	/// </summary>
	public Vector3 ClosestLocator
	{
		get
		{
			Vector3 from = (m_currentTriggeringObj != null) ? m_currentTriggeringObj.position : transform.position;
			Vector3 best = Vector3.zero;
			float bestDist = float.MaxValue;
			for (int i = 0; i < m_dynamicLocators.Count; i++)
			{
				if (m_dynamicLocators[i] == null)
					continue;
				float d = (m_dynamicLocators[i].position - from).sqrMagnitude;
				if (d < bestDist)
				{
					bestDist = d;
					best = m_dynamicLocators[i].position;
				}
			}
			return best;
		}
	}
}
