/// <summary>
/// Which events a GameEventManager subscription without an event hears.
/// </summary>
public enum EventSourceType
{
	Any,
}
