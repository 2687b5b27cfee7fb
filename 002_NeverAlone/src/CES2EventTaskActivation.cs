/*
 * Fires the parent event when a chosen ActivateBehavior starts or stops activating a given object.
 * Init resolves the subject and subscribes ActivationFired to its ObjectActivated notifications.
 * Term removes that subscription, so the two work as a pair on the same subject. The handler only
 * ever sets EventTriggered to true.
 */
using UnityEngine;

public class CES2EventTaskActivation : CESEventTask
{
    public ActivateBehavior m_otherActivationSubject = null;
    public GameObject m_activatedObject = null;
    public bool m_startedActivating = true;

    // Component References
    ActivateBehavior m_theSubject = null;

    //-------------------------------------------------------------------------

    public override EventTaskType GetTaskType() { return EventTaskType.Activation; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_event_activate.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Event.GetTaskTypeName(EventTaskType.Activation)); }

    public override void AddReferences(CES2Object theObject, ref System.Collections.Generic.List<CESReferenceObject> referenceList)
    {
        // Both optional references are validated and written back, and each is listed as an event
        // reference only when present.
        m_otherActivationSubject = theObject.ValidateCESMapping<ActivateBehavior>("m_otherActivationSubject", m_otherActivationSubject);
        if (m_otherActivationSubject)
            referenceList.Add(new CESReferenceObject(m_otherActivationSubject.gameObject, CESObjectType.Event));

        m_activatedObject = theObject.ValidateCESMapping("m_activatedObject", m_activatedObject);
        if (m_activatedObject)
            referenceList.Add(new CESReferenceObject(m_activatedObject, CESObjectType.Event));
    }

    //-------------------------------------------------------------------------

    public override void Init(CES2Event parent)
    {
        base.Init(parent);

        // Set Subject
        if (m_parent.m_subjectType == CESSubjectType.Other)
        {
            m_theSubject = m_otherActivationSubject;
        }
        else
        {
            GameObject playerObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (playerObject)
                m_theSubject = playerObject.GetComponent<ActivateBehavior>();
        }

        // Subscribe to Activation Events
        if (m_theSubject)
            m_theSubject.ObjectActivated += ActivationFired;
    }

    //-------------------------------------------------------------------------

    public override void Term()
    {
        // Unsubscribes from the subject resolved in Init, so no notifications reach this task
        // after termination.
        if (m_theSubject)
            m_theSubject.ObjectActivated -= ActivationFired;
    }

    private void ActivationFired(ActivateBehavior activator, InteractionArgs args)
    {
        // Activations are ignored while the system or the parent event is inactive.
        if (!m_parent.IsSystemActive)
            return;

        if (!m_parent.IsActivated)
            return;

        // All three must match: this subject, exactly m_activatedObject, and the start or stop
        // phase chosen by m_startedActivating. A match sets the flag to true and nothing here
        // clears it.
        if (activator == m_theSubject && args.m_object == m_activatedObject && args.m_started == m_startedActivating)
            m_parent.EventTriggered = true;
    }
}
