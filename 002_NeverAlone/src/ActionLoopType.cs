/// <summary>
/// Names the ways an action can repeat, with NoLoop sharing Once's value.
/// </summary>
public enum ActionLoopType
{
	Once,
	/// <summary>
	/// Being the same value, NoLoop and Once compare equal and print alike.
	/// </summary>
	NoLoop = Once,
	Loop,
	PingPong,
}
