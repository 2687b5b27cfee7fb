/*
 * Limits an AI's speed, either at once or along a curve over a duration. Init resolves the subject
 * in the same way as the other subject tasks and records m_clampSpeed as the base value. DoWork
 * first applies any published Clamp Speed updates. It then either writes the clamp directly or
 * starts the timer, after which DoUpdate sets ClampSpeed each frame from the curve.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Clamp AI Speed task.
/// </summary>
public class CES2ActionTaskClampAISpeed : CESActionTask
{
	public float							m_clampSpeed = 0.75f;
	public AnimationCurve					m_clampCurve = new AnimationCurve();
	public BaseAI							m_otherClampSubject;
	public float							m_duration = 0;
	
	private BaseAI							m_theSubject;

	private Timer							m_timer;
	
	/// <summary>
	/// Base value for subscription updates, copied from m_clampSpeed in Init.
	/// </summary>
	public float							m_originalSpeed = 0.0f;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.ClampAISpeed;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_clamp.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ClampAISpeed);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherClampSubject = theObject.ValidateCESMapping<BaseAI>("m_otherClampSubject", m_otherClampSubject);
		if (m_otherClampSubject != null)
    		referenceList.Add(new CESReferenceObject(m_otherClampSubject.gameObject, CESObjectType.Action));
	}

	public override void MapSubscriptions()
	{
		// Exposes m_clampSpeed to publishers under the name Clamp Speed.
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Clamp Speed",
		    new CES2Action.SubscriptionDelegate(UpdateSpeed)));
	}
	
	public void UpdateSpeed(float theValue, PublisherUpdateMethod method)
	{
		// m_clampSpeed is passed by ref, so the parent can rewrite it from the published value and
		// the stored original.
		m_parent.UpdateSubscriptionValue(ref m_clampSpeed, m_originalSpeed, theValue, method);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherClampSubject;
		}
		else
		{
			GameObject subjectObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(subjectObject)
			{
				m_theSubject = subjectObject.GetComponent<BaseAI>();			
			}
		}

		m_originalSpeed = m_clampSpeed;
		m_timer = new Timer();
	}
	
	public override void DoWork()
	{
		if(!m_theSubject)
		{
			return;	
		}

		m_parent.UpdateSubscriptions();

		if(m_duration > 0)
		{
			m_timer.StartTiming();
		}
		else
		{
			m_theSubject.ClampSpeed = m_clampSpeed;
			m_parent.ActionCompleted = true;
		}
	}
	
	public override void DoUpdate()
	{
		base.DoUpdate();
		
		if(m_timer.IsTiming())
		{
			// For example, with m_clampSpeed at 0.75 and a curve value of 0.5 halfway through,
			// ClampSpeed becomes 0.375.
			m_theSubject.ClampSpeed = m_clampCurve.Evaluate(m_timer.GetElapsedPercentage(m_duration))*m_clampSpeed;
			// When the timer ends, the clamp keeps the last curve value that was written.
			if(m_timer.IsRunElapsed(m_duration))
			{
				m_timer.StopTiming();
				m_parent.ActionCompleted = true;
			}
		}
	}
	
	public override void OnInterrupt()
	{
		base.OnInterrupt ();
		
		// Stops the timer without restoring the subject's previous clamp.
		m_timer.StopTiming();
		m_parent.ActionCompleted = true;
	}
	
	public override void Term()
	{
		base.Term();
		
		if(m_timer != null)
		{
			m_timer.StopTiming();
		}
	}
	
	public override bool UsesProgressBar()
	{
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_duration > 0.0f;
	}	
	
	public override float ProgressBarPct
	{
		get
		{
			return m_timer == null ? 0.0f : m_timer.GetElapsedPercentage(m_duration);
		}
	}	
}
