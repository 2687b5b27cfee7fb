/*
 * Animation state that stops path following while active, flips facing on every second "ToolTurn"
 * animation event, and resumes path following on exit.
 */
using UnityEngine;

public class BlizzardManToolState : BlizzardManAnimState
{
		public BlizzardManToolState (GameObject obj): base(obj) {}

		public override void OnEnterTransition ()
		{
				base.OnEnterTransition ();
				m_bmCtrl.DoToolTurn = false;
				m_bmCtrl.FollowPath (false);
		}
    
		public override void OnAnimationEventFired (string paramName)
		{
				switch (paramName) {
				case "ToolTurn":
						// DoToolTurn starts false on entry, so the first event sets it true and
						// the second sets it false and toggles facing.
						m_bmCtrl.DoToolTurn = !m_bmCtrl.DoToolTurn;
						if (!m_bmCtrl.DoToolTurn) {
								m_bmCtrl.ToggleFacingDirection ();
						}
						break;
				}

		}

		public override void OnExit ()
		{
				base.OnExit ();
				m_bmCtrl.FollowPath (true);
		}
}
