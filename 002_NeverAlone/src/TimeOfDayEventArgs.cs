/// <summary>
/// Event arguments holding one read-only TimeOfDayEventType, given at construction.
/// </summary>
public class TimeOfDayEventArgs : GameEventArgs
{
	public TimeOfDayEventArgs(TimeOfDayEventType t)
	{
		m_timeOfDayEvent = t;
	}

	private TimeOfDayEventType m_timeOfDayEvent;
	public TimeOfDayEventType TimeOfDay
	{
		get { return m_timeOfDayEvent; }
	}
}
