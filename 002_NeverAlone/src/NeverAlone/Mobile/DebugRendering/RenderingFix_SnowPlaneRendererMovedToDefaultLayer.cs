using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the SnowPlaneRenderers from the TransparentFX layer to the Default layer
	public class RenderingFix_SnowPlaneRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
