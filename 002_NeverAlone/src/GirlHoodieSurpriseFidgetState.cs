/*
 * Fidget state for the surprise animation that clears the FidgetSurprise flag once its enter
 * transition has run.
 */
using UnityEngine;

public class GirlHoodieSurpriseFidgetState : CharacterFidgetState {
	protected GirlAnimController	m_girlCtrl;

	public GirlHoodieSurpriseFidgetState(GameObject obj) : base(obj) {
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	public override void OnEnterTransition () {
		DoEnterTransition();
		m_girlCtrl.SetAnimFlag("FidgetSurprise", false);
	}
}
