/*
 * Sets playback speed on a legacy Animation or a BasicAnimation subject. Init resolves the
 * subject, snapshots the legacy states and records the authored speed. DoWork and DoUpdate both
 * refresh subscriptions and reapply the speed. Without a "Speed" subscription the action completes
 * in DoWork; once UpdateSpeed has run, the action stays active and reapplies the speed each frame
 * until it is interrupted.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskAnimationSpeed : CESActionTask
{
	public BasicAnimation		m_otherAnimSpeedSubject;
	public Animation			m_legacyAnimSpeedSubject;
	public bool					m_useLegacyAnimSpeed = false;
	public float				m_originalSpeed = 0.0f;
	public bool				m_subscribingSpeed = false;

	public float				m_animSpeed = 1.0f;
	private BasicAnimation		m_theMecanimSubject;
	private Animation			m_theLegacySubject;
	
	/// <summary>
	/// Snapshot of the legacy states taken in Init; states added to the Animation later are not
	/// affected.
	/// </summary>
	private List<AnimationState>	m_legacyStates;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AnimationSpeed; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_animspeed.png"; }
	
	public static string GetCategorizedType()       
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AnimationSpeed);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		this.m_otherAnimSpeedSubject = theObject.ValidateCESMapping<BasicAnimation>( "m_otherAnimSpeedSubject", this.m_otherAnimSpeedSubject);
		if (this.m_otherAnimSpeedSubject)
		{
			referenceList.Add( new CESReferenceObject( this.m_otherAnimSpeedSubject.gameObject, CESObjectType.Action) );
		}		
	}
	
	public override void MapSubscriptions()
	{
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Speed", new CES2Action.SubscriptionDelegate(UpdateSpeed)));
	}
	
	public void UpdateSpeed(float theValue, PublisherUpdateMethod method)
	{
		m_parent.UpdateSubscriptionValue(ref m_animSpeed, m_originalSpeed, theValue, method);
		// Once set, this flag is never cleared here, so later activations also skip completion in
		// DoWork.
		m_subscribingSpeed = true;
	}
			
	public override void Init(CES2Action parent)
	{		
		base.Init(parent);
		
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{	
			// Legacy speed applies only to the Other subject type; a player subject always uses
			// BasicAnimation.
			if (m_useLegacyAnimSpeed)
			{
				m_theLegacySubject = m_legacyAnimSpeedSubject;
				if (m_theLegacySubject != null)
				{
					m_legacyStates = new List<AnimationState>();
					foreach (AnimationState state in m_theLegacySubject)
					{
						m_legacyStates.Add(state);
					}
				}
			}
			else
			{
				m_theMecanimSubject = this.m_otherAnimSpeedSubject;
			}
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theMecanimSubject = player.GetComponent<BasicAnimation>();
			}
		}
		
		// Base for subscription updates, taken after the subject is resolved.
		m_originalSpeed = m_animSpeed;
	}

	public override void DoWork()
	{
		if ((m_useLegacyAnimSpeed && this.m_theLegacySubject == null) || (!m_useLegacyAnimSpeed && m_theMecanimSubject == null))
		{
			return;
		}
		
		m_parent.UpdateSubscriptions();
		
		SetAnimSpeed();
		
		if (!m_subscribingSpeed)
		{
			m_parent.ActionCompleted = true;
		}
	}
	
	private void SetAnimSpeed()
	{
		if (m_useLegacyAnimSpeed)
		{
			if (m_theLegacySubject != null && m_legacyStates != null)
			{
				int count = m_legacyStates.Count;
				for (int i = 0 ; i < count ; ++i)
				{
					AnimationState state = m_legacyStates[i];
					// Only enabled states get the new speed; disabled ones keep theirs, even if
					// they are enabled later.
					if (state != null && state.enabled)
					{
						state.speed = m_animSpeed;
					}
				}
			}
		}
		else if (m_theMecanimSubject != null)
		{
			m_theMecanimSubject.OverrideAnimSpeed = m_animSpeed;
		}
	}
	
	public override void DoUpdate()
	{
		base.DoUpdate();
		m_parent.UpdateSubscriptions();
		SetAnimSpeed();
	}

	public override void OnInterrupt()
	{
		base.OnInterrupt();
		// Interrupting ends the action even when a subscription has kept it running.
		m_parent.ActionCompleted = true;
	}
}
