using UnityEngine;

/// <summary>
/// Chooses, for every camera at once, how the vignette and the depth effect are drawn: the cheap
/// way (a geometry vignette, soft fog for depth) or by image effect (the vignette post-process, depth
/// of field). Setting a mode switches the matching image effects in the scene on or off.
/// </summary>
public static class OptimizeCameras
{
	public enum VignetteMode
	{
		GEOMETRY,
		POSTPROCESS,
	}

	public enum DepthMode
	{
		SOFT_FOG,
		DEPTH_OF_FIELD,
	}

	public static VignetteMode vignetteMode { get; private set; }
	public static DepthMode depthMode { get; private set; }

	public static void SetVignetteMode(VignetteMode mode)
	{
		vignetteMode = mode;
		foreach (Miviro.Engine.VignettePostprocessBehavior vignette in Object.FindObjectsOfType<Miviro.Engine.VignettePostprocessBehavior>())
		{
			vignette.enabled = (mode == VignetteMode.POSTPROCESS);
		}
	}

	public static void SetDepthMode(DepthMode mode)
	{
		depthMode = mode;
		foreach (DepthOfField34 dof in Object.FindObjectsOfType<DepthOfField34>())
		{
			dof.enabled = (mode == DepthMode.DEPTH_OF_FIELD);
		}
	}

	/// <summary>
	/// Steps to the next mode in declaration order, wrapping round.
	/// </summary>
	public static void ToggleVignetteMode()
	{
		SetVignetteMode((VignetteMode)(((int)vignetteMode + 1) % System.Enum.GetValues(typeof(VignetteMode)).Length));
	}

	public static void ToggleDepthMode()
	{
		SetDepthMode((DepthMode)(((int)depthMode + 1) % System.Enum.GetValues(typeof(DepthMode)).Length));
	}
}
