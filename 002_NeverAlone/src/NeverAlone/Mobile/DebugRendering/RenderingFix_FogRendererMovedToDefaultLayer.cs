using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the FogRenderer from the TransparentFX layer to the Default layer
	public class RenderingFix_FogRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
