using System;

/// <summary>
/// Clock text for log lines.
/// </summary>
public static class TimeUtil
{
	/// <summary>
	/// The wall-clock time of day, to the millisecond.
	/// </summary>
	public static string CurrentTime
	{
		get { return DateTime.Now.ToString("HH:mm:ss.fff"); }
	}
}
