using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A CES node that runs an action task: DoWork once it is activated, then DoUpdate on every tick
/// until the task sets ActionCompleted; the post-delay follows, then the node is complete. Values of
/// publishers reach the task through its subscription pairings.
/// </summary>
[System.Serializable]
public class CES2Action : CES2Object
{
	public delegate void SubscriptionDelegate(float theValue, PublisherUpdateMethod method);

	public CESActionTask m_task;
	/// <summary>
	/// Which publisher drives which of the task's subscribable values, and how.
	/// </summary>
	public List<SubscriptionPairing> m_subscriptionPairings = new List<SubscriptionPairing>();

	private List<SubscriptionPackage2> m_subscriptionPackages = new List<SubscriptionPackage2>();
	private bool m_workStarted;

	public CES2Action() {}

	public CES2Action(string name, CauseAndEffectSystem system) : base(name, system) {}

	public bool ActionCompleted { get; set; }

	/// <summary>
	/// Filled by the task's MapSubscriptions: the values it lets publishers drive.
	/// </summary>
	public List<SubscriptionPackage2> SubscriptionPackageList
	{
		get { return m_subscriptionPackages; }
	}

	public static string GetTaskTypeName(ActionTaskType taskType)
	{
		return taskType.ToString();
	}

	public override CESObjectType GetCESType() { return CESObjectType.Action; }
	public override bool CanDoPreTimer() { return true; }
	public override bool CanDoPostTimer() { return true; }
	public override Color GetDefaultColor() { return new Color(0.2F, 0.5F, 0.9F); }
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

	public override bool CanBeInterrupted()
	{
		return m_interruptType == CESInterruptType.All;
	}

	public override void Init()
	{
		base.Init();

		m_subscriptionPackages = new List<SubscriptionPackage2>();
		if(m_task != null)
		{
			m_task.Init(this);
			m_task.MapSubscriptions();
		}
	}

	public override void Reset()
	{
		base.Reset();

		ActionCompleted = false;
		m_workStarted = false;
		if(m_task != null)
			m_task.Reset();
	}

	public override void Update()
	{
		base.Update();

		if(m_disabled || !IsActivated || IsComplete)
			return;

		if(!m_workStarted)
		{
			m_workStarted = true;
			if(m_task != null)
				m_task.DoWork();
			else
				ActionCompleted = true;
		}
		else if(!ActionCompleted)
		{
			m_task.DoUpdate();
		}

		if(ActionCompleted && !m_delayTimer.IsTiming())
			Finish();
	}

	public override void DoFixedUpdate()
	{
		if(m_disabled || !m_workStarted || ActionCompleted || IsComplete)
			return;

		if(m_task.UsesFixedUpdateLoop)
			m_task.DoFixedUpdate();
	}

	/// <summary>
	/// A task stopped while it runs (a Disable link, a reset, the system's end) is interrupted first.
	/// </summary>
	public override void Term()
	{
		if(m_task != null)
		{
			if(m_workStarted && !ActionCompleted && CanBeInterrupted())
				m_task.OnInterrupt();
			m_task.Term();
		}

		base.Term();
	}

	public void CopyTask(CESActionTask task)
	{
		m_task = Object.Instantiate(task);
	}

	public bool HasSubscriptionPairing(string variableName)
	{
		foreach(SubscriptionPairing pairing in m_subscriptionPairings)
		{
			if(pairing != null && pairing.m_variableName == variableName)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Hands each paired publisher's current value to the task's function of that name.
	/// </summary>
	public void UpdateSubscriptions()
	{
		foreach(SubscriptionPairing pairing in m_subscriptionPairings)
		{
			CES2Publisher publisher = m_system.FindObjectByID(pairing.m_publisherId) as CES2Publisher;
			if(publisher == null || publisher.m_disabled)
				continue;

			float value = publisher.PublishValue();
			foreach(SubscriptionPackage2 package in m_subscriptionPackages)
			{
				if(package.m_variableName == pairing.m_variableName && package.m_updateFn != null)
					package.m_updateFn(value, pairing.m_updateMethod);
			}
		}
	}

	/// <summary>
	/// Override takes the published value; Scaled and Additive apply it to the original value.
	/// </summary>
	public void UpdateSubscriptionValue(ref float target, float original, float theValue, PublisherUpdateMethod method)
	{
		switch(method)
		{
			case PublisherUpdateMethod.Override: target = theValue; break;
			case PublisherUpdateMethod.Scaled: target = original * theValue; break;
			case PublisherUpdateMethod.Additive: target = original + theValue; break;
		}
	}

	/// <summary>
	/// The scrub percentage has no original: Scaled and Additive apply the value to the current one.
	/// </summary>
	public void UpdateScrubPercentage(ref float scrub, float theValue, PublisherUpdateMethod method)
	{
		switch(method)
		{
			case PublisherUpdateMethod.Override: scrub = theValue; break;
			case PublisherUpdateMethod.Scaled: scrub *= theValue; break;
			case PublisherUpdateMethod.Additive: scrub += theValue; break;
		}
	}
}
