using UnityEngine;

/// <summary>
/// A rabbit. It idles until a target comes within m_detectionDistance, then flees to
/// m_fleeDistance away from it, renewing the flight every m_fleeUpdateInterval seconds; when an obstacle blocks
/// the way it is trapped and panics. Reaching its flight's end it plays its escape and is removed.
/// </summary>
public class RabbitAI : PreyAI
{
	public static class RabbitStateId
	{
		public const int Idle = 0;
		public const int Flee = 1;
		public const int AlertTrapped = 2;
	}

	public float m_fleeDistance = 6.0f;
	public float m_fleeUpdateInterval = 0.5f;
	public float m_trappedDistance = 0.5f;

	private Timer m_fleeUpdateTimer = new Timer();
	private Vector3 m_fleeDestination;
	private float m_fleeDirection = 1.0f;

	protected override void Start()
	{
		base.Start();
		AddState(RabbitStateId.Idle, new RabbitAIState(RabbitStateId.Idle, gameObject));
		AddState(RabbitStateId.Flee, new RabbitAIFleeState(RabbitStateId.Flee, gameObject));
		AddState(RabbitStateId.AlertTrapped, new RabbitAIState(RabbitStateId.AlertTrapped, gameObject));
		GotoState(RabbitStateId.Idle);
	}

	protected override void Update()
	{
		base.Update();

		if (IsInState(RabbitStateId.Idle))
		{
			PlayScanForDangerAnimation(true);
			m_currentTarget = FindNearestTarget();
			if (m_currentTarget != null)
				GotoState(RabbitStateId.Flee);
		}
		else if (IsInState(RabbitStateId.AlertTrapped))
		{
			// The threat may have moved round, opening the other way.
			SetFleeDestination();
			if (!IsTrapped)
				GotoState(RabbitStateId.Flee);
		}
	}

	public override void GotoState(int stateId)
	{
		base.GotoState(stateId);
		if (stateId == RabbitStateId.AlertTrapped)
		{
			ShouldUpdatePath = false;
			StopMoving();
			PlayPanicAnimation(true);
		}
	}

	public bool ShouldUpdatePath { get; set; }

	/// <summary>
	/// True once every m_fleeUpdateInterval seconds after StartFleeUpdateTimer.
	/// </summary>
	public bool ShouldUpdateFleePath
	{
		get
		{
			if (!m_fleeUpdateTimer.IsRunElapsed(m_fleeUpdateInterval))
				return false;
			m_fleeUpdateTimer.StartTiming();
			return true;
		}
	}

	public void StartFleeUpdateTimer()
	{
		m_fleeUpdateTimer.StartTiming();
	}

	/// <summary>
	/// Picks the point m_fleeDistance from the threat along the level's X axis, on the rabbit's
	/// side of it, so a threat that follows pushes the point on.
	/// </summary>
	public void SetFleeDestination()
	{
		GameObject threat = FindNearestTarget();
		if (threat == null)
			threat = m_currentTarget;
		Vector3 from = transform.position;
		if (threat != null)
		{
			from = threat.transform.position;
			m_fleeDirection = (transform.position.x >= from.x) ? 1.0f : -1.0f;
		}

		m_fleeDestination = new Vector3(from.x + m_fleeDirection * m_fleeDistance, transform.position.y, transform.position.z);
		m_finalDestination = m_fleeDestination;
	}

	/// <summary>
	/// Heads for the flee destination when a new path was asked for.
	/// </summary>
	public void UpdateDestination()
	{
		if (!ShouldUpdatePath)
			return;
		ShouldUpdatePath = false;
		MoveTo(m_fleeDestination);
	}

	/// <summary>
	/// Something solid lies within m_trappedDistance in the direction of flight.
	/// </summary>
	public bool IsTrapped
	{
		get
		{
			Vector3 origin = transform.position + Vector3.up * 0.25f;
			RaycastHit[] hits = Physics.RaycastAll(origin, new Vector3(m_fleeDirection, 0.0f, 0.0f), m_trappedDistance);
			for (int i = 0; i < hits.Length; i++)
			{
				Collider c = hits[i].collider;
				if (c != null && !c.isTrigger && !c.transform.IsChildOf(transform))
					return true;
			}
			return false;
		}
	}

	public void PlayScanForDangerAnimation(bool play)
	{
		SetAnimFlag("ScanForDanger", play);
	}

	public void PlayPanicAnimation(bool play)
	{
		SetAnimFlag("Panic", play);
	}

	/// <summary>
	/// Plays the escape; its "Escaped" event removes the rabbit. Without an Animator it is removed
	/// at once.
	/// </summary>
	public void PlayEscapeAnimation()
	{
		BasicAnimation anim = GetComponent<BasicAnimation>();
		if (anim != null && anim.LayerCount > 0)
			anim.SetAnimTrigger("Escape");
		else
			CleanUp();
	}

	public void CleanUp()
	{
		Destroy(gameObject);
	}

	private void SetAnimFlag(string param, bool value)
	{
		BasicAnimation anim = GetComponent<BasicAnimation>();
		if (anim != null && anim.LayerCount > 0)
			anim.SetAnimFlag(param, value);
	}
}
