using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the SpiritTreePieceMesh from the TransparentFX layer to the Default layer
	public class RenderingFix_SpiritTreePieceMeshRendererMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
