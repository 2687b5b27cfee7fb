/// <summary>
/// Which levels of the game's own log lines are written.
/// </summary>
public static class Logging
{
	public static bool logDebug = false;
	public static bool logInfo = false;
	public static bool logWarnings = true;
	public static bool logErrors = true;
}
