using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// Abstract class to move objects off of the transparentfx layer
	public abstract class RenderingFix_MoveFromTransparentFXToDefault : SceneChange
	{
		
		// Is the change done - move from transparentFX to Default
		private static int TRANSPARENT_FX_LAYER = -1;
		public override bool isDone
		{
			get
			{
				// Layer 0 is Unity's built-in Default layer.
				return gameObject.layer == 0;
			}
		}

		protected override void ApplyDoChange()
		{
			gameObject.layer = 0; // Default
		}

		protected override void ApplyUndoChange()
		{
			gameObject.layer = transparentTXLayer; // Transparent FX
		}
		
		private int transparentTXLayer
		{
			get
			{
				// Computed once on first use and cached for every later undo.
				if( TRANSPARENT_FX_LAYER == -1 )
				{
					// Back it on demand
					TRANSPARENT_FX_LAYER = 1 << (LayerMask.NameToLayer( "TransparentFX" ) - 1);
				}
				return TRANSPARENT_FX_LAYER;
			}
		}
	}
}
