using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the WideBlurMesh from the TransparentFX layer to the Default layer
	public class RenderingFix_WideBlurMeshRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
