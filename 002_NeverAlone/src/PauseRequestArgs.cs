/*
 * Game event payload for a pause request, naming a panel and a confirm flag.
 */
using UnityEngine;

public class PauseRequestArgs : GameEventArgs
{
	public MenuPanel m_panel;
	public bool m_confirmRequired;
	
	public PauseRequestArgs( MenuPanel p, bool c )
	{
		m_panel = p;
		m_confirmRequired = c;
	}
}
