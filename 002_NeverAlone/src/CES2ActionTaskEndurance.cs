/*
 * Resolves an Endurance component and completes the action once one has been found. The component
 * is either a mapped one or the one on the player chosen by the parent action's subject type.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskEndurance : CESActionTask
{
    public Endurance m_otherEnduranceSubject;
    public float m_endurancePctValue;

    private Endurance m_theSubject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.Endurance;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_endurance.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.Endurance);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_otherEnduranceSubject = theObject.ValidateCESMapping<Endurance>("m_otherEnduranceSubject", m_otherEnduranceSubject);
        if (m_otherEnduranceSubject)
        {
            referenceList.Add(new CESReferenceObject(m_otherEnduranceSubject.gameObject, CESObjectType.Action));
        }
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        // With no player indicated the mapped Endurance is used. Otherwise the player's component
        // is used, which stays null if the player or its Endurance is missing.
        if (m_parent.m_subjectType == CESSubjectType.No_Player_Indicated)
        {
            m_theSubject = m_otherEnduranceSubject;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (player)
            {
                m_theSubject = player.GetComponent<Endurance>() as Endurance;
            }
        }
    }

    public override void DoWork()
    {
        // A null subject leaves the action incomplete; no value is written to the Endurance here.
        if (m_theSubject == null)
        {
            return;
        }
        m_parent.ActionCompleted = true;
    }
}
