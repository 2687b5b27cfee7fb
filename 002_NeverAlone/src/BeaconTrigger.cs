using UnityEngine;

/// <summary>
/// Shows green while an accepted actor is inside and red otherwise.
/// </summary>
public class BeaconTrigger : TriggerBase
{
	protected override void Start()
	{
		m_trackActors = true;
		base.Start();
	}

	public bool GreenLight
	{
		get { return m_actorsInside != null && m_actorsInside.Count > 0; }
	}
}
