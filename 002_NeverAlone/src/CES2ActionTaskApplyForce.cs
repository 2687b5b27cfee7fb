/*
 * Pushes a Rigidbody with a force whose axes are randomly varied by percentages. Without
 * m_constantForce, DoWork applies one impulse and completes. With it, DoFixedUpdate adds the force
 * every physics step, either until m_forceDuration elapses or, when perpetual, until an interrupt.
 * A "Force" subscription replaces or adjusts m_appliedForce relative to the value stored in Init,
 * and the force is re-rolled only when that value changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskApplyForce : CESActionTask
{
	public Rigidbody	m_applyForceRigidBody;
	
	// Force
	public Vector3		m_appliedForce;
	public Vector3		m_forceVariance = new Vector3(0.0f, 0.0f, 0.0f);
	public bool			m_constantForce = false;
	public bool			m_perpetualForce = false;
	public float		m_forceDuration = 0.0f;
	private Vector3		m_theForce;
	private Vector3		m_rolledFromForce;
	private Timer		m_timer;
	private Rigidbody	m_theSubject;

	
	public Vector3		m_originalForce;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.ApplyForce; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_force.png"; }
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" +CES2Action.GetTaskTypeName(ActionTaskType.ApplyForce);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		this.m_applyForceRigidBody = theObject.ValidateCESMapping<Rigidbody>( "m_applyForceRigidBody", this.m_applyForceRigidBody);
		if (this.m_applyForceRigidBody)
		{
			referenceList.Add( new CESReferenceObject( this.m_applyForceRigidBody.gameObject, CESObjectType.Action) );
		}		
	}
	
	public override void MapSubscriptions()
	{
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Force", new CES2Action.SubscriptionDelegate(UpdateForce)));
	}

	
	/// <summary>
	/// Override puts the scalar on all three axes, Scaled multiplies the authored vector, and
	/// Additive adds the scalar to each axis. For example, an authored (0, 10, 0) with a value of 2
	/// gives (2, 2, 2), (0, 20, 0) and (2, 12, 2) respectively. Any other method leaves the force
	/// unchanged.
	/// </summary>
	public void UpdateForce(float theValue, PublisherUpdateMethod method)
	{
		switch(method)
		{
		case PublisherUpdateMethod.Override:
			this.m_appliedForce = new Vector3(theValue, theValue, theValue);
			break;
		case PublisherUpdateMethod.Scaled:
			this.m_appliedForce = (this.m_originalForce * theValue);
			break;
		case PublisherUpdateMethod.Additive:
			this.m_appliedForce = (this.m_originalForce + new Vector3(theValue, theValue, theValue));
			break;
		}
	}
			
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		m_timer = new Timer();
		
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			this.m_theSubject = this.m_applyForceRigidBody;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theSubject = player.GetComponent<Rigidbody>();
			}
		}
		
		this.m_originalForce = m_appliedForce;
	}

	public override void DoWork()
	{
		if (this.m_theSubject == null)
		{
			return;
		}
		
		m_parent.UpdateSubscriptions();
		// The variance is rolled once per activation, and again only when a subscription changes
		// the force. The constant force otherwise reuses the same vector every physics step.
		RollForce();
		
		// Perpetual forces don't timeout, they're released.
		if (m_constantForce)
		{
			// No timer is started for a perpetual constant force; DoFixedUpdate keeps it running
			// through its constant-and-perpetual check instead.
			if (!m_perpetualForce)
				m_timer.StartTiming();
		}
		else
		{
			// A single impulse, so the action completes immediately.
			m_theSubject.AddForce(m_theForce, ForceMode.Impulse);
			m_parent.ActionCompleted = true;
		}
	}
	
	public override bool UsesFixedUpdateLoop
	{
		get
		{
			return true;
		}
	}
	
	public override void DoFixedUpdate()
	{
		if (m_timer.IsTiming() || (m_constantForce && m_perpetualForce))
		{
			m_parent.UpdateSubscriptions();
			// The force is compared with the vector last rolled from, so the variance is rerolled
			// only after a subscription changes the force, not on every step.
			if (m_appliedForce != m_rolledFromForce)
			{
				RollForce();
			}
			
			if (m_constantForce)
			{
				m_theSubject.AddForce(m_theForce, ForceMode.Force);
			}
			
			if (m_timer.IsRunElapsed(m_forceDuration))
			{
				m_timer.StopTiming();
				m_parent.ActionCompleted = true;
			}
		}
	}

	public override void OnInterrupt()
	{
		m_timer.StopTiming();
		m_parent.ActionCompleted = true;
	}

	/// <summary>
	/// Stores the source vector for the change check in DoFixedUpdate, then varies each axis with
	/// MathUtils.RandomAdjustByPercentage, using the matching component of m_forceVariance.
	/// </summary>
	private void RollForce()
	{
		m_rolledFromForce = m_appliedForce;
		m_theForce = m_appliedForce;
		m_theForce.x = MathUtils.RandomAdjustByPercentage(m_theForce.x, m_forceVariance.x);
		m_theForce.y = MathUtils.RandomAdjustByPercentage(m_theForce.y, m_forceVariance.y);
		m_theForce.z = MathUtils.RandomAdjustByPercentage(m_theForce.z, m_forceVariance.z);
	}
	/// <summary>
	/// The bar shows only while the action is active and unfinished and has a positive duration.
	/// </summary>
	public override bool UsesProgressBar()	{	return m_parent.IsActivated && !m_parent.ActionCompleted && m_forceDuration > 0.0f;	}

	public override float ProgressBarPct
	{
		get
		{
			return m_timer != null ? m_timer.GetElapsedPercentage(m_forceDuration) : 0.0f;
		}
	}
}
