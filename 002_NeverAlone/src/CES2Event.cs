using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A CES node that waits on an event task: once it is activated the task gets DoUpdate on every
/// tick, and when its callbacks set EventTriggered the post-delay follows, then the node is complete.
/// </summary>
[System.Serializable]
public class CES2Event : CES2Object
{
	public CESEventTask m_task;

	public CES2Event() {}

	public CES2Event(string name, CauseAndEffectSystem system) : base(name, system) {}

	public bool EventTriggered { get; set; }

	public static string GetTaskTypeName(EventTaskType taskType)
	{
		return taskType.ToString();
	}

	public override CESObjectType GetCESType() { return CESObjectType.Event; }
	public override bool CanDoPreTimer() { return true; }
	public override bool CanDoPostTimer() { return true; }
	public override Color GetDefaultColor() { return new Color(0.9F, 0.4F, 0.1F); }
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
			m_task.Init(this);
	}

	public override void Reset()
	{
		base.Reset();

		EventTriggered = false;
		if(m_task != null)
			m_task.Reset();
	}

	public override void Update()
	{
		base.Update();

		if(m_disabled || !IsActivated || IsComplete || m_delayTimer.IsTiming())
			return;

		if(m_task == null)
			EventTriggered = true;
		else if(!EventTriggered)
			m_task.DoUpdate();

		if(EventTriggered)
			Finish();
	}

	public override void Term()
	{
		if(m_task != null)
			m_task.Term();

		base.Term();
	}

	public void CopyTask(CESEventTask task)
	{
		m_task = Object.Instantiate(task);
	}
}
