/*
 * Boat paddling state; it keeps all the behavior of its girl animation base.
 */
using UnityEngine;

public class GirlBoatingPaddleState : GirlAnimState {
	public GirlBoatingPaddleState(GameObject obj) : base (obj) { }
}
