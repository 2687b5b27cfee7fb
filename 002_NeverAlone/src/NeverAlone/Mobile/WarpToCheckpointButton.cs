/*
 * One row of the checkpoint warp menu: InitWith stores the menu and checkpoint and shows the
 * checkpoint's name. A click hands that checkpoint back to the menu, which teleports the players
 * and closes itself.
 */
using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	[RequireComponent( typeof( UIButton ) )]
	public class WarpToCheckpointButton : MonoBehaviour
	{
		public UILabel m_label;
	
		private Checkpoint checkpoint { get; set; }
		private WarpToCheckpointMenuMobile menu { get; set; }

		public void InitWith( WarpToCheckpointMenuMobile menu, Checkpoint c )
		{
			this.menu = menu;

			checkpoint = c;
			m_label.text = c.name;
		}

		void OnClick()
		{
			// A click before InitWith has set a checkpoint only logs an error.
			if( checkpoint == null )
			{
				Debug.LogError( "["+Time.frameCount+"] "+GetType() + "[" + name + "]::OnClick no checkpoint set" );
				return;
			}
			menu.OnCheckpointClicked( checkpoint );
		}
	}
}
