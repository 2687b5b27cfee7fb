/*
 * Publishes one float for the actions subscribed to it in a cause-and-effect system. The task is
 * refreshed on each Update, and its raw value passes through DoArithmeticOnPublishedValue. Init
 * must run first so the task knows its parent node. CES2Action.UpdateSubscriptions reads
 * PublishValue and skips disabled publishers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A CES node that publishes a value for the actions subscribed to it. Its task is updated on every
/// tick and gives the raw value, which the publisher scales and offsets.
/// </summary>
[System.Serializable]
public class CES2Publisher : CES2Object
{
	[SerializeField] protected CESPublisherTask m_task;
	public float m_scale = 1.0F;
	public float m_offset = 0.0F;

	public CES2Publisher() {}

	public CES2Publisher(string name, CauseAndEffectSystem system) : base(name, system) {}

	public CESPublisherTask Task
	{
		get { return m_task; }
		set { m_task = value; }
	}

	public override CESObjectType GetCESType() { return CESObjectType.Publisher; }
	public override bool CanDoPreTimer() { return false; }
	public override bool CanDoPostTimer() { return false; }
	public override Color GetDefaultColor() { return new Color(0.1F, 0.7F, 0.6F); }
	public override CESTask GetTask() { return m_task; }

	public override string GetTaskIconPath()
	{
		return (m_task != null) ? m_task.GetTaskIconPath() : string.Empty;
	}

	public override void GatherReferences(ref List<CESReferenceObject> referenceList)
	{
		if(m_task != null)
			m_task.AddReferences(this, ref referenceList);
	}

	public override void Init()
	{
		base.Init();

		if(m_task != null)
			m_task.SetParent(this);
	}

	public override void Update()
	{
		base.Update();

		// Unlike the other node kinds, this has no activation or completion check; only m_disabled
		// stops the task from updating.
		if(!m_disabled && m_task != null)
			m_task.DoUpdate();
	}

	public override void Term()
	{
		if(m_task != null)
			m_task.Term();

		base.Term();
	}

	public virtual float PublishValue()
	{
		// With scale 3 and offset 1, a raw value of 2 gives 7. Without a task the result is 0, not
		// the offset.
		return (m_task != null) ? DoArithmeticOnPublishedValue(m_task.PublishValue()) : 0.0F;
	}

	public float DoArithmeticOnPublishedValue(float rawValue)
	{
		return (rawValue * m_scale) + m_offset;
	}

	public void CopyTask(CESPublisherTask task)
	{
		m_task = Object.Instantiate(task);
	}
}
