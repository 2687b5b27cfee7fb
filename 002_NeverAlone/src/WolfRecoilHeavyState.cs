/*
 * Drives the wolf through a heavy recoil: entry enables recoil rotation and translation and
 * suspends path following, each update applies whichever of the two is still enabled, and
 * animation events toggle them off. Path following resumes on exit.
 */
using UnityEngine;
	
public class WolfRecoilHeavyState : WolfRecoilState
{
	public WolfRecoilHeavyState (GameObject obj) : base (obj) {}
	
	public override void OnEnterTransition ()
	{
		base.OnEnterTransition ();
		
		// Wolf specific enter code in this section		
		m_wolfCtrl.DoRecoilRotation = true;
		m_wolfCtrl.DoRecoilTranslation = true;
		m_wolfCtrl.SetAnimFlag ("RecoilHeavy", false);
		m_wolfCtrl.ResetCumulativeTurn();
	}

	public override void OnEnter ()
	{
		base.OnEnter ();
		
		m_wolfCtrl.FollowPath (false);
	}
	
	public override bool OnUpdate ()
	{
		base.OnUpdate();
		
		if (m_wolfCtrl.DoRecoilRotation)
		{
			m_wolfCtrl.Turn(m_wolfCtrl.m_heavyRecoilRotationPct, true, false, false);
		}
		
		if (m_wolfCtrl.DoRecoilTranslation)
		{			
			m_wolfCtrl.RecoilTranslate ();		
		}

		return true;
	}

	public override void OnExitTransition ()
	{
		base.OnExitTransition ();	
		// Undoes the FollowPath(false) from OnEnter.
		this.m_wolfCtrl.FollowPath (true);
	}
	
	public override void OnAnimationEventFired (string paramName)
	{
		switch (paramName)
		{
		case "RecoilRotation":
			// Both flags start true on entry, so the first event of each name stops that motion,
			// and a repeated event would restart it.
			m_wolfCtrl.DoRecoilRotation = !m_wolfCtrl.DoRecoilRotation;
			if (!m_wolfCtrl.DoRecoilRotation)
			{
				// The turn is finished, so update the facing direction of the wolf AI.
		        m_wolfCtrl.ToggleFacingDirection();
			}
			break;
		case "RecoilTranslation":
			m_wolfCtrl.DoRecoilTranslation = !m_wolfCtrl.DoRecoilTranslation;
			break;
		}	
	}
}
