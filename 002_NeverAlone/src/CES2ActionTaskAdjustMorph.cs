/*
 * Animates a MorphGroup's value from a start value toward a target over m_morphDuration seconds.
 * DoWork captures the start value and starts the timer. The start is either the group's current
 * value or m_morphInitialValue, and in the second case DoWork also applies it. DoUpdate then sets
 * the value each frame from elapsed time over duration, and completes the parent action once the
 * duration has run. Subscriptions can change the duration relative to the value recorded in Init,
 * or push a scrub percentage, which stops the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskAdjustMorph : CESActionTask 
{
	public MorphGroup m_morphGroup = null;
	public bool				m_morphFromCurrent;
	public float			m_morphInitialValue = 0.0f;
	public float			m_morphAmount = 0.0f;
	public bool				m_morphIsIncrement = false;
	public float			m_morphDuration = 1.0f;
	
	private Timer			m_timer = null;
	private float			m_initialMorphVal = 0.0f;
	
	public float m_originalDuration = 0.0f;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AdjustMorph; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_morph.png"; }

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AdjustMorph);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		this.m_morphGroup = theObject.ValidateCESMapping<MorphGroup>( "m_morphGroup", this.m_morphGroup);
		if (this.m_morphGroup)
		{
			referenceList.Add( new CESReferenceObject( this.m_morphGroup.gameObject, CESObjectType.Action) );
		}		
	}
	
	public override void MapSubscriptions()
	{
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Duration", new CES2Action.SubscriptionDelegate(UpdateDuration)));
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2(SCRUB_PERCENTAGE_NAME, new CES2Action.SubscriptionDelegate(UpdateScrubPercentage)));
	}
	
	public void UpdateDuration(float theValue, PublisherUpdateMethod method)
	{
		m_parent.UpdateSubscriptionValue(ref m_morphDuration, m_originalDuration, theValue, method);
	}
	
	public void UpdateScrubPercentage(float theValue, PublisherUpdateMethod method)
	{
		m_parent.UpdateScrubPercentage(ref m_scrubPercentage, theValue, method);
		StopTiming();
	}
	
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		m_timer = new Timer();
		// Kept so that subscription updates to the duration are computed from the authored value
		// rather than from an already adjusted one.
		m_originalDuration = m_morphDuration;
	}

	public override void DoWork()
	{
		if (!this.m_morphGroup)
		{
			return;
		}
		
		m_timer.StartTiming();
		m_parent.UpdateSubscriptions();
		
		if (m_morphFromCurrent)
		{
			m_initialMorphVal = m_morphGroup.GetValue();
		}
		else
		{
			m_initialMorphVal = m_morphInitialValue;
			m_morphGroup.SetValue(m_initialMorphVal);
		}
	}
	
	public override void DoUpdate()
	{
		base.DoUpdate();
		// Elapsed time over duration; for example, 0.5 s of a 2 s morph gives 0.5.
		m_scrubPercentage = m_timer.GetElapsed() / m_morphDuration;
		m_parent.UpdateSubscriptions();
		
		// Increment mode adds m_morphAmount to the start value; otherwise m_morphAmount is the
		// absolute target. With start 0.2 and amount 1.0, absolute mode gives a delta of 0.8 and a
		// value of 0.6 at half time, while increment mode gives a delta of 1.0 and a value of 0.7.
		float morphDelta = (m_morphIsIncrement ? m_morphAmount : m_morphAmount - m_initialMorphVal);
		m_morphGroup.SetValue(m_initialMorphVal + (m_scrubPercentage * morphDelta));
		if (m_timer.IsRunElapsed(m_morphDuration))
		{
			m_parent.ActionCompleted = true;
			m_timer.StopTiming();
		}
	}
	
	public void StopTiming()
	{
		m_timer.StopTiming();
	}

	public override void OnInterrupt()
	{
		m_timer.StopTiming();
		m_parent.ActionCompleted = true;
	}
	
	public override bool UsesProgressBar()
	{
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_morphDuration > 0.0f;
	}

	public override float ProgressBarPct
	{
		get
		{
			return m_timer != null ? m_timer.GetElapsedPercentage(m_morphDuration) : 0.0f;
		}
	}
}
