using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// Abstract class to disable gameObjects
	public abstract class RenderingFix_DisableGameObject : SceneChange
	{
		
		// Is the change done - object not active
		public override bool isDone
		{
			get
			{
				// Counts as done only when this object itself is inactive. A parent's active state
				// is ignored.
				return gameObject.activeSelf == false;
			}
		}

		protected override void ApplyDoChange()
		{
			gameObject.SetActive( false );
		}

		protected override void ApplyUndoChange()
		{
			gameObject.SetActive( true );
		}
	}
}
