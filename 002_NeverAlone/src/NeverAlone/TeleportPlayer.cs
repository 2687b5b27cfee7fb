using UnityEngine;

namespace NeverAlone
{
	/// <summary>
	/// Teleport players to specified marker.
	/// </summary>
	public class TeleportPlayer
	{
		public static void TeleportPlayersToMarker(Transform marker)
		{
			// The zone holding the marker is activated before the characters are moved there.
			ZoneAreaManager mgr = Object.FindObjectOfType<ZoneAreaManager>();
			if (mgr != null)
				mgr.EnsureContainingZoneActiveFor(marker, 3.0f);
			
			// Either character may be absent. Null entries are skipped by the check below.
			GameObject[] playerList = new GameObject[2]{PlayerManager.GetPlayer(ActorType.Girl), PlayerManager.GetPlayer(ActorType.Companion)};
			
			foreach (GameObject player in playerList)
	        {
	            // check we have a marker to cap to and a player to cap to location
	            if( player && marker )
	            {
	                // move the player just above the marker
	                Vector3 playerPos = marker.position;
	                // Placed 2 units above the marker rather than at it.
	                playerPos.y += 2.0f;
	                player.transform.position = playerPos;
	
	                // for force resolution objects, this prevents them carrying forward unwanted momentum
	                VelocityAggregate velocity = player.GetComponent<VelocityAggregate>();
	                if( velocity != null )
	                    velocity.ClearVelocity();
				
	                CharacterAnimBase charAnim = player.GetComponent<CharacterAnimBase>();
	                if( charAnim != null )
	                {
	                        // Trajectory and fall state are reset so the move is not carried on as
	                        // a fall.
	                        charAnim.TrajectoryVelocityX = charAnim.TrajectoryVelocityY = 0.0f;
	                        charAnim.ResetFallDetection();
	                }
	            }
			}
		}
	}
}
