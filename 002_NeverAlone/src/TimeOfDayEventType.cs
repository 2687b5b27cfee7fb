/// <summary>
/// What happened to an EnvironmentManager's clock: Reset when the time was set directly, so
/// followers snap to it instead of blending.
/// </summary>
public enum TimeOfDayEventType
{
	Reset,
}
