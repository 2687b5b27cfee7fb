/*
 * Jumps an animation's playhead to a normalized time and completes in the same call. Init picks
 * either a legacy Animation or a BasicAnimation subject, and records the authored time so that a
 * "Normalized Time" subscription is applied relative to it. DoWork refreshes subscriptions, then
 * either sets the first enabled legacy state's normalized time and samples, or calls
 * ForceAnimationPct.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskAnimPlayhead : CESActionTask 
{
	public BasicAnimation		m_otherAnimationSubject;
	public Animation			m_legacyAnimationSubject;
	public bool					m_useLegacyAnim = false;
	public float				m_normalizedTime = 0.0f;

	private BasicAnimation		m_theMecanimSubject;
	private Animation			m_theLegacySubject;
	
	private float m_originalTime = 0.0f;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AnimationPlayhead; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_anim_skip.png"; }
	
	public static string GetCategorizedType()
	{
		return  CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AnimationPlayhead);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		this.m_otherAnimationSubject = theObject.ValidateCESMapping<BasicAnimation>( "m_otherAnimationSubject", this.m_otherAnimationSubject);
		if (this.m_otherAnimationSubject)
		{
			referenceList.Add( new CESReferenceObject( this.m_otherAnimationSubject.gameObject, CESObjectType.Action) );
		}		
		
		this.m_legacyAnimationSubject = theObject.ValidateCESMapping<Animation>( "m_legacyAnimationSubject", this.m_legacyAnimationSubject);
		if (this.m_legacyAnimationSubject)
		{
			referenceList.Add( new CESReferenceObject( this.m_legacyAnimationSubject.gameObject, CESObjectType.Action) );
		}		
	}
	
	public override void MapSubscriptions()
	{
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Normalized Time", new CES2Action.SubscriptionDelegate(UpdateNormalizedTime)));
	}
	
	public void UpdateNormalizedTime(float theValue, PublisherUpdateMethod method)
	{
		m_parent.UpdateSubscriptionValue(ref m_normalizedTime, m_originalTime, theValue, method);
	}
			
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		// Only the Other subject type can use the legacy path. A player subject always resolves
		// BasicAnimation, so if m_useLegacyAnim is set, the guard in DoWork returns early.
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			if (m_useLegacyAnim)
			{
				this.m_theLegacySubject = this.m_legacyAnimationSubject;
			}
			else
			{
				this.m_theMecanimSubject = this.m_otherAnimationSubject;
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
		
		// Captured after the subject is resolved, as the base for subscription updates.
		m_originalTime = m_normalizedTime;
	}

	public override void DoWork()
	{		
		if ((m_useLegacyAnim && this.m_theLegacySubject == null) || (!m_useLegacyAnim && m_theMecanimSubject == null))
		{
			return;
		}
			
		m_parent.UpdateSubscriptions();
		if (m_useLegacyAnim)
		{
			// This runs only while the animation is playing, and only the first enabled state is
			// moved; any other enabled states keep their time.
			if (m_theLegacySubject.isPlaying)
			{
				foreach (AnimationState state in m_theLegacySubject)
				{	
					if (state.enabled)
					{
						state.normalizedTime = m_normalizedTime;
						break;
					}
				}
			}
			// Sample evaluates the pose right away, so the jump shows in this frame even when the
			// animation is not playing.
			m_theLegacySubject.Sample();
		}
		else
		{
			m_theMecanimSubject.ForceAnimationPct(m_normalizedTime);
		}
		
		m_parent.ActionCompleted = true;
	}
}
