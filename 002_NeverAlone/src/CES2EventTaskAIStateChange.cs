/*
 * Fires the parent event when a chosen AI enters or leaves a configured state. Init resolves the
 * AI, either the assigned one or a BaseAI on the selected player, and subscribes to its state
 * change notifications. Each notification is then matched by AI, state ID and enter-or-leave
 * direction.
 */
using UnityEngine;

public class CES2EventTaskAIStateChange : CESEventTask
{
    public BaseAI m_otherStateChangeSubject = null;
    public int m_AIStateID = 0;
    public string m_AIStateName;
    public bool m_enteredState;

    BaseAI m_theSubject = null;

    //-------------------------------------------------------------------------

    public override EventTaskType GetTaskType() { return EventTaskType.AIStateChange; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_event_aistate.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Event.GetTaskTypeName(EventTaskType.AIStateChange)); }

    //-------------------------------------------------------------------------

    public override void Init(CES2Event parent)
    {
        base.Init(parent);

        // Set Subject
        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_otherStateChangeSubject;
        }
        else
        {
            GameObject playerObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (playerObject)
                m_theSubject = playerObject.GetComponent<BaseAI>();
        }

        // Subscribe to State Change Events
        if (m_theSubject != null)
            m_theSubject.AIStateChanged += OnAIStateChanged;
    }

    //-------------------------------------------------------------------------

    private void OnAIStateChanged(BaseAI ai, StateChangeArgs args)
    {
        // Notifications are ignored while the system or the parent event is inactive, leaving
        // EventTriggered as it was.
        if (!m_parent.IsSystemActive)
            return;

        if (!m_parent.IsActivated)
            return;

        // The result is assigned rather than only raised, so a later non-matching change from this
        // AI sets EventTriggered back to false. The match uses m_AIStateID, not the state name.
        m_parent.EventTriggered = (m_theSubject == ai
                && args.m_stateID == m_AIStateID
                && args.m_entered == m_enteredState);
    }
}
