/// <summary>
/// How a timeline advances: Play runs it on game time.
/// </summary>
public enum TimelineScrollMethod
{
	Play,
}
