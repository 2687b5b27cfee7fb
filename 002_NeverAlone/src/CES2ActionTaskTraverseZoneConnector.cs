/// <summary>
/// This task will instruct the main ZoneManager to travel through one of the
/// DisplayZoneConnectors that is active in the current Display Zone space.
/// </summary>
public class CES2ActionTaskTraverseZoneConnector : CESActionTask
{
	/// <summary>
	/// Matches the connector ID found in DisplayZoneConnector.  The encoded time stamp.
	/// </summary>
    public int m_connectorId = -1;


	/// <summary>
	/// The connector id field is not read here; LoadNextZone takes no connector argument.
	/// </summary>
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.TraverseZoneConnector;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_zone_conn.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" 
			+ CES2Action.GetTaskTypeName(ActionTaskType.TraverseZoneConnector);
	}


	/// <summary>
	/// Always completes once the zone load is requested; without a ZoneManager the action stays
	/// incomplete.
	/// </summary>
	public override void DoWork()
	{
		ZoneManager zoneMgr = Game.Acquire<ZoneManager>();
		if (zoneMgr == null)
		{
			return;
		}

		zoneMgr.LoadNextZone();

		m_parent.ActionCompleted = true;
	}
}
