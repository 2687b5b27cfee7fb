/*
 * An action task that tells a character to begin or end an interaction by setting a one-shot force
 * flag on its CharacterAnimBase. The subject is resolved once in Init: either the assigned
 * m_otherInteractionSubject, or the player matching the parent action's subject type. DoWork then
 * sets ForceInteractionStart or ForceInteractionStop and completes immediately.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskInteraction : CESActionTask
{
    public CharacterAnimBase m_otherInteractionSubject;
    public bool m_interactionStart = true;
    private CharacterAnimBase m_theSubject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.Interaction;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_interact.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.Interaction);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_otherInteractionSubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherInteractionSubject", m_otherInteractionSubject);
        if (m_otherInteractionSubject)
            referenceList.Add(new CESReferenceObject(m_otherInteractionSubject.gameObject, CESObjectType.Action));
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        // The subject is looked up only here at Init. If no player or no CharacterAnimBase is
        // found, DoWork returns without marking the action complete.
        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_otherInteractionSubject;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (player)
                m_theSubject = player.GetComponent<CharacterAnimBase>();
        }
    }

    public override void DoWork()
    {
        if (!m_theSubject)
            return;

        // m_interactionStart chooses which of the two flags is set; the other flag is left
        // untouched.
        if (m_interactionStart)
            m_theSubject.ForceInteractionStart = true;
        else
            m_theSubject.ForceInteractionStop = true;

        m_parent.ActionCompleted = true;
    }
}
