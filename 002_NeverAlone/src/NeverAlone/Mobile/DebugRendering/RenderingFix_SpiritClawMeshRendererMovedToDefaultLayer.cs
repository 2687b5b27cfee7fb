using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the SpiritClawMesh from the TransparentFX layer to the Default layer
	public class RenderingFix_SpiritClawMeshRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
