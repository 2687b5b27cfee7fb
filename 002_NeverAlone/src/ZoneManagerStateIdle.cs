/// <summary>
/// Gives the zone manager's states their per-frame logic: the base stays Idle, and Idle moves to
/// Loading once LevelLoadProgress is set.
/// </summary>
public class ZoneManagerStateBase : StateBase
{
	public virtual ZoneManagerState OnUpdate(ZoneManager zoneManager)
	{
		return ZoneManagerState.Idle;
	}
}

public class ZoneManagerStateIdle : ZoneManagerStateBase
{
	public ZoneManagerStateIdle()
	{
	}

	public override ZoneManagerState OnUpdate(ZoneManager zoneManager)
	{
		if (zoneManager.LevelLoadProgress != null)
		{
			return ZoneManagerState.Loading;
		}
		else
		{
			return ZoneManagerState.Idle;
		}
	}
}
