/*
 * Sets the flow direction of one surface current trigger and finishes at once. AddReferences
 * validates the trigger mapping and registers the trigger with the owning CES object as an action
 * reference.
 */
using System.Collections.Generic;
using UnityEngine;


public class CES2ActionTaskFlipCurrent : CESActionTask
{
    public SurfaceCurrentTrigger m_currentTrigger;
    public GameDirection m_direction;


    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.SurfaceCurrentDirection;
    }


    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_current_flip.png";
    }


    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.SurfaceCurrentDirection);
    }


    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        // Check for duplicates to avoid errors in the middle of saves
        m_currentTrigger = theObject.ValidateCESMapping<SurfaceCurrentTrigger>("m_currentTrigger", m_currentTrigger);

        // Only a mapped, non-null trigger is added to the reference list.
        if (m_currentTrigger)
        {
            referenceList.Add(new CESReferenceObject(m_currentTrigger.gameObject, CESObjectType.Action));
        }
    }


    public override void DoWork()
    {
        if (m_currentTrigger != null)
        {
            m_currentTrigger.SetWaterDirection(m_direction);
        }

        // Completion is set even when no trigger is assigned, so a missing reference does not
        // stall the sequence.
        m_parent.ActionCompleted = true;
    }
}
