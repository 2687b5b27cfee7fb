using UnityEngine;

/// <summary>
/// Only the first collider that passes the base trigger's actor filter advances the zone; the
/// actor's identity is not checked here.
/// </summary>
public class ZoneConnector : TriggerBase	// main purpose of class is as TriggerTarget (and to make for easy identification of ZoneConnectors in map)
{
	protected override void OnTriggerEnter( Collider other )
	{
		base.OnTriggerEnter(other);
		if(m_skippedActor)
			return;

		ZoneManager zm = Game.Acquire<ZoneManager>();
		if( zm != null )
		{
			zm.LoadNextZone();// hard-coded ... t's assumed that only the player can enter a zone transition/connector
		}
	}
}
