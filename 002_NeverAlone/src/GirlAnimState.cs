/*
 * Animation states for the girl character, each reacting to enter, update, exit and
 * animation-event hooks by changing flags and carry or hold state on her GirlAnimController. Most
 * states clear the animator flag that triggered them as their transition begins. Named animation
 * events then switch controller state at a chosen frame of the clip. The knockback state builds on
 * the shared character knockback state instead, and first ends any grappling or climbing.
 */
using UnityEngine;


/// <summary>
/// Base of the girl's animation states; it finds her controller.
/// </summary>
public class GirlAnimState : AnimState
{
	protected GirlAnimController m_girlCtrl;

	public GirlAnimState(GameObject obj) : base(obj)
	{
		// GetComponent returns null when the object has no GirlAnimController, and the subclasses
		// dereference m_girlCtrl without checking, so the object must carry one.
		m_girlCtrl = obj.GetComponent<GirlAnimController>();
	}
}

public class GirlPickUpState : GirlAnimState
{
	public GirlPickUpState(GameObject obj) : base(obj) {}

	public override void OnEnterTransition()
	{
		base.OnEnterTransition();

		m_girlCtrl.SetAnimFlag("PickUp", false);
	}

	public override void OnAnimationEventFired(string paramName)
	{
		switch(paramName)
		{
		case "ShouldCarry":
			// Carrying begins at the clip's "ShouldCarry" event rather than on enter;
			// GirlPutDownState clears it on the event of the same name.
			m_girlCtrl.IsCarrying = true;
			break;
		default:
			break;
		}
	}
}

public class GirlPutDownState : GirlAnimState
{
	public GirlPutDownState(GameObject obj) : base(obj) {}

	public override void OnEnterTransition()
	{
		base.OnEnterTransition();

		m_girlCtrl.SetAnimFlag("PutDown", false);
		// Marks the carried character as Dropped for the lift-and-carry logic.
		m_girlCtrl.LiftCarryEventType = LiftCarryBehavior.EventType.Dropped;
	}

	public override bool OnUpdate()
	{
		base.OnUpdate();

		// necessary to reenable collision during transition
		m_girlCtrl.DoCarryCharacterCollision();

		return true;
	}

	public override void OnExit()
	{
		base.OnExit();

		// Exit also clears "LedgeBrink", a flag this state never sets itself.
		m_girlCtrl.SetAnimFlag("LedgeBrink", false);
	}

	public override void OnAnimationEventFired(string paramName)
	{
		switch(paramName)
		{
		case "ShouldCarry":
			m_girlCtrl.IsCarrying = false;
			break;
		default:
			break;
		}
	}
}

public class GirlLightLampState : GirlAnimState
{
	public GirlLightLampState(GameObject obj) : base(obj) {}

	public override void OnEnterTransition()
	{
		base.OnEnterTransition();

		// necessary to prevent re-trigger
		m_girlCtrl.SetAnimFlag("LightLamp", false);
	}

	public override bool OnUpdate()
	{
		base.OnUpdate();
		m_girlCtrl.FollowPath(false);

		return true;
	}

	public override void OnAnimationEventFired(string paramName)
	{
		switch(paramName)
		{
		case "Ignition":
			// Unity object truthiness skips this when no interactive object is set or it has been
			// destroyed; SendMessage invokes OnIgnite on that object's components.
			if(m_girlCtrl.CurrentInteractiveObject)
			{
				m_girlCtrl.CurrentInteractiveObject.SendMessage("OnIgnite");
			}
			break;
		default:
			break;
		}
	}
}

public class GirlStowState : GirlAnimState
{
	public GirlStowState(GameObject obj) : base(obj) {}

	public override void OnEnterTransition()
	{
		base.OnEnterTransition();

		m_girlCtrl.SetAnimFlag("Stow", false);
	}

	public override void OnEnter()
	{
		base.OnEnter();

		m_girlCtrl.AdjustCharacterCollider(false, true, true, false);
	}

	public override void OnAnimationEventFired(string paramName)
	{
		switch(paramName)
		{
		case "StowGrab":
			// Holding is switched on and off by a "StowGrab" and "StowRelease" pair of events in
			// the stow clip.
			m_girlCtrl.IsHoldingObject = true;
			break;
		case "StowRelease":
			m_girlCtrl.IsHoldingObject = false;
			break;
		default:
			break;
		}
	}
}

public class GirlKnockbackState : CharacterKnockbackState
{
	protected GirlAnimController m_girlCtrl = null;

	public GirlKnockbackState(GameObject obj) : base(obj) 
	{
		// The as-cast gives null if the base's controller is not a GirlAnimController.
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	public override void OnEnterTransition()
	{
		base.OnEnterTransition();

		// grappling
		BolaAttack bola = m_girlCtrl.GetComponent<BolaAttack>();
		if(bola)
		{
			m_girlCtrl.SetAnimFlag("BolaDeploy", false);
			m_girlCtrl.BolaAimMode = false;
			bola.CleanUp();
		}

		// climbing
		m_girlCtrl.CleanUpLadder(false);
		m_girlCtrl.CleanUpRope(false);

		m_girlCtrl.ShouldAdjustQuadrupedRotation = true;
	}

	public override bool OnUpdate()
	{
		base.OnUpdate();

		// Rotation adjustment only runs after the blend into knockback has finished.
		if(!m_inTransition)
		{
			m_girlCtrl.AdjustQuadrupedRotation();
		}

		return true;
	}

	public override void OnExitTransition()
	{
		base.OnExitTransition();

		// no longer overriding the current quadruped rotation
		m_girlCtrl.QuadrupedRotationInProgress = false;
		m_girlCtrl.ShouldAdjustQuadrupedRotation = false;
	}

	public override void OnAnimationEventFired(string paramName)
	{
		// The base handles the event first; "KnockbackRagdoll" adds nothing girl-specific.
		base.OnAnimationEventFired(paramName);

		switch(paramName)
		{
		case "KnockbackRagdoll":
			break;
		default:
			break;
		}
	}
}
