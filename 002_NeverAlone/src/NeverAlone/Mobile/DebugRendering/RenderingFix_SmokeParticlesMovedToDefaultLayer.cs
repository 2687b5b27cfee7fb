using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the SmokeParticles from the TransparentFX layer to the Default layer
	public class RenderingFix_SmokeParticlesMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
