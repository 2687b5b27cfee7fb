/// <summary>
/// Switches for testing the port. Every one is off unless a test turns it on.
/// </summary>
public static class BELVONIATestingSettings
{
	public static bool s_forceDemoMode = false;
	public static bool s_forceUnlockAllChapters = false;
	public static bool s_showInsightsOnPause = false;
	public static bool s_forceDisableAllImageEffects = false;

	public static bool ForceDemoMode()
	{
		return s_forceDemoMode;
	}

	public static bool ForceUnlockAllChapters()
	{
		return s_forceUnlockAllChapters;
	}

	public static bool ShowInsightsOnPause()
	{
		return s_showInsightsOnPause;
	}

	public static bool ForceDisableAllImageEffects()
	{
		return s_forceDisableAllImageEffects;
	}
}
