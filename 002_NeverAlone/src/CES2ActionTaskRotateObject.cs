/*
 * Rotates a player or an inspector-assigned transform about one axis, either instantly or over a
 * duration with optional looping. Init resolves the subject, creates the timer and records the
 * configured angle and duration as baselines for published updates; DoWork refreshes
 * subscriptions, precomputes start and end rotations and either rotates at once or starts the
 * timer; DoUpdate then turns the subject a little each frame until the timer runs out. With a null
 * subject, DoWork and DoUpdate return at once.
 */
using UnityEngine;

public class CES2ActionTaskRotateObject : CESActionTask
{
	public Transform          m_objectToRotate;
	public MathUtils.AxisDirection m_rotateAxis;
	public float              m_rotateAngle;
	public float              m_rotateDuration;
	public bool				  m_localRotation = true;
	public ActionLoopType     m_rotateLoopType;

	public override ActionTaskType GetTaskType() { return ActionTaskType.RotateObject; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_rotate.png"; } //Return path from ActionTask to Icon in assets folder

	Transform				  m_theSubject;
	Timer                     m_timer;
	bool					  m_reverse = false;
	Quaternion				  m_initialRot;
	Quaternion				  m_finalRot;

	public float			  m_originalAngle;
	public float			  m_originalDuration;

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.RotateObject);
	}

	public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
	{
		m_objectToRotate = theObject.ValidateCESMapping<Transform>("m_objectToRotate", m_objectToRotate);
		if (m_objectToRotate)
		{
			referenceList.Add(new CESReferenceObject(m_objectToRotate.gameObject, CESObjectType.Action));
		}
	}

	public override void MapSubscriptions()
	{
		// Registers "Angle" and "Duration" as subscription names so published values reach
		// m_rotateAngle and m_rotateDuration through the two handlers below.
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Angle", UpdateAngle));
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Duration", UpdateDuration));
	}

	public void UpdateAngle(float theValue, PublisherUpdateMethod method)
	{
		// Passes the Init-time angle together with the incoming value and method to the parent,
		// which writes the result into m_rotateAngle by reference.
		m_parent.UpdateSubscriptionValue(ref m_rotateAngle, m_originalAngle, theValue, method);
	}

	public void UpdateDuration(float theValue, PublisherUpdateMethod method)
	{
		m_parent.UpdateSubscriptionValue(ref m_rotateDuration, m_originalDuration, theValue, method);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		//Get the specifically targeted player
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_objectToRotate;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player != null)
			{
				m_theSubject = player.transform;
			}
		}

		if (m_theSubject == null)
		{
			return;
		}

		m_timer = new Timer();

		m_originalAngle = m_rotateAngle;
		m_originalDuration = m_rotateDuration;
	}

	private void DoRotate(float rotationAngle)
	{
		Vector3 rotate = GetRotateAxis();

		Space space = Space.World;
		if(m_localRotation)
		{
			space = Space.Self;
		}

		m_theSubject.Rotate(rotate, rotationAngle, space);
	}

	/// <summary>
	/// In local space the axis rotation is multiplied on the right, turning about the object's own
	/// axis; in world space it is multiplied on the left, turning about the world axis, matching
	/// DoRotate's use of Space.Self and Space.World.
	/// </summary>
	private void SetupRotations()
	{
		if(m_localRotation)
		{
			m_initialRot = m_theSubject.localRotation;
			m_finalRot = m_theSubject.localRotation * Quaternion.AngleAxis(m_rotateAngle, GetRotateAxis());
		}
		else
		{
			m_initialRot = m_theSubject.rotation;
			m_finalRot = Quaternion.AngleAxis(m_rotateAngle, GetRotateAxis()) * m_theSubject.rotation;
		}
	}

	public override void DoWork()
	{
		if (m_theSubject == null)
		{
			return;
		}

		m_parent.UpdateSubscriptions();

		SetupRotations();
		
		//Time rotate
		if (m_rotateDuration > 0)
		{
			m_timer.StartTiming();
		}
		//Instant rotate
		else
		{
			DoRotate(m_rotateAngle);

			//Currently an instant action
			m_parent.ActionCompleted = true;
		}
	}

	private Vector3 GetRotateAxis()
	{
        switch (m_rotateAxis)
        {
            case MathUtils.AxisDirection.X_Axis:
                return new Vector3(1.0f, 0.0f, 0.0f);
            case MathUtils.AxisDirection.Y_Axis:
                return new Vector3(0.0f, 1.0f, 0.0f);
            case MathUtils.AxisDirection.Z_Axis:
                return new Vector3(0.0f, 0.0f, 1.0f);
            default:
                return Vector3.zero;
        }
	}

	public override void DoUpdate()
	{
		base.DoUpdate();

		if (m_theSubject == null)
		{
			return;
		}

		m_parent.UpdateSubscriptions();

		// The turn is spread evenly over the duration: 90 degrees over 2 seconds with a 0.02 s
		// frame gives 90 / 2 × 0.02 = 0.9 degrees this frame, negated while ping-ponging back.
		float rotationAngle = (m_rotateAngle / m_rotateDuration) * Time.deltaTime * (m_reverse ? -1 : 1);

		DoRotate(rotationAngle);

		if (m_timer.IsRunElapsed(m_rotateDuration))
		{
			if (m_rotateLoopType == ActionLoopType.NoLoop)
			{
				// Without looping, the subject is snapped to the precomputed end rotation so
				// per-frame steps and a last frame that overshoots the duration leave no error.
				if(m_localRotation)
				{
					m_theSubject.transform.localRotation = m_finalRot;
				}
				else
				{
					m_theSubject.transform.rotation = m_finalRot;
				}

				m_timer.StopTiming();

				//Complete
				m_parent.ActionCompleted = true;

			}
			else
			{
				// PingPong reverses direction for the next pass; any other loop type jumps back to
				// the start rotation so each pass repeats the same turn. Either way the timer
				// restarts.
				if (m_rotateLoopType == ActionLoopType.PingPong)
				{
					m_reverse = !m_reverse;
				}
				else
				{
					if(m_localRotation)
					{
						m_theSubject.localRotation = m_initialRot;
					}
					else
					{
						m_theSubject.rotation = m_initialRot;
					}
				}

				m_timer.StartTiming();
			}
		}
	}

	public override void OnInterrupt()
	{
		m_timer.StopTiming();
		m_parent.ActionCompleted = true;
	}

	public override bool UsesProgressBar()
	{
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_rotateDuration > 0.0f;
	}

	public override float ProgressBarPct
	{
		get
		{
			if (m_timer != null )
			{
				return m_timer.GetElapsedPercentage(m_rotateDuration);
			}
			else
			{
				return 0.0f;
			}
		}
	}
}
