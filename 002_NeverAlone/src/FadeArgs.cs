/// <summary>
/// Reports a fade's direction and whether it ran to the end (false when it was turned around).
/// </summary>
public class FadeArgs : GameEventArgs
{
	public bool m_fadeIn;
	public bool m_finalized;

	public FadeArgs(bool fadeIn, bool finalized)
	{
		m_fadeIn = fadeIn;
		m_finalized = finalized;
	}
}
