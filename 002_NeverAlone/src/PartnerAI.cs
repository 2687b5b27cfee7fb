using UnityEngine;

/// <summary>
/// The AI of a player character while the player does not control it. It follows the other
/// player, keeping within m_trailDistance and stopping m_trailIdleDistance short of them; in
/// danger it goes to the safety spot; as an automaton it waits for scripted moves.
/// </summary>
public class PartnerAI : BaseAI
{
	public const int STATE_FOLLOW = 0;
	public const int STATE_DANGER_AVOIDANCE = 1;
	public const int STATE_AUTOMATON = 2;

	public float m_trailDistance = 3.0f;
	public float m_trailIdleDistance = 1.5f;

	private bool m_aiEnabled = true;
	private bool m_canSwitchInAutomaton;

	protected override void Start()
	{
		base.Start();
		AddState(STATE_FOLLOW, new AIState(STATE_FOLLOW, gameObject));
		AddState(STATE_DANGER_AVOIDANCE, new AIState(STATE_DANGER_AVOIDANCE, gameObject));
		AddState(STATE_AUTOMATON, new AIState(STATE_AUTOMATON, gameObject));
		GotoState(STATE_FOLLOW);
	}

	/// <summary>
	/// The player switching decides who the AI drives.
	/// </summary>
	protected override bool DrivesCharacterByDefault { get { return false; } }

	protected override void Update()
	{
		base.Update();
		if (!m_aiEnabled || m_character == null || !m_character.IsAI())
			return;

		if (IsInState(STATE_FOLLOW))
		{
			GameObject leader = Leader;
			if (leader == null)
				return;
			float dx = leader.transform.position.x - transform.position.x;
			if (Mathf.Abs(dx) > m_trailDistance)
				MoveTo(leader.transform.position - new Vector3(Mathf.Sign(dx) * m_trailIdleDistance, 0.0f, 0.0f));
		}
		else if (IsInState(STATE_DANGER_AVOIDANCE) && SafetySpot != null && !HasDestination)
		{
			if (Mathf.Abs(SafetySpot.position.x - transform.position.x) > m_arriveDistance)
				MoveTo(SafetySpot.position);
		}
	}

	/// <summary>
	/// The other player character.
	/// </summary>
	private GameObject Leader
	{
		get
		{
			GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);
			return (girl == gameObject) ? PlayerManager.GetPlayer(ActorType.Companion) : girl;
		}
	}

	/// <summary>
	/// While false the AI gives the character no orders.
	/// </summary>
	public bool AIEnabled
	{
		get { return m_aiEnabled; }
		set
		{
			m_aiEnabled = value;
			if (!value)
				ResetIntent();
		}
	}

	public Transform SafetySpot { get; set; }

	public void SetTrailDistance(float distance)
	{
		m_trailDistance = distance;
	}

	public void SetTrailIdleDistance(float distance)
	{
		m_trailIdleDistance = distance;
	}

	public void GotoDangerAvoidanceState()
	{
		if (!IsInDangerAvoidanceState())
			GotoState(STATE_DANGER_AVOIDANCE);
	}

	public bool IsInDangerAvoidanceState()
	{
		return IsInState(STATE_DANGER_AVOIDANCE);
	}

	public void ExitDangerAvoidanceState()
	{
		StopMoving();
		GotoState(STATE_FOLLOW);
	}

	public void GotoFollowState()
	{
		GotoState(STATE_FOLLOW);
	}

	/// <summary>
	/// Hands the character to scripted control. It remembers whether the AI was driving, and
	/// whether the player may switch to the character meanwhile.
	/// </summary>
	public void GotoAutomatonState(bool allowPlayerSwitching, bool possessed)
	{
		WasAutomatonPreviouslyAIControlled = m_character != null && m_character.IsAI();
		m_canSwitchInAutomaton = allowPlayerSwitching;
		ResetIntent();
		GotoState(STATE_AUTOMATON);
	}

	public bool WasAutomatonPreviouslyAIControlled { get; private set; }

	public bool IsInAutomatonState()
	{
		return IsInState(STATE_AUTOMATON);
	}

	public bool AutomatonAllowsPlayerSwitching { get { return m_canSwitchInAutomaton; } }

	/// <summary>
	/// Forgets where the AI was going.
	/// </summary>
	public void ResetIntent()
	{
		StopMoving();
	}
}
