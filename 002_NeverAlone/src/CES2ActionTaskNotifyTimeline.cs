/*
 * An action task that sends the string m_cinematicNotifyParam to a CinematicTimelineObject through
 * OnNotify and then completes. The timeline reference is revalidated through the owning object's
 * mapping when references are gathered.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskNotifyTimeline : CESActionTask
{
    public CinematicTimelineObject m_cinematicTimeline;
    public string m_cinematicNotifyParam;
    public int m_cinematicNotifyParamID;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.NotifyTimeline;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_timeline.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Cinematic) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.NotifyTimeline);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_cinematicTimeline = theObject.ValidateCESMapping<CinematicTimelineObject>("m_cinematicTimeline", m_cinematicTimeline);
        if (m_cinematicTimeline)
            referenceList.Add(new CESReferenceObject(m_cinematicTimeline.gameObject, CESObjectType.Action));
    }

    public override void DoWork()
    {
        // Completion depends on having a timeline; with none assigned, DoWork returns without
        // marking the action complete.
        if (m_cinematicTimeline != null)
        {
            m_cinematicTimeline.OnNotify(m_cinematicNotifyParam);
            m_parent.ActionCompleted = true;
        }
    }
}
