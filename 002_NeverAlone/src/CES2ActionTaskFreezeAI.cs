/*
 * Freezes or unfreezes one BaseAI. The AI comes from the m_freezeSubject reference when the
 * subject type is Other, and otherwise from the player of that actor type. m_freeze is passed
 * straight through, so the same task both freezes and releases.
 */
using System.Collections.Generic;
using UnityEngine;


public class CES2ActionTaskFreezeAI : CESActionTask
{
    public BaseAI m_freezeSubject;
    public bool m_freeze;

    private BaseAI m_theSubject;


    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.FreezeAI;
    }


    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_freeze.png";
    }


    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.FreezeAI);
    }


    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        // Check for duplicates to avoid errors in the middle of saves
        m_freezeSubject = theObject.ValidateCESMapping<BaseAI>("m_freezeSubject", m_freezeSubject);

        if (m_freezeSubject)
        {
            referenceList.Add(new CESReferenceObject(m_freezeSubject.gameObject, CESObjectType.Action));
        }
    }


    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_freezeSubject;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            // A missing player, or a player without a BaseAI component, leaves the subject null.
            if (player)
            {
                m_theSubject = player.GetComponent<BaseAI>();
            }
        }
    }
    

    public override void DoWork()
    {
        // Completion is set only when a subject exists; without one, the action stays incomplete.
        if (m_theSubject)
        {
            m_theSubject.Freeze(m_freeze);
            
            m_parent.ActionCompleted = true;
        }
    }
}
