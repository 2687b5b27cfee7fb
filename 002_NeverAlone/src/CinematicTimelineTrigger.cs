/*
 * A box trigger that activates its assigned cinematic timeline object each time a non-skipped
 * actor enters; with no object assigned, entering does nothing.
 */
using UnityEngine;

public class CinematicTimelineTrigger : TriggerBase
{
    public CinematicTimelineObject m_timelineObject = null;

    void Reset()
    {
        m_shape = TriggerBase.TriggerShape.Box;
        m_triggerColor = new Color(0.3f, 0.1f, 0.45f, 0.4f);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (m_skippedActor)
            return;

        if (m_timelineObject != null)
            m_timelineObject.Activate();
    }
}
