using UnityEngine;

/// <summary>
/// Base of what an actor does with an interactive object. Behaviours live on the actor and stay
/// disabled until ActorInteraction picks one for an object, enables it and calls Begin; ending
/// hands control back through EndInteraction, which disables it again.
/// </summary>
public class InteractiveBehavior : MonoBehaviour
{
	/// <summary>
	/// Whether holding the interact button near the object may start this behaviour.
	/// </summary>
	public bool m_buttonHoldCanInitiate = true;

	protected CharacterAnimBase m_animCtrl;
	protected PathController m_pathCtrl;
	protected InteractionTrigger m_interactiveTrigger;
	protected GameObject m_interactiveObject;
	private bool m_isActive;

	protected virtual void Awake()
	{
		m_animCtrl = GetComponent<CharacterAnimBase>();
		m_pathCtrl = GetComponent<PathController>();
		enabled = false;
	}

	protected virtual void Update()
	{
	}

	public bool IsActive { get { return m_isActive; } }

	public GameObject InteractiveObject { get { return m_interactiveObject; } }

	public virtual bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		m_interactiveObject = obj;
		m_interactiveTrigger = trigger;
		m_isActive = true;
		return true;
	}

	public virtual void End()
	{
		m_isActive = false;
		m_interactiveObject = null;
	}

	protected void EndInteraction()
	{
		ActorInteraction interaction = GetComponent<ActorInteraction>();
		if (interaction != null)
			interaction.EndInteraction();
	}
}
