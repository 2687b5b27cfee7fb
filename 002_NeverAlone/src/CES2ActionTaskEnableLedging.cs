/*
 * Turns ledging on or off for a character's CharacterAnimBase. The character is either a mapped
 * one or the player named by the parent action's subject type. Init resolves the character, and
 * DoWork writes the flag and completes the action.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskEnableLedging : CESActionTask
{
    public CharacterAnimBase m_otherLedgeCharacter;
    public bool m_enable;
    private CharacterAnimBase m_theSubject;
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.AllowLedging;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_allowledge.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowLedging);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_otherLedgeCharacter = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherLedgeCharacter", m_otherLedgeCharacter);
        if (m_otherLedgeCharacter)
        {
            referenceList.Add(new CESReferenceObject(m_otherLedgeCharacter.gameObject, CESObjectType.Action));
        }
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        if (m_parent.m_subjectType == CESSubjectType.No_Player_Indicated)
        {
            // The explicitly mapped character is used when no player is indicated.
            m_theSubject = m_otherLedgeCharacter;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (player)
            {
                // This is null if the player object has no CharacterAnimBase, and DoWork then
                // treats it as having no target.
                m_theSubject = player.GetComponent<CharacterAnimBase>() as CharacterAnimBase;
            }
        }
    }

    public override void DoWork()
    {
        // Unity's bool conversion also treats a destroyed component as missing, and the action
        // then stays incomplete.
        if (!m_theSubject)
        {
            return;
        }
        m_theSubject.LedgingIsAllowed = m_enable;
        m_parent.ActionCompleted = true;
    }
}
