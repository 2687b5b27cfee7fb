/*
 * Sets m_allowConnection on one entry of a waypoint's ConnectionList and, optionally, on the
 * matching entry of the waypoint that connection leads to. The action completes only when the
 * waypoint, a WaypointSystem on its parent, an in-range index and a non-null connection are all
 * present. Otherwise DoWork returns and the action stays incomplete.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Enable/Disable a connection of a target waypoint.
/// </summary>
public class CES2ActionTaskWaypointConnection : CESActionTask
{	
	public	Waypoint	m_waypoint;
    /// <summary>
    /// Index into m_waypoint.ConnectionList, not a waypoint ID.
    /// </summary>
    public int m_connWptId = 0;
    public bool m_twoDirectionalWaypoint = false;
    
    private Waypoint m_otherWaypoint;

	/// <summary>
	/// The value written to m_allowConnection: true enables the connection, false disables it.
	/// </summary>
	public bool m_doWaypointConnect = true;


	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.WaypointConnection;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_wpt.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" 
			+ CES2Action.GetTaskTypeName(ActionTaskType.WaypointConnection);
	}

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_waypoint = theObject.ValidateCESMapping<Waypoint>("m_waypoint", m_waypoint);
        if (m_waypoint)
        {
            referenceList.Add(new CESReferenceObject(m_waypoint.gameObject, CESObjectType.Action));
        }
    }

	public override void DoWork()
	{
		if (m_waypoint != null)
		{
			if (m_waypoint.transform.parent != null)
			{
				WaypointSystem wptSys = m_waypoint.transform.parent.GetComponent<WaypointSystem>();
				
				if (wptSys)
				{
                    // An index past the end of the list leaves the action incomplete.
                    if (m_connWptId >= m_waypoint.ConnectionList.Count)
                    {
                        return;
                    }
                    WptConnection conn = m_waypoint.ConnectionList[m_connWptId];
                    if (conn != null)
                    {
                        conn.m_allowConnection = m_doWaypointConnect;
                        if (m_twoDirectionalWaypoint)
                        {
                            // The connection's m_id is looked up in the parent WaypointSystem.
                            // That waypoint's connection back to this waypoint's UniqueID gets the
                            // same flag; if either lookup fails, only the one-way change is made.
                            Waypoint otherWpt = wptSys.GetWaypoint(conn.m_id);
                            if (otherWpt)
                            {
                                WptConnection otherConn = otherWpt.FindConnection(m_waypoint.UniqueID);
                                if (otherConn != null)
                                {
                                    otherConn.m_allowConnection = m_doWaypointConnect;
                                }
                            }
                        }
                        m_parent.ActionCompleted = true;
                    }
				}
			}
		}
	}
}
