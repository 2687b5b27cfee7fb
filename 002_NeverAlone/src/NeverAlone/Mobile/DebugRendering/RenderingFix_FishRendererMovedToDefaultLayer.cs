using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the FishRenderer from the TransparentFX layer to the Default layer
	public class RenderingFix_FishRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
