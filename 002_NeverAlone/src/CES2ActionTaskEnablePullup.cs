/*
 * Allows or blocks pull-ups on one mapped LedgeTrigger by setting its m_allowPullUp flag. The
 * parent action's subject type plays no part in this task.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskEnablePullup : CESActionTask
{
    public LedgeTrigger m_theLedge;
    public bool m_enable;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EnablePullup;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_pullup.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EnablePullup);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        // The validated mapping is written back, and the ledge is listed as a reference only when
        // it is present.
        m_theLedge = theObject.ValidateCESMapping<LedgeTrigger>("m_theLedge", m_theLedge);
        if (m_theLedge)
        {
            referenceList.Add(new CESReferenceObject(m_theLedge.gameObject, CESObjectType.Action));
        }
    }

    public override void DoWork()
    {
        // Without a ledge the action stays incomplete.
        if (!m_theLedge)
        {
            return;
        }
        m_theLedge.m_allowPullUp = m_enable;
        m_parent.ActionCompleted = true;
    }
}
