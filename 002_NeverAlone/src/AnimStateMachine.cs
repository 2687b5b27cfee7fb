/*
 * Maps Animator state name hashes on one layer to AnimState objects. Each frame it compares the
 * Animator's current and next states with the hashes it remembers, calls the matching enter, exit
 * and update hooks, and raises BasicAnimation.AnimStateChanged. Update must run every frame to
 * keep the remembered hashes in step; the event forwarders read those hashes, while FixedUpdate
 * queries the Animator directly. States are registered with AddState, and hashes with no
 * registered state are skipped without error.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimStateMachine
{
	private Dictionary<int, AnimState> m_animStates = new Dictionary<int, AnimState>();
	private BasicAnimation m_basicAnim;
	private Animator m_anim;
	private int m_layerIndex;
	/// <summary>
	/// Hash of the state last treated as current; 0 until the first one is recorded.
	/// </summary>
	private int m_currentAnimHash;
	/// <summary>
	/// Target hash seen during the last transition frame; reset to 0 once the transition has been
	/// closed.
	/// </summary>
	private int m_nextAnimHash;
	/// <summary>
	/// True from the start of an enter transition until the end-of-transition branch clears it.
	/// </summary>
	private bool m_transitioning;
	/// <summary>
	/// Set after any OnEnter, so a later direct state switch can still close the previous state.
	/// </summary>
	private bool m_enterCalled;
	/// <summary>
	/// False only during the first Update call.
	/// </summary>
	private bool m_initialized;
	
	public AnimStateMachine(GameObject obj, int layer)
	{
		m_anim = obj.GetComponent<Animator>();
		m_basicAnim = obj.GetComponent<BasicAnimation>();
		// Without an Animator every method that checks m_anim returns early, so the layer index is
		// never needed.
		if (m_anim == null)
		{
			return;
		}
		
		m_layerIndex = layer;
	}
	
	public bool HasStates { get { return m_animStates.Count > 0; } }
	
	/// <summary>
	/// Returns the registered state's type name, or "None" when there is no Animator, no states, or
	/// no match.
	/// </summary>
	public string GetCurrentAnimationName()
	{
		if (m_anim == null || !HasStates)
		{
			return "None";
		}
		
		AnimState state = null;
		AnimatorStateInfo curStateInfo = m_anim.GetCurrentAnimatorStateInfo(m_layerIndex);
		if (m_animStates.TryGetValue(curStateInfo.nameHash, out state))
		{
			return state.GetType().ToString();
		}
		return "None";
	}
	
	public string GetNextAnimationName()
	{
		if (m_anim == null || !HasStates || !m_anim.IsInTransition(m_layerIndex))
		{
			return "None";
		}
		
		AnimState state = null;
		AnimatorStateInfo nextStateInfo = m_anim.GetNextAnimatorStateInfo(m_layerIndex);
		if (m_animStates.TryGetValue(nextStateInfo.nameHash, out state))
		{
			return state.GetType().ToString();
		}
		return "None";
	}
	
	/// <summary>
	/// Works in three phases: starting or retargeting a transition, closing a finished one, and
	/// entering a newly settled state. After that it updates the current state and any transition
	/// target.
	/// </summary>
	public void Update()
	{
		if (m_anim == null || !HasStates)
		{
			return;
		}
		
		AnimState curState = null;
		AnimState nextState = null;
		
		AnimatorStateInfo curStateInfo = m_anim.GetCurrentAnimatorStateInfo(m_layerIndex);
		m_animStates.TryGetValue(curStateInfo.nameHash, out curState);
		
		if (m_anim.IsInTransition(m_layerIndex))
		{
			// On the very first frame, if the Animator is already blending, the source state is
			// recorded as current so its OnExit can run when the blend ends.
			if (!m_initialized && m_currentAnimHash == 0 && curStateInfo.nameHash != 0)
			{
				m_currentAnimHash = curStateInfo.nameHash;
			}
			
			AnimatorStateInfo nextStateInfo = m_anim.GetNextAnimatorStateInfo(m_layerIndex);
			if (m_animStates.TryGetValue(nextStateInfo.nameHash, out nextState))
			{
				// Hooks run only on the first frame of a transition, or when the target changes
				// mid-transition.
				if (m_nextAnimHash != nextStateInfo.nameHash)
				{
					AnimState state;
					// A previous target that received its enter transition but will now never be
					// entered is exited first.
					if (m_transitioning && m_animStates.TryGetValue(m_nextAnimHash, out state))
					{
						state.OnExit();
					}
					
					m_transitioning = true;
					if (curState != null)
					{
						curState.OnExitTransition();
					}
					if (m_basicAnim != null && m_basicAnim.AnimStateChanged != null)
					{
						m_basicAnim.AnimStateChanged(m_basicAnim, new AnimStateArgs(curStateInfo.nameHash, nextStateInfo.nameHash, AnimStateChangeType.ExitTransition));
					}
					
					nextState.OnEnterTransition();
					if (m_basicAnim != null && m_basicAnim.AnimStateChanged != null)
					{
						m_basicAnim.AnimStateChanged(m_basicAnim, new AnimStateArgs(nextStateInfo.nameHash, curStateInfo.nameHash, AnimStateChangeType.EnterTransition));
					}
				}
			}
			// Recorded even when the target has no registered state, so the end-of-transition
			// branch still notices the change.
			m_nextAnimHash = nextStateInfo.nameHash;
		}
		// Next state is none
		else if (m_nextAnimHash != 0 && m_nextAnimHash != m_currentAnimHash)
		{
			AnimState state;
			if(m_animStates.TryGetValue(m_currentAnimHash, out state))
			{
				state.OnExit();
				m_enterCalled = false;
				m_transitioning = false;
				if (m_basicAnim != null && m_basicAnim.AnimStateChanged != null)
				{
					m_basicAnim.AnimStateChanged(m_basicAnim, new AnimStateArgs(m_currentAnimHash, curStateInfo.nameHash, AnimStateChangeType.Exit));
				}
			}
			m_nextAnimHash = 0;
		}
		
		// Once the Animator has settled in a state other than the recorded one, that state's
		// OnEnter is called.
		if (!m_anim.IsInTransition(m_layerIndex) && m_currentAnimHash != curStateInfo.nameHash)
		{
			if (m_animStates.TryGetValue(curStateInfo.nameHash, out curState))
			{
				curState.OnEnter();
				if (m_basicAnim != null && m_basicAnim.AnimStateChanged != null)
				{
					m_basicAnim.AnimStateChanged(m_basicAnim, new AnimStateArgs(curStateInfo.nameHash, m_currentAnimHash, AnimStateChangeType.Enter));
				}
				
				AnimState state;
				// m_enterCalled is still true only when the previous state was left without
				// passing through the exit branch above, for example on an instant switch. In that
				// case its exit hooks run here.
				if (m_enterCalled && m_animStates.TryGetValue(m_currentAnimHash, out state))
				{
					state.OnExitTransition();
					state.OnExit();
				}
				
				m_enterCalled = true;
			}
			// Updated even for unregistered states, so the same change is not reprocessed every
			// frame.
			m_currentAnimHash = curStateInfo.nameHash;
		}
		
		// Update states (if changed in this run)
		if (m_animStates.TryGetValue(m_currentAnimHash, out curState))
		{
			curState.OnUpdate();
		}
		// While blending, the target also gets OnUpdate, so both sides of a transition update in
		// the same frame.
		if (m_anim.IsInTransition(m_layerIndex) && m_animStates.TryGetValue(m_nextAnimHash, out nextState))
		{
			nextState.OnUpdate();
		}
		
		if (!m_initialized)
		{
			m_initialized = true;
		}
	}
	
	/// <summary>
	/// Unlike Update, this reads the current and next states straight from the Animator and changes
	/// no remembered hashes.
	/// </summary>
	public void FixedUpdate()
	{
		if (m_anim == null || !HasStates)
		{
			return;
		}
		
		AnimState curState, nextState;
		AnimatorStateInfo curStateInfo = m_anim.GetCurrentAnimatorStateInfo(m_layerIndex);
		if (m_animStates.TryGetValue(curStateInfo.nameHash, out curState))
		{
			curState.OnFixedUpdate();
		}
		
		if (m_anim.IsInTransition(m_layerIndex))
		{
			AnimatorStateInfo nextStateInfo = m_anim.GetNextAnimatorStateInfo(m_layerIndex);
			if (m_animStates.TryGetValue(nextStateInfo.nameHash, out nextState))
			{
				nextState.OnFixedUpdate();
			}
		}
	}

	/// <summary>
	/// Dictionary.Add throws if the hash is already registered.
	/// </summary>
	public void AddState(int hash, AnimState state)
	{
		m_animStates.Add(hash, state);
	}
	
	/// <summary>
	/// Sent to the remembered current state and, during a transition, also to the remembered
	/// target; the next three handlers follow the same pattern.
	/// </summary>
	public void OnAnimationEventFired(string paramName)
	{
		if (m_anim == null)
		{
			return;
		}
		
		AnimState curState;
		if (m_animStates.TryGetValue(m_currentAnimHash, out curState))
		{
			curState.OnAnimationEventFired(paramName);
		}
		
		AnimState nextState;
		if (m_anim.IsInTransition(m_layerIndex) && m_animStates.TryGetValue(m_nextAnimHash, out nextState))
		{
			nextState.OnAnimationEventFired(paramName);
		}
	}
	
	public void OnCameraExtentsReached(PlayerExtentsArgs args)
	{
		if (m_anim == null)
		{
			return;
		}
		
		AnimState curState;
		if (m_animStates.TryGetValue(m_currentAnimHash, out curState))
		{
			curState.OnCameraExtentsReached(args);
		}
		
		AnimState nextState;
		if (m_anim.IsInTransition(m_layerIndex) && m_animStates.TryGetValue(m_nextAnimHash, out nextState))
		{
			nextState.OnCameraExtentsReached(args);
		}
	}
	
	/// <summary>
	/// Returns early without an Animator, like the handlers above.
	/// </summary>
	public void OnCapsuleHit(ActorControllerHit hit)
	{
		if (m_anim == null)
		{
			return;
		}
		
		AnimState curState;
		if (m_animStates.TryGetValue(m_currentAnimHash, out curState))
		{
			curState.OnCapsuleHit(hit);
		}

		AnimState nextState;
		if (m_anim.IsInTransition(m_layerIndex) && m_animStates.TryGetValue(m_nextAnimHash, out nextState))
		{
			nextState.OnCapsuleHit(hit);
		}
	}
	
	public void OnCapsuleIntersection()
	{
		if (m_anim == null)
		{
			return;
		}
		
		AnimState curState;
		if (m_animStates.TryGetValue(m_currentAnimHash, out curState))
		{
			curState.OnCapsuleIntersection();
		}
		
		AnimState nextState;
		if (m_anim.IsInTransition(m_layerIndex) && m_animStates.TryGetValue(m_nextAnimHash, out nextState))
		{
			nextState.OnCapsuleIntersection();
		}
	}
}
