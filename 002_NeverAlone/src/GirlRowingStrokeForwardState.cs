/*
 * Forward stroke: runs the shared stroke update, then pushes the current boat using the animator's
 * PaddleStrength value.
 */
using UnityEngine;

public class GirlRowingStrokeForwardState : GirlRowingStrokeState {
	public GirlRowingStrokeForwardState(GameObject obj) : base (obj) { }
	
	public override bool OnUpdate () {
		base.OnUpdate();
		// Requires CurrentBoat to be non-null while this state updates.
		m_girlCtrl.CurrentBoat.AddRowingForce(m_girlCtrl.IsForwardDirection, true, m_girlCtrl.GetAnimFloat("PaddleStrength"));
		return true;
	}
}
