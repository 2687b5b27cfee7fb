using UnityEngine;

/// <summary>
/// A two-legged character: it can aim and throw a bola, climb ladders and ropes, and turn its head
/// toward a point.
/// </summary>
public class HumanoidAnimController : CharacterAnimBase
{
	public const string STATE_BOLA_THROW = "Base Layer.BolaThrow";

	/// <summary>
	/// The bone that LookAtPositionManually turns toward its point.
	/// </summary>
	public Transform m_headBone;

	protected BolaAttack m_bolaAttack;
	private Vector3 m_lookAtPosition;
	private float m_lookAtWeight;

	protected override void Awake()
	{
		base.Awake();
		m_bolaAttack = GetComponent<BolaAttack>();
		ValidBolaAnimState = true;
	}

	protected override void CreateAnimStates()
	{
		base.CreateAnimStates();
		AddMainState(STATE_BOLA_THROW, new HumanoidBolaThrowState(gameObject));
	}

	public BolaAttack BolaAttackComponent { get { return m_bolaAttack; } }

	/// <summary>
	/// Aiming the bola; the throw state clears it at release.
	/// </summary>
	public bool BolaAimMode { get; set; }

	/// <summary>
	/// Whether the current animation lets a bola throw begin; the throw state clears it as the
	/// throw starts.
	/// </summary>
	public bool ValidBolaAnimState { get; set; }

	public Transform LadderMountObject { get; set; }
	public UltimateRope ActiveRope { get; set; }
	public bool IsOnLadder { get { return LadderMountObject != null; } }
	public override bool IsOnRope { get { return ActiveRope != null; } }

	/// <summary>
	/// Turns the head toward position, blended by weight from 0 (not at all) to 1; it holds until
	/// called again.
	/// </summary>
	public void LookAtPositionManually(Vector3 position, float weight)
	{
		m_lookAtPosition = position;
		m_lookAtWeight = Mathf.Clamp01(weight);
	}

	protected virtual void LateUpdate()
	{
		if (m_headBone != null && m_lookAtWeight > 0.0f)
		{
			Vector3 dir = m_lookAtPosition - m_headBone.position;
			if (dir.sqrMagnitude > 1e-6f)
			{
				m_headBone.rotation = Quaternion.Slerp(m_headBone.rotation, Quaternion.LookRotation(dir), m_lookAtWeight);
			}
		}
	}
}
