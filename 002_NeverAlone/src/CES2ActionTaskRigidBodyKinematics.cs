using UnityEngine;

/// <summary>
/// Sets a rigidbody kinematic, or makes it dynamic again after a short kinematic pause.
/// </summary>
public class CES2ActionTaskRigidBodyKinematics : CESActionTask
{
	public Rigidbody m_rigidBody;
	public bool      m_isRigidBodyKinematic = true; 

	public override ActionTaskType GetTaskType() { return ActionTaskType.RigidBodyKinematics; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_rigidbody.png"; } //Return path from ActionTask to Icon in assets folder

	Timer      m_dynamicWaitTimer;
	Rigidbody  m_theSubject;

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.RigidBodyKinematics);
	}

	public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
	{
		m_rigidBody = theObject.ValidateCESMapping<Rigidbody>("m_rigidBody", m_rigidBody);
		if (m_rigidBody)
		{
			referenceList.Add(new CESReferenceObject(m_rigidBody.gameObject, CESObjectType.Action));
		}
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		m_dynamicWaitTimer = new Timer();

		//Get the specifically targeted player
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_rigidBody;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theSubject = player.GetComponent<Rigidbody>();
			}
		}
	}

	public override void DoWork()
	{
		if (m_theSubject != null)
		{
			// The body is made kinematic in both modes; the dynamic mode turns it back off in
			// DoUpdate.
			m_theSubject.isKinematic = true;

			if (m_isRigidBodyKinematic)
			{
				m_parent.ActionCompleted = true;
			}
			//Time for a trick - to get dynamic rigidbodies
			else
			{
				m_dynamicWaitTimer.StartTiming();
			}
		}
	}

	public override void DoUpdate()
	{
		base.DoUpdate();

		//See if we need to fire the internal timer - 0.1s
		if (m_dynamicWaitTimer.IsRunElapsed(0.1f))
		{
			m_theSubject.isKinematic = false;
			
			//This trick allows it to reappear above landscapes created by ground matching and just 'pop' up
			//into position
			m_theSubject.AddForce(Vector3.down*0.001f, ForceMode.Impulse);

			m_dynamicWaitTimer.StopTiming();
			m_parent.ActionCompleted = true;
		}
	}
}
