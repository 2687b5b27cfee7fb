/// <summary>
/// Implemented by objects that follow the zone's time of day: they react to zone loads and to the
/// environment's time-of-day events, and can snap to the current time with Reset.
/// </summary>
public interface IEnvironmentTimeSupport
{
	void HandleZoneEvent(ZoneEventArgs args);
	void HandleResetEvent(TimeOfDayEventArgs args);
	void Reset();
}
