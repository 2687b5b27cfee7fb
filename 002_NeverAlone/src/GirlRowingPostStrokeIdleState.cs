/*
 * Idle state after a stroke; each update checks oar deployment and clears Paddle once interact is
 * no longer held.
 */
using UnityEngine;

public class GirlRowingPostStrokeIdleState : GirlAnimState {
	public GirlRowingPostStrokeIdleState(GameObject obj) : base (obj) { }
	
	public override bool OnUpdate () {
		m_girlCtrl.CheckOarDeployment();
		if(!m_girlCtrl.InputProxy.IsInteractHeld()){
			m_girlCtrl.SetAnimFlag("Paddle", false);
		}

		return true;
	}
}
