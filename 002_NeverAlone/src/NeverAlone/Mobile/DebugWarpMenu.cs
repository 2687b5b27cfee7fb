/*
 * Pressing the 1 key warps the players to the checkpoint at index 10 of the ordered list, so that
 * list needs at least eleven entries.
 */
using UnityEngine;
using MIVIRO;
using System.Collections.Generic;

namespace NeverAlone.Mobile
{
	public class DebugWarpMenu : MonoBehaviour
	{
		// Update is called once per frame
		void Update ()
		{
			SaveLoadManager saveLoad = Game.AcquireComponent<SaveLoadManager>();
			List<Checkpoint> markers = saveLoad.GetOrderedCheckpoints();
			if( Input.GetKeyDown(KeyCode.Alpha1) )
			{
				TeleportPlayer.TeleportPlayersToMarker( markers[10].transform );
			}
		}
	}
}
