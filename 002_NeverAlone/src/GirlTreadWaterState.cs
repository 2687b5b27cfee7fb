/*
 * Tread water state for the girl. On entry it stops underwater breathing and fires
 * ActorCanBolaUpdated for her object, so listeners can recheck bola use.
 */
using UnityEngine;

public class GirlTreadWaterState : CharacterTreadWaterState {
	protected GirlAnimController	m_girlCtrl;

	public GirlTreadWaterState(GameObject obj) : base(obj) {
		m_girlCtrl = m_animCtrl as GirlAnimController;
	}

	public override void OnEnter () {
		base.OnEnter();
		m_girlCtrl.StopUnderwaterBreathing();
		GameEventManager.Instance.FireEvent(GameEvent.ActorCanBolaUpdated, m_girlCtrl.gameObject, null);
	}
}
