using UnityEngine;

/// <summary>
/// Base of the action tasks. CES2Action calls Init and MapSubscriptions when it is initialised,
/// DoWork once on activation, then DoUpdate (and DoFixedUpdate, when UsesFixedUpdateLoop) until the
/// task sets m_parent.ActionCompleted; OnInterrupt when it is stopped while running.
/// </summary>
public abstract class CESActionTask : CESTask
{
	/// <summary>
	/// Subscription name under which a publisher drives m_scrubPercentage.
	/// </summary>
	public const string SCRUB_PERCENTAGE_NAME = "Scrub";

	protected CES2Action m_parent;
	protected float m_scrubPercentage;
	/// <summary>
	/// Set at Init when the parent has a pairing for SCRUB_PERCENTAGE_NAME, so the task lets the
	/// published value take over from its own timer.
	/// </summary>
	protected bool m_scrubSubscribed;

	public abstract ActionTaskType GetTaskType();

	public abstract void DoWork();

	public static string GetCategorizedType()
	{
		return string.Empty;
	}

	public virtual void Init(CES2Action parent)
	{
		m_parent = parent;
		m_scrubPercentage = 0.0F;
		m_scrubSubscribed = parent.HasSubscriptionPairing(SCRUB_PERCENTAGE_NAME);
	}

	public virtual void MapSubscriptions() {}

	public virtual void OnInterrupt() {}

	public virtual bool UsesFixedUpdateLoop { get { return false; } }

	public virtual void DoFixedUpdate() {}

	/// <summary>
	/// Green once the action has completed, yellow while it runs, grey before.
	/// </summary>
	public override Color GetExtraColor()
	{
		if(m_parent == null || !m_parent.IsActivated)
			return Color.gray;
		return m_parent.ActionCompleted ? Color.green : Color.yellow;
	}
}
