using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to move the FireParticles from the TransparentFX layer to the Default layer
	public class RenderingFix_FireParticlesMovedToDefaultLayer : RenderingFix_MoveFromTransparentFXToDefault
	{
	}
}
