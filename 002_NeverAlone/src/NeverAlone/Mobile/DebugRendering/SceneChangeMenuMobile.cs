/*
 * Debug menu panel that rebuilds its list each time it is set up: it destroys the old rows,
 * reloads the model so objects in newly loaded scenes are found, and adds one SceneChangeMenuItem
 * per block before repositioning the grid.
 */
using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	public class SceneChangeMenuMobile : MenuPanel
	{
		public SceneChangeMenuItem m_itemPrefab;
		public UIGrid			   m_grid;

		SceneChangeModel		   m_model = new SceneChangeModel();

		public override void SetupMenu( bool top )
		{
			Build();
		}

		void DestroyAllItems()
		{
  			// The loop runs backwards because detaching a child shifts the indices of the children
  			// after it.
  			for( int i=m_grid.transform.childCount-1; i >= 0; i-- )
			{
				Transform child = m_grid.transform.GetChild(i);
				// Destroy only takes effect at the end of the frame, so detaching first keeps
				// Reposition from laying out rows that are about to disappear.
				child.parent = null;
				UnityEngine.Object.Destroy( child.gameObject );
			}
			m_grid.Reposition();
		}

		void Build()
		{
			DestroyAllItems();

			m_model.Load();
			foreach( SceneChangeBlock sceneChange in m_model.sceneChanges )
			{
				AddItem( sceneChange );
			}

			m_grid.gameObject.SetActive( true );
			m_grid.Reposition();
		}

		SceneChangeMenuItem AddItem( SceneChangeBlock sceneChange )
		{
			SceneChangeMenuItem newItem = UnityEngine.Object.Instantiate( m_itemPrefab ) as SceneChangeMenuItem;
			newItem.InitWith( sceneChange );
			// SetParent keeps the world transform, so the local scale, position and rotation are
			// reset next, and the layer is copied because parenting does not change it.
			newItem.transform.SetParent( m_grid.transform );
			newItem.transform.localScale = Vector3.one;
			newItem.transform.localPosition = Vector3.zero;
			newItem.transform.localRotation = Quaternion.identity;
			newItem.gameObject.layer = m_grid.gameObject.layer;

			return newItem;
		}

		protected override void SetFonts()
		{
		}
	}
}
