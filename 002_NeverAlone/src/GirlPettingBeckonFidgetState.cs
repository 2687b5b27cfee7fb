/*
 * Beckon fidget state that, after its exit work, reports petting through the controller's
 * PettingOccurred event, passing a null first argument and true.
 */
using UnityEngine;

public class GirlPettingBeckonFidgetState : CharacterFidgetState {
	protected GirlAnimController	m_girlCtrl;

	public GirlPettingBeckonFidgetState(GameObject obj) : base(obj) {
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	public override void OnExit () {
		DoExit();
		if(m_girlCtrl.PettingOccurred != null) {
			m_girlCtrl.PettingOccurred(m_girlCtrl, new InteractionArgs(null, true));
		}
	}
}
