/*
 * Wraps a Unity Animator. The Animator is looked up lazily, and when m_hasStateMachine is set, one
 * AnimStateMachine is built per layer. The class exposes parameter, layer-weight, speed and timing
 * helpers. Subclasses register states in CreateAnimStates. PreUpdate, which is not a Unity
 * message, steps the machines and curve listeners, and PostUpdate pushes speed and direction to
 * the Animator. Update caches layer 0's current and next state info for the timing properties.
 * Animation events, state changes and thumbstick deadzone crossings are published through public
 * delegates.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AnimEventArgs : EventArgs
{
	public string m_param;
	
	public AnimEventArgs(string param)
	{
		m_param = param;
	}
}


public class ThumbstickEventArgs : EventArgs
{
	public bool m_horizontal;
	public bool m_positive;
	
	public ThumbstickEventArgs(bool horz, bool pos)
	{
		m_horizontal = horz;
		m_positive = pos;
	}
}

/// <summary>
/// m_otherAnimHash holds the state on the other side of the change; Start passes 0 for it.
/// </summary>
public class AnimStateArgs : EventArgs
{
	public int m_animHash;
	public int m_otherAnimHash;
	public AnimStateChangeType m_changeType;
	
	public AnimStateArgs(int hash, int otherHash, AnimStateChangeType type)
	{
		m_animHash = hash;
		m_otherAnimHash = otherHash;
		m_changeType = type;
	}
}

/// <summary>
/// Tags a field with an AnimCtrlFieldType category; at most one per field.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class AnimCtrlField : Attribute
{
	private AnimCtrlFieldType m_type;
	
	public AnimCtrlField(AnimCtrlFieldType t) { m_type = t; }
	public AnimCtrlFieldType FieldType { get { return m_type; } }
}

public class BasicAnimation : MonoBehaviour, IPositionReporter, IDebugInfoPublisher
{
	/// <summary>
	/// Absolute stick values at or below these count as centred. GetDirectionalInput fires an event
	/// when a value rises above them.
	/// </summary>
	public const float DEADZONE_H = 0.1f;
	public const float DEADZONE_V = 0.5f;
	
	/// <summary>
	/// Animator parameter names written by Update and PostUpdate.
	/// </summary>
	public const string PARAM_NORMALIZED_TIME = "NormalizedTime";
	public const string PARAM_DIRECTION = "CurrentDirForward";
	public const string PARAM_SPEED = "Speed";
	public const string PARAM_ABS_SPEED = "AbsSpeed";
	public const string PARAM_VERTICAL_SPEED = "VerticalSpeed";

	[AnimCtrlField(AnimCtrlFieldType.Miscellaneous)]
	public bool m_hasStateMachine = true;
	[AnimCtrlField(AnimCtrlFieldType.Miscellaneous)]
	public bool m_hasNormalizedTime = true;
	[AnimCtrlField(AnimCtrlFieldType.Motion)]
	public float m_motionSmoothingSpeed = 0.2f;
	
	
	public delegate void AnimEventHandler(BasicAnimation animatedObj, AnimEventArgs args);
	public delegate void AnimStateChangeHandler(BasicAnimation animatedObj, AnimStateArgs args);
	public delegate void ThumbstickEventHandler(BasicAnimation animatedObj, ThumbstickEventArgs args);
			
	protected List<AnimStateMachine> m_animFSMs = new List<AnimStateMachine>();
	protected Animator m_anim;
	protected PathController m_pathController;
	protected List<CurveEventListener> m_eventListeners;
	protected float m_overrideAnimSpeed = 1.0f;
	protected IAnimationInput m_inputProxy;
	/// <summary>
	/// Set once a lookup finds no Animator, so later InitializeAnimator calls skip GetComponent.
	/// </summary>
	protected bool m_hasNoAnimator;
	protected AnimatorStateInfo m_currentAnimState;
	protected AnimatorStateInfo m_nextAnimState;
	protected CurrentDirection m_curDirection;
	protected CurrentDirection m_prevDirection;
	protected Vector3 m_prevPosition;
	protected float m_desiredSpeed = 0;
	protected float m_desiredVertical = 0;
	protected float m_currentSpeedVal = 0;
	protected float m_currentAbsSpeedVal = 0;
	protected float m_motionSmoothingVel;
	/// <summary>
	/// Per-layer override weights. -1 means no override, and only values in 0..1 are applied to the
	/// Animator.
	/// </summary>
	protected List<float> m_overrideLayerWeights;
	public AnimEventHandler AnimEventFired;
	public AnimStateChangeHandler AnimStateChanged;
	public ThumbstickEventHandler ThumbstickEventOccurred;
	
	protected virtual void Awake()
	{
		InitializeAnimator();
		m_pathController = GetComponent<PathController>();
	}
	
	protected virtual void Start()
	{
		m_overrideLayerWeights = new List<float>();
		if (m_anim != null)
		{
			// Layer 0 keeps its weight while every other layer is forced to full weight. Each
			// layer gets a -1 override slot and, when enabled, its own machine, so machine indices
			// match layer indices.
			for(int i=0; i < m_anim.layerCount; i++)
			{
				if(i>0)
					this.SetLayerWeight(i, 1);
				m_overrideLayerWeights.Add(-1);
				if (m_hasStateMachine)
				{
					m_animFSMs.Add(new AnimStateMachine(gameObject, i));
				}
			}
			
			if (m_hasStateMachine)
			{
				// States are registered only after all machines exist, since AddAnimationState
				// indexes m_animFSMs by layer.
				CreateAnimStates();
								
				if (AnimStateChanged != null)
				{
					AnimatorStateInfo state = m_anim.GetCurrentAnimatorStateInfo(0);
					// Announces the initial layer-0 state to listeners, with 0 as the other hash.
					AnimStateChanged(this, new AnimStateArgs(state.nameHash, 0, AnimStateChangeType.EnterTransition));
				}
			}
		}
		
		// Curve listeners can only be added once this list exists, which is after CreateAnimStates
		// has run.
		m_eventListeners = new List<CurveEventListener>();
		m_overrideAnimSpeed = 1.0f;
	}
	
	protected virtual void OnEnable()
	{
		// Reapplies full weight to every layer above 0 each time the component is enabled.
		if (m_anim != null)
		{
			for(int i=0; i < m_anim.layerCount; i++)
			{
				if(i>0)
					this.SetLayerWeight(i, 1);
			}
		}
	}
	
	protected virtual void OnDestroy() { }

	protected virtual void CreateAnimStates() {}
		
	public virtual List<string> GetAnimatorDebugInfo()
	{
		List<string> info = new List<string>();
		return info;
	}
	
	/// <summary>
	/// Only layer 0's machine is reported.
	/// </summary>
	public virtual void ReportDebugInfo(DebugInfo dbg)
	{
		if (m_anim == null) return;
		
		if (m_animFSMs.Count > 0)
		{
			dbg.AddField("Current State", m_animFSMs[0].GetCurrentAnimationName(), Color.cyan, false);
		}
		dbg.AddField("Current Percentage", CurrentStateElapsedPct, 3);
		if (m_animFSMs.Count > 0)
		{
			dbg.AddField("Next State", m_animFSMs[0].GetNextAnimationName());
		}
		dbg.AddField("Root Motion Enabled", m_anim.applyRootMotion);
		dbg.AddField("Is Forward Direction", IsForwardDirection.ToString());
		dbg.AddField("Current Speed", m_currentAbsSpeedVal, 3);
		dbg.AddField("Current Vertical", m_desiredVertical, 3);
		
	}
	
	protected virtual void Update()
	{
		if (!InitializeAnimator())
			return;
		
		AnimatorStateInfo currentState = m_anim.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo nextState = m_anim.GetNextAnimatorStateInfo(0);
		
		if (m_hasNormalizedTime)
		{
			// Writes only the fractional part, so a looping clip at normalized time 2.3 reports
			// 0.3.
			m_anim.SetFloat(PARAM_NORMALIZED_TIME, currentState.normalizedTime % 1);
		}	
		
		m_currentAnimState = currentState;
		m_nextAnimState = nextState;
	}
	
	protected virtual void PreUpdate()
	{
		if (!InitializeAnimator())
			return;
		
		// Machines step before curve listeners, so state hooks see this frame's transitions first.
		if (m_hasStateMachine)
		{
			UpdateAnimStates();
		}
		
		if (m_eventListeners != null)
		{
			for(int i = 0; i < m_eventListeners.Count; i++)
			{
				m_eventListeners[i].Update();
			}
		}
	}
	
	protected virtual void PostUpdate()
	{
		if (!InitializeAnimator())
			return;
			
		// Snapshots direction and position for later comparisons, then derives AbsSpeed from the
		// signed speed. For example, a speed of -0.6 sends Speed -0.6 and AbsSpeed 0.6.
		m_prevDirection = m_curDirection;
		m_prevPosition = transform.position;
		
		m_currentAbsSpeedVal = Mathf.Abs(m_currentSpeedVal);
		
		m_anim.SetFloat(PARAM_SPEED, m_currentSpeedVal);
		m_anim.SetFloat(PARAM_ABS_SPEED, m_currentAbsSpeedVal);
		m_anim.SetBool(PARAM_DIRECTION, m_curDirection == CurrentDirection.DirForward);
	}
	
	protected virtual void FixedUpdate()
	{
		if (m_hasStateMachine)
		{
			FixedUpdateAnimStates();
		}
	}

	public void InitializeDirection(CurrentDirection dir)
	{
		m_curDirection = dir;
		m_prevDirection = dir;
		// Forward faces +90 degrees about Y, backward -90.
		transform.rotation = Quaternion.Euler(new Vector3(0.0f, (dir == CurrentDirection.DirForward) ? 90.0f : -90.0f, 0.0f)); 
	}
		
	/// <summary>
	/// Speed and stance are always read, but thumbstick events fire only on the frame a value
	/// leaves its deadzone and input is not ignored. Example: speed 0.05 then 0.4 crosses
	/// DEADZONE_H (0.1) and fires an event with horizontal and positive both true; 0.4 then 0.8
	/// fires nothing.
	/// </summary>
	protected virtual void GetDirectionalInput()
	{
		if (m_inputProxy != null)
		{
			float lastHorizontal = m_desiredSpeed;
			float lastVertical = m_desiredVertical;
			
			m_desiredSpeed = m_inputProxy.GetDesiredSpeed();
			m_desiredVertical = m_inputProxy.GetDesiredStance();

			if (!m_inputProxy.IsInputIgnored())
			{
				if (Mathf.Abs(lastHorizontal) <= DEADZONE_H && Mathf.Abs(m_desiredSpeed) > DEADZONE_H)
				{
					if (ThumbstickEventOccurred != null)
						ThumbstickEventOccurred(this, new ThumbstickEventArgs(true, (m_desiredSpeed > 0)));
				}

				if (Mathf.Abs(lastVertical) <= DEADZONE_V && Mathf.Abs(m_desiredVertical) > DEADZONE_V)
				{
					if (ThumbstickEventOccurred != null)
						ThumbstickEventOccurred(this, new ThumbstickEventArgs(false, (m_desiredVertical > 0)));
				}
			}
		}
	}
	
	/// <summary>
	/// Returns whether an Animator is available, caching both the component and a missing result.
	/// Once m_hasNoAnimator is set, no further lookup is made.
	/// </summary>
	protected bool InitializeAnimator()
	{
		if (!m_hasNoAnimator && m_anim == null)
		{
			m_anim = GetComponent<Animator>();
		}
		if (m_anim == null)
		{
			m_hasNoAnimator = true;
		}
		return (m_anim != null);
	}
	
	public IAnimationInput InputProxy { get { return m_inputProxy; } }
	
	public void FollowPath(bool follow)
	{
		if (m_pathController) m_pathController.Following = follow;
	}
	
	public void OrientToPath(bool orient)
	{
		if (m_pathController) m_pathController.Orienting = orient;
	}
	
	public void FlipFacingDirection()
	{
		// Rotates the transform only; m_curDirection is not changed here.
		transform.Rotate(transform.up, 180);
	}
	
	public void ToggleFacingDirection()
	{
		if (m_curDirection == CurrentDirection.DirForward) m_curDirection = CurrentDirection.DirBackward;
		else m_curDirection = CurrentDirection.DirForward;
	}
	
	public virtual float MaxSpeed { get { return 1.0f; } }
	
	public List<CurveEventListener> AnimationEventList
	{
		get { return m_eventListeners; }
	}
	
	public int LayerCount
	{
		get
		{
			if (InitializeAnimator())
			{
				return m_anim.layerCount;
			}
			return 0;
		}
	}
	
	public string GetLayerName(int layerIndex)
	{
		if (!InitializeAnimator() || layerIndex >= LayerCount)
		{
			return "Invalid Layer";
		}
		return m_anim.GetLayerName(layerIndex);
	}
	
	public int GetLayerIndex(string layerName)
	{
		if (InitializeAnimator())
		{
			int count = LayerCount;
			for(int i = 0; i < count; i++)
			{
				if (m_anim.GetLayerName(i) == layerName)
					return i;
			}
		}
		// -1 when no layer has that name or there is no Animator.
		return -1;
	}
	
	public void SetLayerWeight(int layer, float weight)
	{
		if (InitializeAnimator() && layer < LayerCount)
		{
			m_anim.SetLayerWeight(layer, weight);
		}
	}

	public float GetLayerWeight(int layer)
	{
		if(InitializeAnimator())
		{
			return m_anim.GetLayerWeight(layer);
		}
		return 0;
	}
	
	// Used for all animators that must always use a specific layer weight
	public void OverrideLayerWeight(int layer, float weight)
	{
		if (layer < LayerCount)
		{
			// A weight outside 0..1, such as -1, is only stored and leaves the Animator's current
			// weight as it is.
			m_overrideLayerWeights[layer] = weight;
			if (weight >= 0.0f && weight <= 1.0f)
			{
				SetLayerWeight(layer, weight);
			}
		}
	}
	
	protected float GetOverrideLayerWeight(int layer)
	{
		if (layer < LayerCount)
		{
			return m_overrideLayerWeights[layer];
		}
		// Same -1 as the no-override marker.
		return -1;
	}
	
	protected void AddCurveEventListener(string param)
	{
		m_eventListeners.Add(new CurveEventListener(this, m_anim, param));
	}
	
	/// <summary>
	/// Raises AnimEventFired first, then forwards the name to every layer's machine.
	/// </summary>
	public virtual void OnAnimationEventFired(string paramName)
	{
		if (AnimEventFired != null)
		{
			AnimEventFired(this, new AnimEventArgs(paramName));
		}

		// Let any FSMs etc fire the event
		for(int i=0; i<m_animFSMs.Count; i++)
		{
			m_animFSMs[i].OnAnimationEventFired(paramName);
		}
	}
	
	protected void UpdateAnimStates()
	{
		for(int i=0; i<m_animFSMs.Count; i++)
		{
			m_animFSMs[i].Update();
		}
	}
	
	protected void FixedUpdateAnimStates()
	{
		for(int i=0; i<m_animFSMs.Count; i++)
		{
			m_animFSMs[i].FixedUpdate();
		}
	}
	
	public void AddAnimationState(AnimLayerType layer, int hash, AnimState state)
	{
		// The enum value is used directly as the layer index, and out-of-range layers are ignored.
		int layerIndex = (int)layer;
		if (layerIndex < 0 || layerIndex >= m_anim.layerCount)
		{
			return;
		}
		
		m_animFSMs[layerIndex].AddState(hash, state);
	}
	
	public float CurrentAnimationDuration
	{ 
		get { return m_currentAnimState.length; }
	}
	
	public bool IsInTransition(AnimLayerType animLayer = AnimLayerType.Main)
	{	
		if (!InitializeAnimator())
			return false;
		
		return m_anim.IsInTransition((int)animLayer);
	}
	
	public bool IsForwardDirection
	{
		get { return m_curDirection == CurrentDirection.DirForward; }
		set { m_curDirection = value ? CurrentDirection.DirForward : CurrentDirection.DirBackward; }
	}
	
	public CurrentDirection CurDirection
	{
		get { return m_curDirection; }
		set { m_curDirection = value; }
	}
		
	public float DesiredSpeed
	{
		get { return m_desiredSpeed; }
		set { m_desiredSpeed = value; }
	}
	
	public float DesiredVertical
	{
		get { return m_desiredVertical; }
		set { m_desiredVertical = value; }
	}
	
	public float CurrentSpeed
	{
		get { return m_currentSpeedVal; }
		set { m_currentSpeedVal = value; }
	}
	
	public float CurrentAbsSpeed
	{
		get { return m_currentAbsSpeedVal; }
		set { m_currentAbsSpeedVal = value; }
	}
	
	public Vector3 PreviousPosition
	{
		get { return m_prevPosition; }
	}
	
	/// <summary>
	/// The Set* methods throw when there is no Animator, while the Get* methods return a default.
	/// </summary>
	public void SetAnimTrigger(string paramName)
	{
		if (InitializeAnimator())
		{
			m_anim.SetTrigger(paramName);
		}
		else
			throw new NullReferenceException("Animation controller for " + gameObject.name + " was null");
	}
	
	public void SetAnimFlag(string paramName, bool b)
	{
		if (InitializeAnimator())
		{
			m_anim.SetBool(paramName, b);
		}
		else
			throw new NullReferenceException("Animation controller for " + gameObject.name + " was null");
	}
	
	public bool GetAnimFlag(string paramName)
	{	
		if (!InitializeAnimator())
			return false;
		
		return m_anim.GetBool(paramName);
	}
	
	public void SetAnimFloat(string paramName, float f)
	{
		if (InitializeAnimator())
		{
			m_anim.SetFloat(paramName, f);
		}
		else
			throw new NullReferenceException("Animation controller for " + gameObject.name + " was null");
	}
	
	public float GetAnimFloat(string paramName)
	{	
		if (!InitializeAnimator())
			return 0.0f;
		
		return m_anim.GetFloat(paramName);
	}
	
	public void SetAnimInteger(string paramName, int n)
	{
		if (InitializeAnimator())
		{
			m_anim.SetInteger(paramName, n);
		}
		else
			throw new NullReferenceException("Animation controller for " + gameObject.name + " was null");
	}
	
	public int GetAnimInteger(string paramName)
	{	
		if (!InitializeAnimator())
			return 0;
	
		return m_anim.GetInteger(paramName);
	}
	
	public bool IsAnimParameterControlledByCurve(string param)
	{
		if (!InitializeAnimator())
			return false;
		
		return m_anim.IsParameterControlledByCurve(Animator.StringToHash(param));
	}
	
	public float OverrideAnimSpeed
	{
		get { return m_overrideAnimSpeed; }
		set
		{ 
			m_overrideAnimSpeed = value;
			SetAnimSpeed(m_overrideAnimSpeed);
		}
	}
	
	public void SetAnimSpeed(float speed)
	{
		if (InitializeAnimator())
		{
			// An override other than 1 wins over the requested speed. For example, with override
			// 0.5, SetAnimSpeed(2) sets 0.5; with override 1, the 2 is applied.
			m_anim.speed = (OverrideAnimSpeed == 1.0f) ? speed : OverrideAnimSpeed;
		}
	}
	
	public float GetAnimSpeed()
	{
		if (InitializeAnimator())
		{
			return m_anim.speed;
		}
		return 0;
	}
	
	public int CurrentStateHash
	{
		get { return m_currentAnimState.nameHash; }
	}
	
	public int NextStateHash
	{
		get
		{
			// The transition check is made live on layer 0, while the returned hash comes from the
			// snapshot taken in the last Update.
			if (IsInTransition())
				return m_nextAnimState.nameHash;
			else
				return 0;
		}
	}
	
	public float CurrentStateElapsedPct
	{
		// Like the other timing properties, this reads layer 0's snapshot from the latest Update.
		get { return m_currentAnimState.normalizedTime % 1.0f; }
	}
	
	public float NextStateElapsedPct
	{
		get { return m_nextAnimState.normalizedTime % 1.0f; }
	}
	
	public void ForceAnimationPct(float pct)
	{
		if (InitializeAnimator())
		{
			m_anim.ForceStateNormalizedTime(pct);
		}
	}
	
	public float CurrentStateElapsed
	{
		// Time into the current loop. For example, a 2 s clip at normalized time 1.25 gives 0.5 s
		// here, while CurrentStateTotalElapsed gives 2.5 s.
		get { return CurrentStateElapsedPct * m_currentAnimState.length; }
	}
	
	public float CurrentStateTotalElapsed
	{
		get { return m_currentAnimState.normalizedTime * m_currentAnimState.length; }
	}
	
	public float NextStateTotalElapsed
	{
		get { return m_nextAnimState.normalizedTime * m_nextAnimState.length; }
	}
	
	public virtual Vector3 ReportPosition()
	{
		return transform.position;
	}
}
