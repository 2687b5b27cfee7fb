/*
 * Applies torque to a Rigidbody, either as a single impulse or as a continuous force that lasts a
 * set time or never stops. Init finds the subject body and saves the designer torque. DoWork rolls
 * a randomised torque from that value. It then either fires an impulse and completes, or starts
 * the timer so that DoFixedUpdate adds force on every physics step. A "Torque" subscription can
 * rewrite the applied torque at any time, and DoFixedUpdate rolls again after such a change.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskApplyTorque : CESActionTask
{
	public Rigidbody m_applyTorqueRigidBody;
	public Vector3 m_appliedTorque;
	public Vector3 m_torqueVariance;
	public bool m_constantTorque;
	public bool m_perpetualTorque;
	public float m_torqueDuration;
	
	/// <summary>
	/// Torque that is actually applied: m_appliedTorque with each axis passed, together with the
	/// matching m_torqueVariance component, to MathUtils.RandomAdjustByPercentage.
	/// </summary>
	private Vector3 m_theTorque;
	/// <summary>
	/// The m_appliedTorque value that m_theTorque was last rolled from; DoFixedUpdate compares
	/// against it to detect a change made by a subscription.
	/// </summary>
	private Vector3 m_rolledFromTorque;
	private Timer m_timer;
	private Rigidbody m_theSubject;
	/// <summary>
	/// Designer torque saved in Init. Scaled and Additive updates always start from this value, so
	/// repeated updates do not compound.
	/// </summary>
	public Vector3 m_originalTorque;

	public override ActionTaskType GetTaskType () { return ActionTaskType.ApplyTorque; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_torque.png"; }

	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ApplyTorque); }

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_applyTorqueRigidBody = theObject.ValidateCESMapping("m_applyTorqueRigidBody", m_applyTorqueRigidBody);
		if (m_applyTorqueRigidBody)
		{
			referenceList.Add(new CESReferenceObject(m_applyTorqueRigidBody.gameObject, CESObjectType.Action));
		}
	}
	
	public override void MapSubscriptions ()
	{
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Torque", UpdateTorque));
	}

	/// <summary>
	/// Example with an original torque of (0, 0, 5) and a value of 2: Override gives (2, 2, 2),
	/// Scaled gives (0, 0, 10) and Additive gives (2, 2, 7). Any other method leaves the torque
	/// unchanged.
	/// </summary>
	public void UpdateTorque (float theValue, PublisherUpdateMethod method)
	{
		switch (method)
		{
		case PublisherUpdateMethod.Override:
			m_appliedTorque = new Vector3(theValue, theValue, theValue); 
			break;
		case PublisherUpdateMethod.Scaled:
			m_appliedTorque = m_originalTorque * theValue;
			break;
		case PublisherUpdateMethod.Additive:
			m_appliedTorque = m_originalTorque + new Vector3(theValue, theValue, theValue);
			break;
		}
	}

	public override void Init (CES2Action parent)
	{
		base.Init(parent);

		m_timer = new Timer();

		// Other uses the designer-assigned body. Any other subject type looks up that player and
		// takes its Rigidbody, and the subject stays null if no player is found.
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_applyTorqueRigidBody;
		}
		else
		{
			GameObject go = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (go)
			{
				m_theSubject = go.GetComponent<Rigidbody>();
			}
		}

		m_originalTorque = m_appliedTorque;
	}

	public override void DoWork()
	{
		// With no subject the method returns without touching physics and without marking the
		// action complete.
		if (!m_theSubject) 
		{
			return;
		}

		m_parent.UpdateSubscriptions();

		if (m_parent.m_subjectType != CESSubjectType.Other)
		{
			// This assignment replaces every constraint flag on the player's body, leaving only
			// the Z position freeze.
			m_theSubject.constraints = RigidbodyConstraints.FreezePositionZ;
		}
		
		// Variance is rolled once per DoWork, and again only when a subscription changes the
		// torque, so a constant torque otherwise keeps the same randomised vector.
		RollTorque();

		if (m_constantTorque)
		{
			// Perpetual torque never starts the timer; DoFixedUpdate reaches it through the
			// m_constantTorque && m_perpetualTorque condition instead.
			if (!m_perpetualTorque) 
			{
				m_timer.StartTiming();
			}
		}
		else
		{
			// One-shot case: the rolled torque is delivered as a single impulse and the action
			// completes in the same call.
			m_theSubject.AddTorque(m_theTorque, ForceMode.Impulse);
			m_parent.ActionCompleted = true;
		}
	}

	public override bool UsesFixedUpdateLoop { get { return true; } }

	public override void DoFixedUpdate()
	{
		if (m_timer.IsTiming() || (m_constantTorque && m_perpetualTorque))
		{
			m_parent.UpdateSubscriptions();
			if (m_appliedTorque != m_rolledFromTorque)
			{
				RollTorque();
			}

			if (m_constantTorque)
			{
				m_theSubject.AddTorque(m_theTorque, ForceMode.Force);
			}

			// Timed torque ends here once m_torqueDuration has elapsed.
			if (m_timer.IsRunElapsed(m_torqueDuration))
			{
				m_timer.StopTiming();
				m_parent.ActionCompleted = true;
			}
		}
	}

	public override void OnInterrupt ()
	{
		m_timer.StopTiming();
		m_parent.ActionCompleted = true;
	}

	private void RollTorque()
	{
		m_rolledFromTorque = m_appliedTorque;
		m_theTorque = m_appliedTorque;
		m_theTorque.x = MathUtils.RandomAdjustByPercentage(m_theTorque.x, m_torqueVariance.x);
		m_theTorque.y = MathUtils.RandomAdjustByPercentage(m_theTorque.y, m_torqueVariance.y);
		m_theTorque.z = MathUtils.RandomAdjustByPercentage(m_theTorque.z, m_torqueVariance.z);
	}

	public override bool UsesProgressBar ()
	{
		// The bar is shown only for an active, unfinished action that has a positive duration.
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_torqueDuration > 0.0f;
	}

	public override float ProgressBarPct { get { return m_timer == null ? 0.0f : m_timer.GetElapsedPercentage(m_torqueDuration); } }

}
