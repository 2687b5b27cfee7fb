/*
 * Quadruped animation state that clears the Howl flag on entry and raises the global WolfHowl
 * event when the animation fires HowlSound.
 */
using UnityEngine;
using KK.RestPacket;



public class QuadrupedHowlState : QuadrupedAnimState
{


	public QuadrupedHowlState(GameObject obj) : base(obj)
	{
	}



	public override void OnEnterTransition()
	{
		base.OnEnterTransition();
		m_quadrupedCtrl.SetAnimFlag("Howl",false);
	}



	public override void OnAnimationEventFired(string paramName)
	{
		// Any other animation event name is ignored.
		switch(paramName)
		{
			case "HowlSound":
				GameEventManager.Instance.FireEvent(GameEvent.WolfHowl,null,GameEventManager.DefaultGameEventArgs);
				break;
		}
	}
}
