/*
 * A base timeline event that holds an id and a time. FireEvent marks it as fired so
 * Timeline.Update skips it afterwards, and subclasses may override FireEvent to act.
 */
using UnityEngine;

[System.Serializable]
public class TimelineEvent
{
    [SerializeField]
    protected int m_eventID = 0;

    [SerializeField]
    protected float m_time = 0;

    public TimelineEvent()
    {
        Selected = false;
    }

    public TimelineEvent( float t )
    {
        m_time = t;
        Selected = false;
    }

    public int EventID
    {
        get { return m_eventID; }
        set { m_eventID = value; }
    }

    public float EventTime
    {
        get { return m_time; }
        set { m_time = value; }
    }

    public virtual void FireEvent()
    {
        HasFired = true;
    }

    /// <summary>
    /// These are plain auto-properties without SerializeField, unlike the id and time fields.
    /// </summary>
    public bool HasFired { get; set; }
    public bool Selected { get; set; }

    public virtual string Label
    {
        get { return string.Empty; }
    }
}
