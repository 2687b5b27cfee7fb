using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the CrackingIceMesh from the TransparentFX layer to the Default layer
	public class RenderingFix_CrackingIceMeshRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
