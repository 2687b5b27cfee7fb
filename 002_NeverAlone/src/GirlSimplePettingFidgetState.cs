/*
 * Simple petting fidget state that brackets its animation with SimplePettingOccurred events. True
 * is sent when the enter transition starts and false when the exit transition runs, each after the
 * base work.
 */
using UnityEngine;

public class GirlSimplePettingFidgetState : CharacterFidgetState {
	protected GirlAnimController	m_girlCtrl;

	public GirlSimplePettingFidgetState(GameObject obj) : base(obj) {
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	public override void OnEnterTransition () {
		base.OnEnterTransition();
		if(m_girlCtrl.SimplePettingOccurred != null) {
			m_girlCtrl.SimplePettingOccurred(m_girlCtrl, new InteractionArgs(null, true));
		}
	}

	public override void OnExitTransition () {
		base.OnExitTransition();
		// The false flag lets listeners pair this call with the earlier true notification.
		if(m_girlCtrl.SimplePettingOccurred != null) {
			m_girlCtrl.SimplePettingOccurred(m_girlCtrl, new InteractionArgs(null, false));
		}
	}
}
