/*
 * Petting fidget state that clears the Pet animation flag once its enter transition has run, so
 * the request is consumed.
 */
using UnityEngine;

public class GirlPettingFidgetState : CharacterFidgetState {
	protected GirlAnimController	m_girlCtrl;

	public GirlPettingFidgetState(GameObject obj) : base(obj) {
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	public override void OnEnterTransition () {
		DoEnterTransition();
		m_girlCtrl.SetAnimFlag("Pet", false);
	}
}
