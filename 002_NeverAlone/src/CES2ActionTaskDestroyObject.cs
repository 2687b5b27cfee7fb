/*
 * Destroys either a mapped object or the player chosen by the parent action's subject type. Init
 * picks the target once, and DoWork destroys that target and completes the action.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskDestroyObject : CESActionTask
{
    public GameObject m_otherDestroyObject;
    private GameObject m_theSubject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.DestroyObject;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_destroy.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.DestroyObject);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        // The validated mapping is written back to the field, and only a non-null result is
        // reported as a reference of this action.
        m_otherDestroyObject = theObject.ValidateCESMapping("m_otherDestroyObject", m_otherDestroyObject);
        if (m_otherDestroyObject)
        {
            referenceList.Add(new CESReferenceObject(m_otherDestroyObject, CESObjectType.Action));
        }
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        // With no player indicated the mapped object is the target; otherwise the player's
        // GameObject from PlayerManager is used, which may be null.
        if (m_parent.m_subjectType == CESSubjectType.No_Player_Indicated)
        {
            m_theSubject = m_otherDestroyObject;
        }
        else
        {
            m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);
        }
    }

    public override void DoWork()
    {
        // A null target leaves the action incomplete, so DoWork does nothing until a target
        // exists.
        if (m_theSubject != null)
        {
            GameObject.DestroyObject(m_theSubject);
            m_parent.ActionCompleted = true;
        }
    }
}
