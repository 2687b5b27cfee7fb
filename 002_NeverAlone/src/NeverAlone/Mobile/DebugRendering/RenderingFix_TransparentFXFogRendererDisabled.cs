using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	// This class allows designers to disable the FogRenderer on the TransparentFX layer
	public class RenderingFix_TransparentFXFogRendererDisabled : RenderingFix_DisableGameObject
	{
	}
}
