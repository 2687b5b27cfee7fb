using UnityEngine;

/// <summary>
/// What the device running the port can do, and the files and timings chosen for it.
/// </summary>
public static class BELVONIADeviceCapabilities
{
	/// <summary>
	/// Fur needs at least shader model 3.0.
	/// </summary>
	const int FUR_MIN_SHADER_LEVEL = 30;
	const int DEFAULT_SLEEP_TIMEOUT_SECONDS = 120;

	public static bool SupportsFur()
	{
		return SystemInfo.graphicsShaderLevel >= FUR_MIN_SHADER_LEVEL;
	}

	/// <summary>
	/// File names under FilePaths.RootPath, which already ends in '/'.
	/// </summary>
	public static string GetAndroidAutoexecSuffix()
	{
		return "autoexec_android.txt";
	}

	public static string GetAndroidDemoAutoexecSuffix()
	{
		return "autoexec_android_demo.txt";
	}

	/// <summary>
	/// A handheld screen runs at its own resolution only, so that is the one choice.
	/// </summary>
	public static Resolution[] GetScreenResolutions()
	{
		return new Resolution[] { Screen.currentResolution };
	}

	/// <summary>
	/// How long the screen is kept awake before the system's own sleep setting applies again.
	/// </summary>
	public static int GetDefaultSleepTimeoutSeconds()
	{
		return DEFAULT_SLEEP_TIMEOUT_SECONDS;
	}
}
