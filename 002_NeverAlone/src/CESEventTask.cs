using UnityEngine;

/// <summary>
/// Base of the event tasks. CES2Event calls Init when it is initialised and DoUpdate on every tick
/// while it is active; the task's callbacks set m_parent.EventTriggered.
/// </summary>
public abstract class CESEventTask : CESTask
{
	protected CES2Event m_parent;

	public abstract EventTaskType GetTaskType();

	public virtual void Init(CES2Event parent)
	{
		m_parent = parent;
	}

	/// <summary>
	/// Green once the event has fired, yellow while it is awaited, grey before activation.
	/// </summary>
	public override Color GetExtraColor()
	{
		if(m_parent == null || !m_parent.IsActivated)
			return Color.gray;
		return m_parent.EventTriggered ? Color.green : Color.yellow;
	}
}
