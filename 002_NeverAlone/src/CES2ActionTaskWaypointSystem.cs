/*
 * Assigns m_waypointSystem to a BaseAI subject and resets its destinations, completing in a single
 * DoWork call. The subject comes either from the mapped object or from the BaseAI on the player
 * matching the parent's subject type.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Swaps waypoint system to the specified target character controller.
/// </summary>
public class CES2ActionTaskWaypointSystem : CESActionTask
{	
	public	BaseAI	    	m_otherWaypointSubject;
    public WaypointSystem   m_waypointSystem;

	private BaseAI	    	m_theSubject;


	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.WaypointSystem;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_wpts.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" 
			+ CES2Action.GetTaskTypeName(ActionTaskType.WaypointSystem);
	}

    /// <summary>
    /// Validates both mapped objects and lists each one that is present as a reference of the
    /// action.
    /// </summary>
    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
		m_otherWaypointSubject = theObject.ValidateCESMapping<BaseAI>("m_otherWaypointSubject", m_otherWaypointSubject);
		if (m_otherWaypointSubject)
		{
			referenceList.Add(new CESReferenceObject(m_otherWaypointSubject.gameObject, CESObjectType.Action));
		}
		m_waypointSystem = theObject.ValidateCESMapping<WaypointSystem>("m_waypointSystem", m_waypointSystem);
		if (m_waypointSystem)
		{
			referenceList.Add(new CESReferenceObject(m_waypointSystem.gameObject, CESObjectType.Action));
		}
    }


	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		if (m_parent.m_subjectType == CESSubjectType.OtherObject)
		{
			m_theSubject = m_otherWaypointSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player != null)
			{
				// Stays null if the player has no BaseAI, and DoWork then leaves the action
				// incomplete.
				m_theSubject = player.GetComponent<BaseAI>();
			}
		}
	}

	public override void DoWork()
	{
        if (m_theSubject == null)
        {
            return;
        }

        // m_waypointSystem is passed as is, even if empty. ResetDestinations runs after the new
        // system has been assigned.
        m_theSubject.SetWaypoints(m_waypointSystem);
        m_theSubject.ResetDestinations();
        m_parent.ActionCompleted = true;
	}
}
