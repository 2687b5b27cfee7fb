/*
 * Return phase of a stroke, which only checks oar deployment on each update.
 */
using UnityEngine;

public class GirlRowingReturnState : GirlAnimState {
	public GirlRowingReturnState(GameObject obj) : base (obj) { }
	
	public override bool OnUpdate () {		
		m_girlCtrl.CheckOarDeployment();
		return true;
	}
}
