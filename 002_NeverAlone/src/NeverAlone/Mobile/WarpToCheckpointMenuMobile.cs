using UnityEngine;
using System.Collections.Generic;

namespace NeverAlone.Mobile
{
	public class WarpToCheckpointMenuMobile : MenuPanel
	{
		public WarpToCheckpointButton	m_buttonPrefab;
		public UIGrid					m_grid;

		public override void SetupMenu( bool top )
		{
			SaveLoadManager saveLoad = Game.AcquireComponent<SaveLoadManager>();
			List<Checkpoint> markers = saveLoad.GetOrderedCheckpoints();
			// The rows made at an earlier opening stay; only the missing ones are added.
			for( int i=m_grid.transform.childCount; i < markers.Count; i++ )
			{
				WarpToCheckpointButton newItem = UnityEngine.Object.Instantiate( m_buttonPrefab ) as WarpToCheckpointButton;
				// A two-digit index keeps names in order up to 100 checkpoints. From 100 on, for
				// example CHECKPOINT_100, names sort out of order.
				newItem.name = "CHECKPOINT_"+i.ToString("D2");
				newItem.InitWith( this, markers[i] );
				newItem.transform.SetParent( m_grid.transform );
				newItem.transform.localScale = Vector3.one;
			}

			m_grid.gameObject.SetActive( true );			
			m_grid.Reposition();
		}

		public void OnCheckpointClicked( Checkpoint c )
		{
			// The grid is hidden before teleporting, so the list is not visible while the game
			// resumes.
			m_grid.gameObject.SetActive( false );

			TeleportPlayer.TeleportPlayersToMarker( c.transform );

			// Pops back to the main menu and then unpauses, so play continues from the new
			// checkpoint.
			PopMenu(true); // make sure we are back at the main menu
			Game.AcquireComponent<UIManager>().Unpause();
		}
	}
}
