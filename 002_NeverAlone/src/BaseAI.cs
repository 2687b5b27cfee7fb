using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every AI: a machine of AIStates keyed by int, and a destination it travels to, set by a
/// CES task or by the waypoints it patrols. A character with an animation controller is steered
/// through its AI input; any other object is moved straight toward the destination.
/// </summary>
public class BaseAI : MonoBehaviour
{
	public delegate void DestinationHandler(BaseAI ai, DestinationArgs args);
	public delegate void StateChangeHandler(BaseAI ai, StateChangeArgs args);

	public int m_threatLevel = 0;
	public float m_moveSpeed = 2.0f;
	public float m_arriveDistance = 0.2f;
	public WaypointSystem m_waypoints;

	public DestinationHandler DestinationReached;
	public StateChangeHandler AIStateChanged;

	protected Dictionary<int, AIState> m_states = new Dictionary<int, AIState>();
	protected AIState m_currentState;
	protected int m_currentStateId = -1;
	protected CharacterAnimBase m_character;

	private bool m_frozen;
	private bool m_hasDestination;
	private Vector3 m_destination;
	private Waypoint m_currentWaypoint;
	private float m_clampSpeed = 1.0f;

	protected virtual void Start()
	{
		m_character = GetComponent<CharacterAnimBase>();
		if (m_character != null && DrivesCharacterByDefault)
			m_character.EnableAIInputProxy(true);

		BasicAnimation anim = GetComponent<BasicAnimation>();
		if (anim != null)
			anim.AnimEventFired += OnAnimEvent;

		if (m_waypoints != null)
			ResetDestinations();
	}

	/// <summary>
	/// Whether this AI takes its character's input at start; players' partners leave that to the
	/// player switching.
	/// </summary>
	protected virtual bool DrivesCharacterByDefault { get { return true; } }

	protected virtual void Update()
	{
		if (m_frozen)
			return;

		if (m_currentState != null)
			m_currentState.OnUpdate();

		UpdateMovement();
	}

	private void OnAnimEvent(BasicAnimation anim, AnimEventArgs args)
	{
		if (m_currentState != null)
			m_currentState.OnAnimationEventFired(args.m_param);
	}

	public int ThreatLevel
	{
		get { return m_threatLevel; }
		set { m_threatLevel = value; }
	}

	/// <summary>
	/// Scales the travel speed, from 0 (stopped) to 1 (full speed).
	/// </summary>
	public float ClampSpeed
	{
		get { return m_clampSpeed; }
		set { m_clampSpeed = Mathf.Clamp01(value); }
	}

	#region States
	public void AddState(int stateId, AIState state)
	{
		m_states[stateId] = state;
	}

	/// <summary>
	/// Leaves the current state and enters the one registered as stateId; an unknown id changes
	/// nothing.
	/// </summary>
	public virtual void GotoState(int stateId)
	{
		AIState next;
		if (!m_states.TryGetValue(stateId, out next))
			return;

		int previous = m_currentStateId;
		if (m_currentState != null)
		{
			m_currentState.OnExit();
			if (AIStateChanged != null)
				AIStateChanged(this, new StateChangeArgs(previous, false));
		}

		m_currentState = next;
		m_currentStateId = stateId;
		next.OnEnter(previous);
		if (AIStateChanged != null)
			AIStateChanged(this, new StateChangeArgs(stateId, true));
	}

	public bool IsInState(int stateId)
	{
		return m_currentState != null && m_currentStateId == stateId;
	}
	#endregion

	#region Movement
	/// <summary>
	/// While frozen the AI neither thinks nor moves.
	/// </summary>
	public void Freeze(bool freeze)
	{
		m_frozen = freeze;
		if (freeze)
			Steer(0.0f);
	}

	/// <summary>
	/// Sends the AI to point, as asked by the given cause-and-effect system.
	/// </summary>
	public void MoveToPointCES(CauseAndEffectSystem system, Vector3 point)
	{
		MoveTo(point);
	}

	protected void MoveTo(Vector3 point)
	{
		m_destination = point;
		m_hasDestination = true;
	}

	public void StopMoving()
	{
		m_hasDestination = false;
		Steer(0.0f);
	}

	protected bool HasDestination { get { return m_hasDestination; } }

	public void SetWaypoints(WaypointSystem waypoints)
	{
		m_waypoints = waypoints;
	}

	/// <summary>
	/// Drops the current destination and starts the patrol again from the nearest waypoint.
	/// </summary>
	public void ResetDestinations()
	{
		StopMoving();
		m_currentWaypoint = (m_waypoints != null) ? m_waypoints.GetNearestWaypoint(transform.position) : null;
		if (m_currentWaypoint != null)
			MoveTo(m_currentWaypoint.transform.position);
	}

	private void UpdateMovement()
	{
		if (!m_hasDestination)
			return;

		Vector3 pos = transform.position;
		if (m_character != null)
		{
			// Characters walk along the level's X axis only.
			float dx = m_destination.x - pos.x;
			if (Mathf.Abs(dx) <= m_arriveDistance)
				Arrive();
			else
				Steer(Mathf.Sign(dx) * m_clampSpeed);
			return;
		}

		transform.position = Vector3.MoveTowards(pos, m_destination, m_moveSpeed * m_clampSpeed * Time.deltaTime);
		if ((transform.position - m_destination).sqrMagnitude <= m_arriveDistance * m_arriveDistance)
			Arrive();
	}

	private void Steer(float speed)
	{
		if (m_character != null && m_character.IsAI())
			m_character.AIDesiredSpeed = speed;
	}

	/// <summary>
	/// Tells the state and the listeners, then heads for a connected waypoint when patrolling.
	/// </summary>
	private void Arrive()
	{
		Vector3 reached = m_destination;
		StopMoving();
		if (m_currentState != null)
			m_currentState.OnReachedDestination(true);
		if (DestinationReached != null)
			DestinationReached(this, new DestinationArgs(reached));

		if (m_currentWaypoint != null && !m_hasDestination)
		{
			m_currentWaypoint = m_waypoints.GetNextWaypoint(m_currentWaypoint);
			if (m_currentWaypoint != null)
				MoveTo(m_currentWaypoint.transform.position);
		}
	}
	#endregion
}
