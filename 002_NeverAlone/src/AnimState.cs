/*
 * Base behaviour for one Animator state. A state machine calls the virtual enter, update and exit
 * hooks, and the protected Do* helpers keep the three flags in step. An override that skips the
 * base call leaves the flags unchanged.
 */
using UnityEngine;

public class AnimState
{
	protected GameObject m_target;
	protected bool m_inTransition;
	protected bool m_isActive;
	protected bool m_hasEntered;
	
	public AnimState() { }
	
	public AnimState(GameObject obj)
	{
		m_target = obj;
	}
	
	public virtual void OnEnterTransition()
	{
		DoEnterTransition();
	}
	
	public virtual void OnEnter()
	{
		DoEnter();
	}
	
	public virtual bool OnUpdate()
	{
		DoUpdate();
		return true;
	}
	
	public virtual void OnFixedUpdate() { }
	
	public virtual void OnExitTransition()
	{
		DoExitTransition();
	}
	
	public virtual void OnExit()
	{
		DoExit();
	}
	
	public virtual void OnAnimationEventFired(string paramName) {}
	public virtual void OnCapsuleHit(ActorControllerHit hit) {}
	public virtual void OnCapsuleIntersection() {}
	public virtual void OnCameraExtentsReached(PlayerExtentsArgs args) {}

	protected void DoEnterTransition()
	{
		m_hasEntered = true;
		m_inTransition = true;
		m_isActive = false;	
	}
	
	protected void DoEnter()
	{
		m_inTransition = false;
		m_isActive = true;
	}
	
	/// <summary>
	/// If OnUpdate runs before any enter transition has happened, both enter hooks run first, so
	/// the state still ends up active.
	/// </summary>
	protected void DoUpdate()
	{
		if (!m_hasEntered)
		{
			OnEnterTransition();
			OnEnter();
		}
	}
	
	protected void DoExitTransition()
	{
		m_inTransition = true;
	}
	
	protected void DoExit()
	{
		m_isActive = false;
		m_hasEntered = false;
	}
}
