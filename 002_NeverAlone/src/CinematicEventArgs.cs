/// <summary>
/// Reports a fired cinematic event: its parameter name and its time on the timeline.
/// </summary>
public class CinematicEventArgs : GameEventArgs
{
	public string m_parameterName;
	public float m_time;

	public CinematicEventArgs(string parameterName, float time)
	{
		m_parameterName = parameterName;
		m_time = time;
	}
}
