/*
 * Rowing idle state: on each update a special request clears HoldingOar, then the controller
 * checks oar deployment.
 */
using UnityEngine;

public class GirlRowingIdleState : GirlAnimState {
	public GirlRowingIdleState(GameObject obj) : base (obj) { }
	
	public override bool OnUpdate () {
		// Special requests are ignored during transitions, so the flag only drops from a settled
		// idle.
		if(!m_inTransition && m_girlCtrl.InputProxy.IsSpecialRequested()){
			m_girlCtrl.SetAnimFlag("HoldingOar", false);
		}

		m_girlCtrl.CheckOarDeployment();
		return true;
	}
}
