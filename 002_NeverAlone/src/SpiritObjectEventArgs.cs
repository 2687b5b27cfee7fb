/// <summary>
/// Carries which step of its appearance a spirit object has reached.
/// </summary>
public class SpiritObjectEventArgs : GameEventArgs
{
	public SpiritObjectEventType m_eventType;

	public SpiritObjectEventArgs(SpiritObjectEventType eventType)
	{
		m_eventType = eventType;
	}
}
