/*
 * Shared stroke update: checks oar deployment and clears Paddle when interact is released;
 * subclasses then add force.
 */
using UnityEngine;

public class GirlRowingStrokeState : GirlAnimState {
	public GirlRowingStrokeState(GameObject obj) : base (obj) { }
	
	public override bool OnUpdate () {
		m_girlCtrl.CheckOarDeployment();
		if(!m_girlCtrl.InputProxy.IsInteractHeld()){
			m_girlCtrl.SetAnimFlag("Paddle", false);
		}

		return true;
	}
}
