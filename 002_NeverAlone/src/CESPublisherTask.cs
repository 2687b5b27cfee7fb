using UnityEngine;

/// <summary>
/// Base of the tasks that give a CES2Publisher its value. The publisher (or its formula) calls
/// DoUpdate on every tick; PublishValue gives the current value.
/// </summary>
public abstract class CESPublisherTask : CESTask
{
	protected CES2Publisher m_parent;

	public abstract float PublishValue();

	public void SetParent(CES2Publisher parent)
	{
		m_parent = parent;
	}

	public override Color GetExtraColor()
	{
		return (m_parent != null && !m_parent.m_disabled) ? Color.green : Color.gray;
	}
}
