/*
 * Waiting fidget state that, on entry, raises the girl controller's SupriseRequestOccurred event
 * with empty event args.
 */
using UnityEngine;

public class GirlHoodieWaitingFidgetState : CharacterFidgetState {
	protected GirlAnimController	m_girlCtrl;

	public GirlHoodieWaitingFidgetState(GameObject obj) : base(obj) {
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	public override void OnEnter () {
		base.OnEnter();
		// The null check skips the raise when no handler is subscribed.
		if(m_girlCtrl.SupriseRequestOccurred != null) {
			m_girlCtrl.SupriseRequestOccurred(m_girlCtrl, new GameEventArgs());
		}
	}

	public override void OnExit () {
		DoExit();
	}
}
