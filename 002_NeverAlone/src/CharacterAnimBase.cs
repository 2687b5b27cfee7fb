using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A playable character on top of BasicAnimation. It is its own input proxy: the input comes from
/// the player's device, or from an AI once EnableAIInputProxy(true) is called. Each frame it turns
/// and walks along the level's X axis, jumps and falls through its ActorController, swims below a
/// water level, and keeps the flags that triggers and CES tasks set.
/// </summary>
public class CharacterAnimBase : BasicAnimation, IAnimationInput
{
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_walkSpeed = 2.0f;
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_swimSpeed = 1.5f;
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_jumpSpeed = 5.0f;
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_turnDuration = 0.25f;
	/// <summary>
	/// Falling faster than this counts as falling, so small steps down do not.
	/// </summary>
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_fallSpeedThreshold = 1.0f;
	/// <summary>
	/// A landing this far below the highest point reached in the air kills; 0 turns it off.
	/// </summary>
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_lethalFallHeight = 0.0f;
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_windDriftFactor = 0.5f;
	[AnimCtrlField(AnimCtrlFieldType.Miscellaneous)]
	public float m_weight = 1.0f;
	/// <summary>
	/// How close along X to the wind cover's position the character must stand to be covered.
	/// </summary>
	[AnimCtrlField(AnimCtrlFieldType.Miscellaneous)]
	public float m_windCoverTolerance = 0.5f;
	/// <summary>
	/// Animator states (full names, such as "Base Layer.LedgeHang") in which the character hangs
	/// on a ledge.
	/// </summary>
	[AnimCtrlField(AnimCtrlFieldType.Miscellaneous)]
	public List<string> m_ledgeStateNames = new List<string>();
	/// <summary>
	/// Animator states (full names) that dialog animations play; they are registered so that
	/// AnimStateChanged reports entering and leaving them.
	/// </summary>
	[AnimCtrlField(AnimCtrlFieldType.Miscellaneous)]
	public List<string> m_dialogStateNames = new List<string>();
	/// <summary>
	/// The bone other characters look at.
	/// </summary>
	public Transform m_gazeUponBone;

	public const string PARAM_LEDGE_BRINK = "LedgeBrink";
	public const string PARAM_STANCE = "Stance";
	public const string PARAM_FORCE_IDLE = "ForceIdle";

	protected ActorController m_charCtrl;
	protected bool m_aiInput;
	protected float m_aiDesiredSpeed;
	protected int m_interactUsage;
	protected Timer m_turnTimer = new Timer();
	protected Timer m_turnProhibitTimer = new Timer();
	protected bool m_airborne;
	protected bool m_isJumping;
	protected float m_jumpApex;
	protected Vector3 m_initialJumpPosition;
	protected float m_trajectoryX;
	protected bool m_isSwimming;
	protected float m_waterLevel;
	protected bool m_isRagdolled;
	protected bool m_stanceFlag;
	protected Transform m_unparentedParent;
	protected Boat m_currentBoat;

	protected override void Awake()
	{
		base.Awake();
		m_charCtrl = GetComponent<ActorController>();
		m_inputProxy = this;
		AllowBrace = true;
		AllowInteraction = true;
		AllowKnockBack = true;
		AllowWindDrift = true;
		LedgingIsAllowed = true;
		OverrideSpeed = -1.0f;
	}

	protected override void Update()
	{
		base.Update();
		PreUpdate();

		if (!m_isRagdolled)
		{
			GetDirectionalInput();
			UpdateMotion();
			UpdateStance();
		}

		PostUpdate();
	}

	protected override void CreateAnimStates()
	{
		for (int i = 0; i < m_dialogStateNames.Count; i++)
		{
			AddAnimationState(AnimLayerType.Main, Animator.StringToHash(m_dialogStateNames[i]), new AnimState(gameObject));
		}
	}

	/// <summary>
	/// Registers a state of the base layer by its full name, such as "Base Layer.PickUp".
	/// </summary>
	protected void AddMainState(string fullName, AnimState state)
	{
		AddAnimationState(AnimLayerType.Main, Animator.StringToHash(fullName), state);
	}

	/// <summary>
	/// Turns toward the input, eases the speed toward it, jumps, drifts with the wind and moves.
	/// </summary>
	protected virtual void UpdateMotion()
	{
		float dt = Time.deltaTime;
		float input = (OverrideSpeed >= 0.0f) ? OverrideSpeed * (IsForwardDirection ? 1.0f : -1.0f) : m_desiredSpeed;
		bool pushing = Mathf.Abs(input) > DEADZONE_H;

		if (pushing && (input > 0.0f) != IsForwardDirection && !IsTurnProhibited)
		{
			ToggleFacingDirection();
			FlipFacingDirection();
			m_turnTimer.StartTiming();
		}

		float maxSpeed = IsSwimming ? m_swimSpeed : MaxSpeed;
		if (SlowWindMotionAnimation)
			maxSpeed *= 0.5f;
		float target = (pushing && !IsHunkeringDown) ? Mathf.Clamp(input, -1.0f, 1.0f) * maxSpeed : 0.0f;

		bool grounded = m_charCtrl == null || m_charCtrl.IsGrounded || IsSwimming || m_charCtrl.Bypass;
		if (grounded)
			m_currentSpeedVal = Mathf.SmoothDamp(m_currentSpeedVal, target, ref m_motionSmoothingVel, m_motionSmoothingSpeed);
		else
			m_currentSpeedVal = m_trajectoryX;

		if (grounded && !IsSwimming && m_charCtrl != null && m_inputProxy.IsJumpRequested())
		{
			m_charCtrl.VerticalSpeed = m_jumpSpeed;
			m_trajectoryX = TreadmillJumpMode ? 0.0f : m_currentSpeedVal;
			m_isJumping = true;
			m_airborne = true;
			ResetInitialJumpPosition();
			ResetJumpApex();
		}

		Vector3 motion = new Vector3(m_currentSpeedVal * dt, 0.0f, 0.0f);
		if (AllowWindDrift && ActiveWindDriftTrigger != null && !IsHunkeringDown)
		{
			motion.x += WeatherManager.WindVelocity.x * m_windDriftFactor * dt;
		}
		if (IsSwimming)
		{
			// Swimming moves up and down with the stick, never above the surface.
			float y = transform.position.y + m_desiredVertical * maxSpeed * dt;
			motion.y = Mathf.Min(y, m_waterLevel) - transform.position.y;
		}

		if (m_charCtrl != null)
			m_charCtrl.Move(motion);
		else
			transform.position += motion;

		UpdateFallDetection();
	}

	private void UpdateFallDetection()
	{
		if (m_charCtrl == null || IsSwimming || m_charCtrl.Bypass)
		{
			m_airborne = false;
			m_isJumping = false;
			return;
		}

		float y = transform.position.y;
		if (!m_charCtrl.IsGrounded)
		{
			if (!m_airborne)
			{
				m_airborne = true;
				m_trajectoryX = m_currentSpeedVal;
				ResetJumpApex();
			}
			m_jumpApex = Mathf.Max(m_jumpApex, y);
			return;
		}

		if (m_airborne)
		{
			m_airborne = false;
			m_isJumping = false;
			m_trajectoryX = 0.0f;
			if (m_lethalFallHeight > 0.0f && m_jumpApex - y > m_lethalFallHeight)
			{
				DamageDef def = new DamageDef("Fall");
				def.Damagetype = DamageType.Fall;
				def.Ragdoll = true;
				def.InitialDamage = DamageDef.MAX_DAMAGE;
				DamageUtils.GiveDamage(null, gameObject, def, def.InitialDamage);
			}
		}
	}

	/// <summary>
	/// The "Stance" flag asks for the other stance; each time it is raised the stance flips.
	/// </summary>
	private void UpdateStance()
	{
		bool flag = GetAnimFlag(PARAM_STANCE);
		if (flag && !m_stanceFlag)
		{
			CurrentStance = (CurrentStance == CharacterStance.Standing) ? CharacterStance.Crouching : CharacterStance.Standing;
		}
		m_stanceFlag = flag;
	}

	/// <summary>
	/// Sets an animator flag only when there is an Animator, since SetAnimFlag throws without one.
	/// </summary>
	protected void SetFlagIfAnimated(string param, bool value)
	{
		if (InitializeAnimator())
			m_anim.SetBool(param, value);
	}

	public override float MaxSpeed { get { return m_walkSpeed; } }

	public ActorController CharController { get { return m_charCtrl; } }

	#region Flags set by triggers and CES
	public bool AllowBrace { get; set; }
	public bool AllowInteraction { get; set; }
	public bool AllowKnockBack { get; set; }
	public bool AllowWindDrift { get; set; }
	public bool SlowWindMotionAnimation { get; set; }
	public bool ProhibitFidget { get; set; }
	public bool LedgingIsAllowed { get; set; }
	public bool FearDecoratorPending { get; set; }
	/// <summary>
	/// Jumps go straight up, keeping no horizontal speed.
	/// </summary>
	public bool TreadmillJumpMode { get; set; }
	public CharacterStance CurrentStance { get; set; }
	/// <summary>
	/// One-shot: the next interaction request check answers yes.
	/// </summary>
	public bool ForceInteractionStart { get; set; }
	/// <summary>
	/// One-shot: the next stop check answers yes.
	/// </summary>
	public bool ForceInteractionStop { get; set; }
	/// <summary>
	/// Speed from 0 to 1 in the facing direction that replaces the input; below 0 means none.
	/// </summary>
	public float OverrideSpeed { get; set; }
	public float ProhibitedTurnDuration { get; set; }
	public Transform WindCoverPosition { get; set; }
	public bool InWindCoverTrigger { get; set; }
	public WindDriftTrigger ActiveWindDriftTrigger { get; set; }
	public SwimTrigger ActiveSwimTrigger { get; set; }
	#endregion

	public void ProhibitTurnForDuration()
	{
		m_turnProhibitTimer.StartTiming();
	}

	private bool IsTurnProhibited
	{
		get { return m_turnProhibitTimer.IsTiming() && !m_turnProhibitTimer.IsRunElapsed(ProhibitedTurnDuration); }
	}

	public bool DoingTurn
	{
		get { return m_turnTimer.IsTiming() && !m_turnTimer.IsRunElapsed(m_turnDuration); }
	}

	public virtual float CurrentWeight { get { return m_weight; } }

	public bool InWindCoverPosition
	{
		get { return InWindCoverTrigger && WindCoverPosition != null && Mathf.Abs(transform.position.x - WindCoverPosition.position.x) <= m_windCoverTolerance; }
	}

	/// <summary>
	/// Bracing against the wind: crouched, or holding the stick down, while bracing is allowed.
	/// </summary>
	public bool IsHunkeringDown
	{
		get { return AllowBrace && !IsSwimming && (CurrentStance == CharacterStance.Crouching || m_desiredVertical < -DEADZONE_V); }
	}

	public bool IsInteractible
	{
		get { return AllowInteraction && !IsSwimming && !m_isRagdolled; }
	}

	public bool IsLedgeBrinking
	{
		get { return GetAnimFlag(PARAM_LEDGE_BRINK); }
	}

	public bool IsInLedgeStates()
	{
		if (!InitializeAnimator())
			return false;

		int hash = CurrentStateHash;
		for (int i = 0; i < m_ledgeStateNames.Count; i++)
		{
			if (Animator.StringToHash(m_ledgeStateNames[i]) == hash)
				return true;
		}
		return false;
	}

	public virtual bool IsOnRope { get { return false; } }

	public bool IsJumping
	{
		get { return m_isJumping && TrajectoryVelocityY > 0.0f; }
	}

	public bool IsFalling
	{
		get { return m_airborne && TrajectoryVelocityY < -m_fallSpeedThreshold; }
	}

	public bool CheckForFalling()
	{
		return IsFalling;
	}

	/// <summary>
	/// Horizontal speed carried through a jump or fall.
	/// </summary>
	public float TrajectoryVelocityX
	{
		get { return m_trajectoryX; }
		set { m_trajectoryX = value; }
	}

	public float TrajectoryVelocityY
	{
		get { return (m_charCtrl != null) ? m_charCtrl.VerticalSpeed : 0.0f; }
		set { if (m_charCtrl != null) m_charCtrl.VerticalSpeed = value; }
	}

	/// <summary>
	/// Forgets the fall in progress, for example after a teleport.
	/// </summary>
	public void ResetFallDetection()
	{
		m_airborne = false;
		m_isJumping = false;
		m_jumpApex = transform.position.y;
	}

	public void ResetInitialJumpPosition()
	{
		m_initialJumpPosition = transform.position;
	}

	public void ResetJumpApex()
	{
		m_jumpApex = transform.position.y;
	}

	#region Swimming
	public bool IsSwimming { get { return m_isSwimming; } }

	/// <summary>
	/// Under water entirely: the top of the capsule is below the surface.
	/// </summary>
	public bool IsSubmerged
	{
		get
		{
			float top = transform.position.y + ((m_charCtrl != null) ? m_charCtrl.height : 0.0f);
			return m_isSwimming && top < m_waterLevel;
		}
	}

	/// <summary>
	/// Enters or leaves the water at waterLevel. Gravity stops while swimming; immediate also sets
	/// the animator's Swim flag now.
	/// </summary>
	public void OnSwimTransition(bool swimming, float waterLevel, bool immediate)
	{
		m_isSwimming = swimming;
		m_waterLevel = waterLevel;
		if (m_charCtrl != null)
		{
			m_charCtrl.UseGravity = !swimming;
			if (!swimming)
				m_charCtrl.UseReflectiveSliding = false;
		}
		if (immediate)
			SetFlagIfAnimated("Swim", swimming);
		ResetFallDetection();
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		SwimTrigger swim = other.GetComponent<SwimTrigger>();
		if (swim != null)
		{
			ActiveSwimTrigger = swim;
			OnSwimTransition(true, other.bounds.max.y, false);
		}
	}

	protected virtual void OnTriggerExit(Collider other)
	{
		SwimTrigger swim = other.GetComponent<SwimTrigger>();
		if (swim != null && swim == ActiveSwimTrigger)
		{
			ActiveSwimTrigger = null;
			OnSwimTransition(false, m_waterLevel, false);
		}
	}
	#endregion

	#region Riding and boats
	/// <summary>
	/// Rides a moving volume by parenting to it; the boat the volume belongs to becomes the current
	/// boat and hears BoatEntry.
	/// </summary>
	public void OnAutoParent(AutoparentCharacter trigger)
	{
		if (trigger.TheParent == null || transform.parent == trigger.TheParent)
			return;

		m_unparentedParent = transform.parent;
		transform.parent = trigger.TheParent;

		Boat boat = trigger.GetComponentInParent<Boat>();
		if (boat != null && boat != m_currentBoat)
		{
			m_currentBoat = boat;
			GameEventManager.Instance.FireEvent(GameEvent.BoatEntry, gameObject, null);
		}
	}

	public void OnAutoUnparent(AutoparentCharacter trigger)
	{
		if (transform.parent != trigger.TheParent)
			return;

		transform.parent = m_unparentedParent;
		m_unparentedParent = null;

		if (m_currentBoat != null && trigger.GetComponentInParent<Boat>() == m_currentBoat)
		{
			m_currentBoat = null;
			GameEventManager.Instance.FireEvent(GameEvent.BoatExit, gameObject, null);
		}
	}

	public Boat CurrentBoat { get { return m_currentBoat; } }
	#endregion

	public void OnCapsuleHit(ActorControllerHit hit)
	{
		for (int i = 0; i < m_animFSMs.Count; i++)
		{
			m_animFSMs[i].OnCapsuleHit(hit);
		}
	}

	#region Ragdoll
	/// <summary>
	/// Goes limp: the Animator and the controller stop and the child bodies fall freely.
	/// </summary>
	public void Ragdoll()
	{
		m_isRagdolled = true;
		SetRagdollBodies(true);
	}

	public void RagdollCleanup()
	{
		if (!m_isRagdolled)
			return;
		m_isRagdolled = false;
		SetRagdollBodies(false);
	}

	private void SetRagdollBodies(bool limp)
	{
		if (InitializeAnimator())
			m_anim.enabled = !limp;
		if (m_charCtrl != null)
			m_charCtrl.enabled = !limp;

		Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
		for (int i = 0; i < bodies.Length; i++)
		{
			if (bodies[i].gameObject == gameObject)
				continue;
			bodies[i].isKinematic = !limp;
			bodies[i].useGravity = limp;
		}
	}
	#endregion

	#region Input proxy
	/// <summary>
	/// Hands the character to the AI (true) or back to the player's device (false).
	/// </summary>
	public void EnableAIInputProxy(bool ai)
	{
		m_aiInput = ai;
		m_aiDesiredSpeed = 0.0f;
	}

	/// <summary>
	/// Drops what the player was doing and forces the idle animation as the AI takes over.
	/// </summary>
	public void OnSwitchToAI()
	{
		ClearMotion();
		SetFlagIfAnimated(PARAM_FORCE_IDLE, true);
	}

	public void OnSwitchFromAI()
	{
		ClearMotion();
		SetFlagIfAnimated(PARAM_FORCE_IDLE, true);
	}

	private void ClearMotion()
	{
		m_desiredSpeed = 0.0f;
		m_desiredVertical = 0.0f;
		m_aiDesiredSpeed = 0.0f;
		m_interactUsage = 0;
		ForceInteractionStart = false;
		ForceInteractionStop = false;
	}

	/// <summary>
	/// The stick value from -1 to 1 that the AI wants, read while the AI drives.
	/// </summary>
	public float AIDesiredSpeed
	{
		get { return m_aiDesiredSpeed; }
		set { m_aiDesiredSpeed = Mathf.Clamp(value, -1.0f, 1.0f); }
	}

	/// <summary>
	/// In two-player games the girl plays on the master device and the companion on the second
	/// one; otherwise only the active player reads the master device.
	/// </summary>
	protected InputDevice Device
	{
		get
		{
			if (m_aiInput)
				return null;
			if (PlayerManager.IsTwoPlayer)
			{
				return (PlayerManager.GetPlayer(ActorType.Companion) == gameObject) ? InputSystem.SecondaryInputDevice : InputSystem.MasterInputDevice;
			}
			if (GameObjectSingleton<GamestateManager>.HasInstance())
			{
				GameObject active = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
				if (active != null && active != gameObject)
					return null;
			}
			return InputSystem.MasterInputDevice;
		}
	}

	public bool IsAI() { return m_aiInput; }

	public bool IsInputIgnored()
	{
		return !m_aiInput && InputSystem.IsPlayerInputIgnored();
	}

	protected bool ActionDown(InputAction.Action action)
	{
		InputDevice device = Device;
		return device != null && !IsInputIgnored() && device.GetActionDown(action);
	}

	protected bool ActionHeld(InputAction.Action action)
	{
		InputDevice device = Device;
		return device != null && !IsInputIgnored() && device.GetActionHeld(action);
	}

	protected float ActionValue(InputAction.Action action)
	{
		InputDevice device = Device;
		return (device != null && !IsInputIgnored()) ? device.GetActionValue(action) : 0.0f;
	}

	public float GetDesiredSpeed()
	{
		return m_aiInput ? m_aiDesiredSpeed : ActionValue(InputAction.Action.Horizontal);
	}

	public float GetDesiredStance()
	{
		return m_aiInput ? 0.0f : ActionValue(InputAction.Action.Vertical);
	}

	public bool IsJumpRequested() { return ActionDown(InputAction.Action.Jump); }
	public bool IsSpecialRequested() { return ActionDown(InputAction.Action.Special); }
	public bool IsToggleRequested() { return ActionDown(InputAction.Action.Toggle); }
	public bool IsInteractHeld() { return ActionHeld(InputAction.Action.Interact); }

	public bool IsInteractRequested()
	{
		if (ForceInteractionStart)
		{
			ForceInteractionStart = false;
			return true;
		}
		return ActionDown(InputAction.Action.Interact);
	}

	/// <summary>
	/// A forced stop, or the interact input pressed again.
	/// </summary>
	public bool IsInteractStopRequested(bool consume)
	{
		if (ForceInteractionStop)
		{
			if (consume)
				ForceInteractionStop = false;
			return true;
		}
		return ActionDown(InputAction.Action.Interact);
	}

	/// <summary>
	/// Records that a component wants (or no longer wants) a use of the interact input.
	/// </summary>
	public void SetInteractUsage(InteractUsage usage, bool set)
	{
		if (set)
			m_interactUsage |= 1 << (int)usage;
		else
			m_interactUsage &= ~(1 << (int)usage);
	}

	/// <summary>
	/// A requested use is granted while the character may interact.
	/// </summary>
	public bool IsInteractGranted(InteractUsage usage)
	{
		return (m_interactUsage & (1 << (int)usage)) != 0 && IsInteractible;
	}
	#endregion
}
