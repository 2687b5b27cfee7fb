using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A CES node that runs a condition task: once it is activated the task checks its condition on
/// every tick, and when ConditionSatisfied is set the post-delay follows, then the node is complete.
/// </summary>
[System.Serializable]
public class CES2Condition : CES2Object
{
	public CESConditionTask m_task;
	public ComparisonType m_varCompType;

	public CES2Condition() {}

	public CES2Condition(string name, CauseAndEffectSystem system) : base(name, system) {}

	public bool ConditionSatisfied { get; set; }

	public static string GetTaskTypeName(CESConditionTask.ConditionTaskType taskType)
	{
		return taskType.ToString();
	}

	public override CESObjectType GetCESType() { return CESObjectType.Condition; }
	public override bool CanDoPreTimer() { return true; }
	public override bool CanDoPostTimer() { return true; }
	public override Color GetDefaultColor() { return new Color(0.9F, 0.7F, 0.2F); }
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

		ConditionSatisfied = false;
		if(m_task != null)
			m_task.Reset();
	}

	public override void Update()
	{
		base.Update();

		// While the post-delay runs the condition is no longer checked.
		if(m_disabled || !IsActivated || IsComplete || m_delayTimer.IsTiming())
			return;

		if(m_task != null)
			m_task.CheckConditions();
		else
			ConditionSatisfied = true;

		if(ConditionSatisfied)
			Finish();
	}

	public override void Term()
	{
		if(m_task != null)
			m_task.Term();

		base.Term();
	}

	public void CopyTask(CESConditionTask task)
	{
		m_task = Object.Instantiate(task);
	}
}
