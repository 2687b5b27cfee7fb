/*
 * Stops a CinematicTimelineObject from an action. AddReferences resolves and registers the
 * timeline from the object's mappings, and DoWork deactivates it and completes the parent action.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskStopTimeline : CESActionTask
{
    // SUBJECT OBJECTS
    public CinematicTimelineObject m_cinematicTimeline;
    
    public CES2ActionTaskStopTimeline()
    {
        
    }
    
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.StopTimeline;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_timeline_stop.png";
    }
    
    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Cinematic ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.StopTimeline );
    }

    public override void AddReferences(CES2Object theObject, ref List< CESReferenceObject > referenceList)
    {
        // VALIDATE AND PROCURE NECESSARY SUBJECT OBJECTS
        m_cinematicTimeline = theObject.ValidateCESMapping< CinematicTimelineObject >( "m_cinematicTimeline", m_cinematicTimeline );
        
        // Unity's object truth test skips a null or destroyed timeline, so only a live reference
        // is registered.
        if( m_cinematicTimeline )
        {
            referenceList.Add( new CESReferenceObject(m_cinematicTimeline.gameObject, CESObjectType.Action) );
        }
    }

    public override void DoWork()
    {
        // With no timeline the completion flag is never set, so the parent action stays
        // unfinished.
        if( m_cinematicTimeline != null )
        {
            m_cinematicTimeline.Deactivate();
            m_parent.ActionCompleted = true;
        }
    }
}
