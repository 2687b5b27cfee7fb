/*
 * Sets the required CameraFrustumAtDepth's focal object to the chosen player's transform. Start
 * tries this at once. If the game state manager or the player is not available yet, it subscribes
 * to PlayersSpawned and retries when the players spawn.
 */
using UnityEngine;

namespace NeverAlone
{
	[RequireComponent(typeof(CameraFrustumAtDepth))]
	public class UsePlayerForCameraFrustrumDepth : MonoBehaviour {

		private CameraFrustumAtDepth m_cameraFrustrumAtDepth;

		public ActorType m_focalPlayer = ActorType.Girl;

		void Awake()
		{
			m_cameraFrustrumAtDepth = GetComponent<CameraFrustumAtDepth>();

		}
		
		void Start () {
		
			if( !MakePlayerFocalObject() )
			{
				GameEventManager.Instance.Subscribe(OnPlayersSpawed, GameEvent.PlayersSpawned);
			}
		}

		void OnDestroy()
		{
			// This unsubscribes in every case, including when Start found the player and never
			// subscribed.
			GameEventManager.Instance.Unsubscribe(OnPlayersSpawed, GameEvent.PlayersSpawned);
		}

		void OnPlayersSpawed(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			MakePlayerFocalObject();
		}

		bool MakePlayerFocalObject()
		{
			if( GameObjectSingleton<GamestateManager>.Instance == null )
			{
				return false;
			}
			
			GameObject player = GameObjectSingleton<GamestateManager>.Instance.GetPlayer(m_focalPlayer);
			
			if( player == null )
			{
				return false;
			}
			
			m_cameraFrustrumAtDepth.focalObject = player.transform;

			return true;
		}
	}
}
