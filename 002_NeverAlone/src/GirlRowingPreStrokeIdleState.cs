/*
 * Idle state before a stroke; each update checks oar deployment and sets Paddle while interact is
 * held, but only when a boat is assigned.
 */
using UnityEngine;

public class GirlRowingPreStrokeIdleState : GirlAnimState {
	public GirlRowingPreStrokeIdleState(GameObject obj) : base (obj) { }
	
	public override bool OnUpdate () {
		m_girlCtrl.CheckOarDeployment();
		
		if(m_girlCtrl.CurrentBoat != null && m_girlCtrl.InputProxy.IsInteractHeld()){
			m_girlCtrl.SetAnimFlag("Paddle", true);
		}

		return true;
	}
}
