/*
 * Controls the active zone's EnvironmentManager. DoWork pauses or resumes automatic time passage,
 * can set a specific time of day, and completes the action.
 */
using UnityEngine;
using MIVIRO;

public class CES2ActionTaskTimeOfDay : CESActionTask
{
	public bool m_pauseTime = false;
	public bool m_setTime = false;
	public float m_timeOfDay = 0.0f;
	
	public CES2ActionTaskTimeOfDay()
	{

	}
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.TimeOfDay;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_timeofday.png";
	}
	
	static public string GetCategorizedType()
	{
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Effects ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.TimeOfDay );
	}
	
	public override void DoWork()
	{
		EnvironmentManager envManager = ZoneManager.Instance.ActiveZoneObject.GetComponentInChildren< EnvironmentManager >();
		// If the active zone has no EnvironmentManager among its children, the action returns
		// without completing.
		if( envManager == null )
		{
			return;
		}

		// Written on every run, so a task with m_pauseTime false resumes automatic time passage.
		envManager.m_autoTimePassage = !m_pauseTime;

		if( m_setTime )
		{
			envManager.SetTimeOfDay( m_timeOfDay, 1 );
		}

		m_parent.ActionCompleted = true;
	}
}
