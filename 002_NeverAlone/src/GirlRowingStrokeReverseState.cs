/*
 * Reverse stroke: like the forward stroke, but it passes the inverted IsForwardDirection and false
 * to AddRowingForce.
 */
using UnityEngine;

public class GirlRowingStrokeReverseState : GirlRowingStrokeState {
	public GirlRowingStrokeReverseState(GameObject obj) : base (obj) { }

	public override bool OnUpdate () {
		base.OnUpdate();
		m_girlCtrl.CurrentBoat.AddRowingForce(!m_girlCtrl.IsForwardDirection, false, m_girlCtrl.GetAnimFloat("PaddleStrength"));
		return true;
	}
}
