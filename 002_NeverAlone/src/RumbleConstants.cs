/// <summary>
/// Named rumble shapes: each value is the measure it stands for.
/// </summary>
public class RumbleConstants
{
	/// <summary>
	/// Motor strength in percent.
	/// </summary>
	public enum RumbleSize
	{
		Large = 100,
	}

	/// <summary>
	/// Milliseconds the motors take to reach full strength.
	/// </summary>
	public enum RumbleAttack
	{
		Sharp = 0,
	}

	/// <summary>
	/// Length in milliseconds.
	/// </summary>
	public enum RumbleDuration
	{
		Medium = 500,
	}
}
