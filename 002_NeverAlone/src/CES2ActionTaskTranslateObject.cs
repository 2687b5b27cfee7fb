/*
 * Moves a subject transform, chosen in Init from the parent's subject type, in one of three modes
 * that DoUpdate picks each frame: toward a resolved destination, along m_translateDirection until
 * m_translateDistance is covered, or along m_translateDirection with no end. DoWork records the
 * start position and then does one of three things: it starts the timer (duration mode), applies
 * the move at once (zero speed and no duration), or leaves per-frame stepping to DoUpdate. Speed,
 * duration, distance, destination and scrub percentage can be driven by the parent's
 * subscriptions, whose callbacks work against the originals saved in Init. The loop type decides
 * what happens at each end: complete, restart from the start, or reverse.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Translates an object to a specific destination, and/or translates in a direction over time, or with variable speed.
/// </summary>
public class CES2ActionTaskTranslateObject : CESActionTask
{
	public	Transform			m_otherObjectToTranslate;
	public	float				m_translateSpeed;
	public	CESSubjectType		m_destinationType;
	public	Transform			m_translateDestination;
	/// <summary>
	/// Normalized in Init, so only its direction counts; the length of a move comes from speed or
	/// distance. Each ping-pong cycle of a timed run negates it.
	/// </summary>
	public	Vector3				m_translateDirection;
	public	float				m_translateDuration;
	public	float				m_translateDistance;
	public 	bool				m_variableSpeedTranslation;
	public 	AnimationCurve		m_translationSpeedCurve;
	public 	bool				m_pingPongTranslateSpeedCurve;
	public	ActionLoopType		m_translateLoopType;
	public	bool				m_useLocalPosition;


	/// <summary>
	/// Runtime objects.
	/// </summary>
	private	Transform			m_theSubject;
	/// <summary>
	/// Resolved once in Init. m_hasDestination caches whether it was found, so DoUpdate can pick
	/// destination mode without checking again.
	/// </summary>
	private Transform			m_theDestination;
	private Timer				m_timer;
	private	bool				m_hasDestination;
	private	ActorController		m_charCtrl;
	/// <summary>
	/// Position at DoWork time, in the space chosen by m_useLocalPosition. It is the lerp start,
	/// the arrival target when reversed, and where Loop mode snaps back to.
	/// </summary>
	private	Vector3				m_initialPosition;
	private	bool				m_reverse;
	/// <summary>
	/// Distance accumulated in distance mode; comparing it with m_translateDistance detects the end
	/// of a pass.
	/// </summary>
	private float				m_distanceTraveled;
	/// <summary>
	/// Scrub percentage of the previous frame, so that timed distance mode moves only by the change
	/// since then.
	/// </summary>
	private float				m_prevScrubPct;

	/// <summary>
	/// Original values of subscribable properties, for scripting.
	/// </summary>
    public float m_originalSpeed;
    public float m_originalDuration;
    public float m_originalDistance;
    public Vector3 m_originalDestPos;

	/// <summary>
	/// Subscribable properties.
	/// </summary>
    public bool m_updatingDestination;
    /// <summary>
    /// Seeded with the destination position in Init, then overwritten one axis at a time by the
    /// DestinationX/Y/Z callbacks.
    /// </summary>
    private Vector3 m_subscribedDestination = Vector3.zero;


    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.TranslateObject;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_translate.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.TranslateObject);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_otherObjectToTranslate = theObject.ValidateCESMapping<Transform>("m_otherObjectToTranslate", m_otherObjectToTranslate);
        if (m_otherObjectToTranslate)
        {
            referenceList.Add(new CESReferenceObject(m_otherObjectToTranslate.gameObject, CESObjectType.Action));
        }
    }

	/// <summary>
	/// Registers one callback per published name; each callback writes into a field that DoWork and
	/// DoUpdate read.
	/// </summary>
	public override void MapSubscriptions()
	{
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Speed", UpdateSpeed));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Duration", UpdateDuration));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Distance", UpdateDistance));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("DestinationX", UpdateDestinationX));
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("DestinationY", UpdateDestinationY));
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("DestinationZ", UpdateDestinationZ));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2(SCRUB_PERCENTAGE_NAME, UpdateScrubPercentage));
	}

    public void UpdateSpeed(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_translateSpeed, m_originalSpeed, theValue, method);
    }

    public void UpdateDuration(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_translateDuration, m_originalDuration, theValue, method);
    }

    public void UpdateDistance(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_translateDistance, m_originalDistance, theValue, method);
    }

    public void UpdateDestinationX(float theValue, PublisherUpdateMethod method)
    {
        // Ignored when Init resolved no destination, because m_originalDestPos is only captured in
        // that case.
        if (m_theDestination != null)
        {
            m_updatingDestination = true;
            m_parent.UpdateSubscriptionValue(ref m_subscribedDestination.x, m_originalDestPos.x, theValue, method);
        }
    }

    public void UpdateDestinationY(float theValue, PublisherUpdateMethod method)
    {
        if (m_theDestination != null)
        {
            m_updatingDestination = true;
            m_parent.UpdateSubscriptionValue(ref m_subscribedDestination.y, m_originalDestPos.y, theValue, method);
        }
    }

    public void UpdateDestinationZ(float theValue, PublisherUpdateMethod method)
    {
        if (m_theDestination != null)
        {
            m_updatingDestination = true;
            m_parent.UpdateSubscriptionValue(ref m_subscribedDestination.z, m_originalDestPos.z, theValue, method);
        }
    }

	public void UpdateScrubPercentage(float theValue, PublisherUpdateMethod method)
	{
		m_parent.UpdateScrubPercentage(ref m_scrubPercentage, theValue, method);
		
		// Stops the timer, so DoUpdate no longer computes the percentage from elapsed time.
		StopTiming();
	}


	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		m_translateDirection.Normalize();
		m_timer					= new Timer();

		if (m_parent.m_subjectType == CESSubjectType.OtherObject)
		{
			m_theSubject = m_otherObjectToTranslate;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theSubject = player.transform;
			}
		}

		if (m_destinationType == CESSubjectType.OtherObject)
		{
			m_theDestination = m_translateDestination;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_destinationType);
			if (player)
			{
				m_theDestination = player.transform;
			}
		}

		m_hasDestination		= m_theDestination != null;
		
		if (m_theSubject)
		{
			// May stay null; movement then writes the transform directly.
			m_charCtrl				= m_theSubject.GetComponent<ActorController>();
		}
		
		m_reverse				= false;
		m_distanceTraveled		= 0f;
		m_prevScrubPct			= 0f;

		// Save copies of the original values for the Publisher
        m_originalSpeed = m_translateSpeed;
        m_originalDuration = m_translateDuration;
        m_originalDistance = m_translateDistance;
		if (m_theDestination != null)
		{
            // Captured as a world position once; later destination updates are computed against
            // this value, not against where the destination has moved since.
            m_originalDestPos = m_theDestination.position;
            m_subscribedDestination = m_originalDestPos;
		}
	}

	/// <summary>
	/// Writes the local or world position according to m_useLocalPosition; with no subject it does
	/// nothing.
	/// </summary>
	private void SetPosition(Vector3 newPos)
	{
		if (!m_theSubject)
		{
			return;
		}
		
		if (m_useLocalPosition)
		{
			m_theSubject.localPosition = newPos;
		}
		else
		{
			m_theSubject.position = newPos;
		}
	}

	/// <summary>
	/// Reads in the same space that SetPosition writes, and returns Vector3.zero when there is no
	/// subject.
	/// </summary>
	private Vector3 GetPosition()
	{
		if (!m_theSubject)
		{
			return Vector3.zero;
		}
		
		if (m_useLocalPosition)
		{
			return m_theSubject.localPosition;
		}
		else
		{
			return m_theSubject.position;
		}
	}

	public override void DoWork()
    {
		if (!m_theSubject)
		{
			return;
		}

		// Subscriptions are refreshed before the start position is recorded and the mode is
		// chosen, so published speed, duration or distance apply to this run.
		m_parent.UpdateSubscriptions();

	    m_initialPosition = GetPosition();
		
		// Duration mode only starts the timer here; DoUpdate interpolates or meters the move from
		// the elapsed fraction.
		if (m_translateDuration > 0)
		{
			m_timer.StartTiming();
		}
		else if (m_translateSpeed == 0)
		{
			if (m_theDestination != null)
			{
                Vector3 theDest = m_updatingDestination ? m_subscribedDestination : m_theDestination.position;
				SetPosition(theDest);
			}
			else if (m_translateDistance != 0)
			{
				SetPosition(GetPosition() + m_translateDirection * m_translateDistance);
			}
			
			m_parent.ActionCompleted = true;
		}
	}
	
	public override void DoUpdate()
	{
        if (m_theSubject == null)
        {
            return;
        }

        base.DoUpdate();
		// Fraction of the duration that has elapsed; for example, 0.5 s into 2 s gives 0.25. It is
		// 0 when the timer is not running.
		m_scrubPercentage = m_timer.IsTiming() ? m_timer.GetElapsed() / m_translateDuration : 0f;		
		
		m_parent.UpdateSubscriptions();
		
		if (m_hasDestination)
		{
            Vector3 theDest = m_updatingDestination ? m_subscribedDestination : m_theDestination.position;
			Vector3 newPos;

			// Timed destination mode interpolates between start and target. For example, start
			// (0,0,0), target (10,0,0) and fraction 0.25 give (2.5,0,0). If enabled, the speed
			// curve remaps the fraction first, and reverse swaps the endpoints.
			if (m_timer.IsTiming())
			{                
                float elapsedPct = m_scrubPercentage;
				if (m_variableSpeedTranslation)
				{
					elapsedPct = m_translationSpeedCurve.Evaluate(m_scrubPercentage);
				}

                if (m_reverse)
                {
                    newPos = Vector3.Lerp(theDest, m_initialPosition, elapsedPct);
                }
                else
                {
                    newPos = Vector3.Lerp(m_initialPosition, theDest, elapsedPct);
                }
			}
			else
			{
				// Untimed destination mode steps speed × deltaTime toward the target, or away from
				// it toward the start when reversed.
				Vector3 newDirection = Vector3.zero;

                if (m_reverse)
                {
                    newDirection = (GetPosition() - theDest);
                }
                else
                {
                    newDirection = theDest - GetPosition();
                }

				newDirection.Normalize();

				newPos = GetPosition() + (newDirection * m_translateSpeed * Time.deltaTime);

				// Arrival means within 0.1 units. Once completes, Loop snaps back to the start,
				// and any other loop type flips direction.
				if (Vector3.Distance(newPos, m_reverse ? m_initialPosition : theDest) < 0.1f)
				{
					if (m_translateLoopType == ActionLoopType.Once)
					{
						m_parent.ActionCompleted = true;
					}
					else if (m_translateLoopType == ActionLoopType.Loop)
					{
						newPos = m_initialPosition;
					}
					else
					{
						m_reverse = !m_reverse;
					}
				}
			}
				
			// A subject with an ActorController gets the delta through Move instead of having its
			// transform written.
			if (m_charCtrl)
			{
				m_charCtrl.Move(newPos - GetPosition());
			}
			else
			{
				SetPosition(newPos);
			}
		}
		else if (m_translateDistance > 0f)
		{
			Vector3 moveVec = Vector3.zero;
			float distanceMoved = 0f;
			if (m_translateDuration > 0f)
			{
				// Only the change since last frame counts; for example, distance 5 with scrub
				// moving from 0.4 to 0.5 moves 0.5 units.
				float currScrubPct = m_scrubPercentage - m_prevScrubPct;
				distanceMoved = m_translateDistance * currScrubPct;
			}
			else
			{
				distanceMoved = m_translateSpeed * Time.deltaTime;
			}
			
			m_distanceTraveled += distanceMoved;
			moveVec = m_translateDirection * distanceMoved * (m_reverse ? -1f : 1f);
			
			m_prevScrubPct = m_scrubPercentage;
			
			// At the end of a pass this frame's move is not applied. The counters reset unless the
			// scrub percentage is subscribed; then Once completes, Loop steps back by the full
			// distance, and PingPong flips the sign of later moves.
			if (m_distanceTraveled >= m_translateDistance)
			{
				if (!m_scrubSubscribed)
				{
					// reset traveled count
					m_prevScrubPct = 0f;
					m_distanceTraveled = 0f;
				}

				if (m_translateLoopType == ActionLoopType.Once)
				{
					m_parent.ActionCompleted = true;
				}
				else if (m_translateLoopType == ActionLoopType.Loop)
				{
					SetPosition(GetPosition() - (m_translateDirection * m_translateDistance));
				}
				else if (m_translateLoopType == ActionLoopType.PingPong)
				{
					m_reverse = !m_reverse;
				}

				return;
			}
			
			if (m_charCtrl)
			{
				m_charCtrl.Move(moveVec);
			}
			else
			{
				SetPosition(GetPosition() + moveVec);
			}
		}
		else
		{
			// Open-ended mode: moves along the direction at speed with no end, scaled by the speed
			// curve while the timer runs.
			float speed = m_translateSpeed;
			if (m_timer.IsTiming() && m_variableSpeedTranslation)
			{
				// With the ping-pong curve enabled and the move reversed, the curve is read
				// mirrored: fraction 0.2 reads the curve at 0.8.
				bool reversePingPong = m_pingPongTranslateSpeedCurve && m_reverse;
				speed *= m_translationSpeedCurve.Evaluate(reversePingPong ? 1f - m_scrubPercentage : m_scrubPercentage);
			}
			
			Vector3 newPos = m_translateDirection * speed * Time.deltaTime;
			if (m_charCtrl)
			{
				m_charCtrl.Move(newPos);
			}
			else
			{
				SetPosition(GetPosition() + newPos);
			}
		}

		// End of a timed run. Once stops the timer and completes. Otherwise PingPong flips both
		// reverse and direction, and any other loop type resets to the start. The timer then
		// restarts, and m_initialPosition keeps its value from DoWork.
		if (m_timer.IsRunElapsed(m_translateDuration))
		{
			if (m_translateLoopType == ActionLoopType.Once)
			{
				m_timer.StopTiming();
				m_parent.ActionCompleted = true;
			}
			else
			{
				if (m_translateLoopType == ActionLoopType.PingPong)
				{
					m_reverse = !m_reverse;
					m_translateDirection = -m_translateDirection;
				}
				else
				{
					SetPosition(m_initialPosition);
				}

				m_timer.StartTiming();
			}
		}
	}

	public void StopTiming()
	{
		m_timer.StopTiming();
	}


	/// <summary>
	/// Clears reverse and stops the timer before completing. The travel counters are kept only when
	/// the scrub percentage is subscribed.
	/// </summary>
	public override void OnInterrupt()
	{
		if (!m_scrubSubscribed)
		{
			// reset traveled count
			m_prevScrubPct = 0f;
			m_distanceTraveled = 0f;
		}

		m_reverse = false;
		m_timer.StopTiming();
		m_parent.ActionCompleted = true;
	}
	
	
	/// <summary>
	/// Progress is shown only for timed runs, and only while the action is active and not done.
	/// </summary>
	public override bool UsesProgressBar()
	{
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_translateDuration > 0f;
	}

	public override float ProgressBarPct
	{
		get
		{
			// m_timer is null until Init runs.
			if (m_timer != null)
			{
				return m_timer.GetElapsedPercentage(m_translateDuration);
			}
			
			return 0f;
		}
	}
}
