using UnityEngine;

/// <summary>
/// The girl: on top of the humanoid she carries and stows objects, rows boats, fidgets when left
/// idle, holds her breath under water, aims and throws the bola, and can place her hands by IK.
/// </summary>
public class GirlAnimController : HumanoidAnimController
{
	public delegate void PettingHandler(GirlAnimController girl, InteractionArgs args);
	public delegate void SurpriseHandler(GirlAnimController girl, GameEventArgs args);

	public const string STATE_PICK_UP = "Base Layer.PickUp";
	public const string STATE_PUT_DOWN = "Base Layer.PutDown";
	public const string STATE_LIGHT_LAMP = "Base Layer.LightLamp";
	public const string STATE_STOW = "Base Layer.Stow";
	public const string STATE_KNOCKBACK = "Base Layer.Knockback";
	public const string STATE_TREAD_WATER = "Base Layer.TreadWater";
	public const string STATE_BOATING_PADDLE = "Base Layer.BoatingPaddle";
	public const string STATE_ROWING_IDLE = "Base Layer.RowingIdle";
	public const string STATE_ROWING_PRE_STROKE = "Base Layer.RowingPreStroke";
	public const string STATE_ROWING_STROKE = "Base Layer.RowingStroke";
	public const string STATE_ROWING_STROKE_FORWARD = "Base Layer.RowingStrokeForward";
	public const string STATE_ROWING_STROKE_REVERSE = "Base Layer.RowingStrokeReverse";
	public const string STATE_ROWING_POST_STROKE = "Base Layer.RowingPostStroke";
	public const string STATE_ROWING_RETURN = "Base Layer.RowingReturn";
	public const string STATE_FIDGET_SURPRISE = "Base Layer.FidgetSurprise";
	public const string STATE_FIDGET_WAITING = "Base Layer.FidgetWaiting";
	public const string STATE_FIDGET_PETTING = "Base Layer.FidgetPetting";
	public const string STATE_FIDGET_PETTING_BECKON = "Base Layer.FidgetPettingBeckon";
	public const string STATE_FIDGET_SIMPLE_PETTING = "Base Layer.FidgetSimplePetting";

	/// <summary>
	/// Seconds standing still before a fidget plays; petting is chosen when the companion is
	/// within m_petDistance.
	/// </summary>
	public float m_fidgetDelay = 10.0f;
	public float m_petDistance = 1.5f;
	/// <summary>
	/// Seconds she can stay under water before drowning.
	/// </summary>
	public float m_breathDuration = 8.0f;
	public float m_quadrupedTurnSpeed = 360.0f;
	public float m_crouchHeight = 1.2f;
	public float m_holdRadius = 0.45f;
	public Transform m_leftHandBone;
	public Transform m_rightHandBone;

	public PettingHandler PettingOccurred;
	public PettingHandler SimplePettingOccurred;
	public SurpriseHandler SupriseRequestOccurred;

	private ActorInteraction m_interaction;
	private bool m_bolaEnabled = true;
	private bool m_throwRequested;
	private bool m_touchAim;
	private bool m_drowning;
	private Timer m_breathTimer = new Timer();
	private Timer m_idleTimer = new Timer();
	private float m_standHeight;
	private float m_standRadius;

	protected override void Awake()
	{
		base.Awake();
		m_interaction = GetComponent<ActorInteraction>();
		if (m_charCtrl != null)
		{
			m_standHeight = m_charCtrl.height;
			m_standRadius = m_charCtrl.radius;
		}
	}

	protected override void CreateAnimStates()
	{
		base.CreateAnimStates();
		AddMainState(STATE_PICK_UP, new GirlPickUpState(gameObject));
		AddMainState(STATE_PUT_DOWN, new GirlPutDownState(gameObject));
		AddMainState(STATE_LIGHT_LAMP, new GirlLightLampState(gameObject));
		AddMainState(STATE_STOW, new GirlStowState(gameObject));
		AddMainState(STATE_KNOCKBACK, new GirlKnockbackState(gameObject));
		AddMainState(STATE_TREAD_WATER, new GirlTreadWaterState(gameObject));
		AddMainState(STATE_BOATING_PADDLE, new GirlBoatingPaddleState(gameObject));
		AddMainState(STATE_ROWING_IDLE, new GirlRowingIdleState(gameObject));
		AddMainState(STATE_ROWING_PRE_STROKE, new GirlRowingPreStrokeIdleState(gameObject));
		AddMainState(STATE_ROWING_STROKE, new GirlRowingStrokeState(gameObject));
		AddMainState(STATE_ROWING_STROKE_FORWARD, new GirlRowingStrokeForwardState(gameObject));
		AddMainState(STATE_ROWING_STROKE_REVERSE, new GirlRowingStrokeReverseState(gameObject));
		AddMainState(STATE_ROWING_POST_STROKE, new GirlRowingPostStrokeIdleState(gameObject));
		AddMainState(STATE_ROWING_RETURN, new GirlRowingReturnState(gameObject));
		AddMainState(STATE_FIDGET_SURPRISE, new GirlHoodieSurpriseFidgetState(gameObject));
		AddMainState(STATE_FIDGET_WAITING, new GirlHoodieWaitingFidgetState(gameObject));
		AddMainState(STATE_FIDGET_PETTING, new GirlPettingFidgetState(gameObject));
		AddMainState(STATE_FIDGET_PETTING_BECKON, new GirlPettingBeckonFidgetState(gameObject));
		AddMainState(STATE_FIDGET_SIMPLE_PETTING, new GirlSimplePettingFidgetState(gameObject));
	}

	protected override void Update()
	{
		base.Update();

		UpdateBreathing();
		UpdateBola();
		UpdateFidget();
	}

	/// <summary>
	/// Under water the breath runs out after m_breathDuration, and then she drowns.
	/// </summary>
	private void UpdateBreathing()
	{
		if (!IsSubmerged || m_drowning)
			return;

		if (!m_breathTimer.IsTiming())
		{
			m_breathTimer.StartTiming();
		}
		else if (m_breathTimer.IsRunElapsed(m_breathDuration))
		{
			m_breathTimer.StopTiming();
			m_drowning = true;
			DamageDef def = new DamageDef("Drown");
			def.Damagetype = DamageType.Water;
			def.InstaKill = true;
			DamageUtils.GiveDamage(null, gameObject, def, DamageDef.MAX_DAMAGE);
		}
	}

	public void StopUnderwaterBreathing()
	{
		m_breathTimer.StopTiming();
		m_drowning = false;
	}

	public bool IsInDrownState()
	{
		return m_drowning;
	}

	/// <summary>
	/// The special input, or the touch pad's bola aim, deploys the bola while she may throw.
	/// Releasing the input, or tapping a target on the touch pad, throws it; a touch aim that the
	/// pad drops puts the bola away. Without an Animator the throw happens at once.
	/// </summary>
	private void UpdateBola()
	{
		if (!BolaAimMode)
		{
			m_throwRequested = false;
			ValidBolaAnimState = !IsSwimming && !IsCarrying && !IsOnLadder && !IsOnRope && !m_airborne && CurrentBoat == null;
			bool touchAim = !m_aiInput && NeverAlone.Mobile.VirtualGamepad.bolaAim;
			if (CanBola && ValidBolaAnimState && (touchAim || IsSpecialRequested()))
			{
				BolaAimMode = true;
				m_touchAim = touchAim;
				m_bolaAttack.IsDeployed = true;
				m_bolaAttack.IsSpinning = true;
				SetFlagIfAnimated("BolaDeploy", true);
			}
			return;
		}
		if (m_throwRequested)
			return;

		bool release;
		if (m_touchAim)
		{
			release = NeverAlone.Mobile.VirtualGamepad.bolaRelease;
			if (release)
			{
				AimAtScreenPoint(NeverAlone.Mobile.VirtualGamepad.bolaTgtScreenPos);
			}
			else if (!NeverAlone.Mobile.VirtualGamepad.bolaAim)
			{
				BolaAimMode = false;
				m_bolaAttack.CleanUp();
				SetFlagIfAnimated("BolaDeploy", false);
				return;
			}
		}
		else
		{
			float aimX = ActionValue(InputAction.Action.Horizontal2);
			float aimY = ActionValue(InputAction.Action.Vertical2);
			if (Mathf.Abs(aimX) > DEADZONE_H || Mathf.Abs(aimY) > DEADZONE_H)
			{
				m_bolaAttack.AimDirection = new Vector3(aimX, aimY, 0.0f);
			}
			release = !ActionHeld(InputAction.Action.Special);
		}

		if (release)
		{
			m_throwRequested = true;
			SetFlagIfAnimated("BolaDeploy", false);
			if (InitializeAnimator())
			{
				m_anim.SetBool("BolaThrow", true);
			}
			else
			{
				BolaAimMode = false;
				m_bolaAttack.StartThrow();
				m_bolaAttack.Fire();
			}
		}
	}

	/// <summary>
	/// Aims the bola at the world point under a screen position, at her depth from the camera.
	/// </summary>
	private void AimAtScreenPoint(Vector2 screenPos)
	{
		Camera cam = Camera.main;
		if (cam == null)
			return;
		float depth = Vector3.Dot(transform.position - cam.transform.position, cam.transform.forward);
		Vector3 target = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, depth));
		Vector3 from = (m_bolaAttack.m_launchPoint != null) ? m_bolaAttack.m_launchPoint.position : transform.position;
		Vector3 dir = target - from;
		dir.z = 0.0f;
		if (dir.sqrMagnitude > 1e-6f)
			m_bolaAttack.AimDirection = dir;
	}

	/// <summary>
	/// After m_fidgetDelay seconds standing still she fidgets: petting when the companion is close,
	/// otherwise the surprise fidget.
	/// </summary>
	private void UpdateFidget()
	{
		bool idle = !ProhibitFidget && !IsSwimming && !IsCarrying && !BolaAimMode && !m_airborne
			&& Mathf.Abs(m_desiredSpeed) <= DEADZONE_H && Mathf.Abs(m_currentSpeedVal) < 0.05f;
		if (!idle || !InitializeAnimator())
		{
			m_idleTimer.StopTiming();
			return;
		}

		if (!m_idleTimer.IsTiming())
		{
			m_idleTimer.StartTiming();
		}
		else if (m_idleTimer.IsRunElapsed(m_fidgetDelay))
		{
			m_idleTimer.StartTiming();
			GameObject companion = PlayerManager.GetPlayer(ActorType.Companion);
			bool near = companion != null && (companion.transform.position - transform.position).sqrMagnitude < m_petDistance * m_petDistance;
			m_anim.SetBool(near ? "Pet" : "FidgetSurprise", true);
		}
	}

	#region Bola
	public void EnableBola(bool enable)
	{
		if (m_bolaEnabled == enable)
			return;
		m_bolaEnabled = enable;
		GameEventManager.Instance.FireEvent(GameEvent.ActorCanBolaUpdated, gameObject, null);
	}

	public bool CanBola
	{
		get { return m_bolaEnabled && m_bolaAttack != null && !IsSubmerged; }
	}
	#endregion

	#region Carrying and interaction
	public GameObject CurrentInteractiveObject
	{
		get { return (m_interaction != null) ? m_interaction.CurrentInteractiveObject : null; }
	}

	public bool IKInterestPoint { get; set; }
	public bool IsCarrying { get; set; }
	public bool IsHoldingObject { get; set; }
	public LiftCarryBehavior.EventType LiftCarryEventType { get; set; }

	/// <summary>
	/// Her colliders ignore the carried object's while she carries it, and collide again once she
	/// no longer does.
	/// </summary>
	public void DoCarryCharacterCollision()
	{
		GameObject carried = CurrentInteractiveObject;
		if (carried == null)
			return;

		Collider[] mine = GetComponentsInChildren<Collider>();
		Collider[] theirs = carried.GetComponentsInChildren<Collider>();
		for (int i = 0; i < mine.Length; i++)
		{
			for (int j = 0; j < theirs.Length; j++)
			{
				Physics.IgnoreCollision(mine[i], theirs[j], IsCarrying);
			}
		}
	}

	/// <summary>
	/// Sizes the capsule for a pose: crouched lowers it to m_crouchHeight, holding widens it to
	/// m_holdRadius, swimming lays it flat; standing alone restores the sizes it started with.
	/// </summary>
	public void AdjustCharacterCollider(bool standing, bool crouched, bool holding, bool swimming)
	{
		if (m_charCtrl == null)
			return;

		float radius = holding ? m_holdRadius : m_standRadius;
		float height = crouched ? m_crouchHeight : m_standHeight;
		if (swimming)
			height = radius * 2.0f;
		if (standing && !crouched && !holding && !swimming)
		{
			radius = m_standRadius;
			height = m_standHeight;
		}
		m_charCtrl.radius = radius;
		m_charCtrl.height = height;
		m_charCtrl.center = new Vector3(0.0f, height * 0.5f, 0.0f);
	}
	#endregion

	#region Climbing and rowing
	/// <summary>
	/// Lets go of the ladder; gravity comes back unless keepGravityOff.
	/// </summary>
	public void CleanUpLadder(bool keepGravityOff)
	{
		if (!IsOnLadder)
			return;
		LadderMountObject = null;
		if (!keepGravityOff && m_charCtrl != null && !IsSwimming)
			m_charCtrl.UseGravity = true;
	}

	public void CleanUpRope(bool keepGravityOff)
	{
		if (!IsOnRope)
			return;
		ActiveRope = null;
		if (!keepGravityOff && m_charCtrl != null && !IsSwimming)
			m_charCtrl.UseGravity = true;
	}

	/// <summary>
	/// The oar is out only in a boat: holding interact there takes it out, and leaving the boat
	/// puts it away.
	/// </summary>
	public void CheckOarDeployment()
	{
		bool holding = GetAnimFlag("HoldingOar");
		bool deploy = CurrentBoat != null && (holding || InputProxy.IsInteractHeld());
		if (deploy != holding)
		{
			SetFlagIfAnimated("HoldingOar", deploy);
		}
	}
	#endregion

	#region Knockback rotation
	public bool ShouldAdjustQuadrupedRotation { get; set; }
	public bool QuadrupedRotationInProgress { get; set; }

	/// <summary>
	/// Turns her back to her facing, upright, at m_quadrupedTurnSpeed degrees a second.
	/// </summary>
	public void AdjustQuadrupedRotation()
	{
		if (!ShouldAdjustQuadrupedRotation)
			return;

		Quaternion facing = Quaternion.Euler(0.0f, IsForwardDirection ? 90.0f : -90.0f, 0.0f);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, facing, m_quadrupedTurnSpeed * Time.deltaTime);
		QuadrupedRotationInProgress = Quaternion.Angle(transform.rotation, facing) > 0.5f;
	}
	#endregion

	#region Hand IK
	public bool DoManualHandIK { get; set; }
	public Vector3 ManualHandIKPositionLeft { get; set; }
	public Vector3 ManualHandIKPositionRight { get; set; }
	public float ManualHandIKWeightLeft { get; set; }
	public float ManualHandIKWeightRight { get; set; }

	/// <summary>
	/// Pulls the hands toward their targets by their weights after the animation has posed them.
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();

		if (!DoManualHandIK)
			return;
		if (m_leftHandBone != null)
			m_leftHandBone.position = Vector3.Lerp(m_leftHandBone.position, ManualHandIKPositionLeft, Mathf.Clamp01(ManualHandIKWeightLeft));
		if (m_rightHandBone != null)
			m_rightHandBone.position = Vector3.Lerp(m_rightHandBone.position, ManualHandIKPositionRight, Mathf.Clamp01(ManualHandIKWeightRight));
	}
	#endregion
}
