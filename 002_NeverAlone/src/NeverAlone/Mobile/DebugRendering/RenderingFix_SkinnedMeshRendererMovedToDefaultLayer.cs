using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the SkinnedMeshRenderer from the TransparentFX layer to the Default layer
	public class RenderingFix_SkinnedMeshRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
