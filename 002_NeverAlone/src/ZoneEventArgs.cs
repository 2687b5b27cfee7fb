/// <summary>
/// Immutable event payload holding a zone id, whether that zone is loaded, and an auto-launch flag
/// that defaults to false. All three are set at construction.
/// </summary>
public class ZoneEventArgs : GameEventArgs
{
	#region members
	private bool m_autoLaunch;
	private bool m_loaded;
	private int m_zoneId;
	#endregion
	
	public ZoneEventArgs(bool loaded, int zoneId, bool autoLaunch = false)
	{
		m_loaded = loaded;
		m_zoneId = zoneId;
		m_autoLaunch = autoLaunch;
	}
	
	#region accessors
	public bool IsLoaded
	{
		get { return m_loaded; }
	}
	
	public int ZoneID
	{
		get { return m_zoneId; }
	}
	
	public bool AutoLaunch
	{
		get { return m_autoLaunch; }
	}
	#endregion
}
