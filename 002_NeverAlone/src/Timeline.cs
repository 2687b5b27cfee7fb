/*
 * A serializable track of timed events. Update is called with the owner's elapsed time and fires
 * at most one due event per call. Duration follows the latest event time: it grows on AddEvent and
 * is recomputed by RecalculateDuration. StartOffset shifts every event on the track.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Timeline<TEvent> where TEvent : TimelineEvent
{
    [SerializeField]
    protected int m_timelineID = 0;

    [SerializeField]
    protected List<TEvent> m_eventList;

    [SerializeField]
    protected string m_name = null;

    [SerializeField]
    protected float m_offset = 0; // This is the global time offset of the timeline

    [SerializeField]
    protected int m_nextEventID = 0;

    [SerializeField]
    protected float m_duration = 1.0f;

    [SerializeField]
    protected Color m_color = Color.white;

    public Timeline()
    {
    }

    public TEvent Update( float elapsedTime )
    {
        foreach ( TEvent e in m_eventList )
        {
            // Fires the first unfired event in list order whose time plus offset is strictly below
            // the elapsed time; with offset 2 and event time 1 it fires once elapsed passes 3.
            // When several events are due, one fires per call and the rest follow on later calls.
            if ( RenderDuringPlayback && !e.HasFired && elapsedTime > e.EventTime + m_offset )
            {
                e.FireEvent();
                return e;
            }
        }

        return (TEvent)(object)null;
    }

    public int TimelineID
    {
        get { return m_timelineID; }
        set { m_timelineID = value; }
    }

    public string Name
    {
        get { return m_name; }
        set { m_name = value; }
    }

    public virtual string DisplayName
    {
        get { return Name; }
    }

    public Color TintColor
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public float Duration
    {
        get { return m_duration; }
        set { m_duration = value; }
    }

    public float StartOffset
    {
        get { return m_offset; }
        set { m_offset = value; }
    }

    public void RecalculateDuration()
    {
        // Resetting to 0 first means an empty track ends with duration 0 rather than the default
        // 1.
        m_duration = 0.0f;
        foreach ( TimelineEvent e in m_eventList)
        {
            if (e.EventTime > m_duration)
            {
                m_duration = e.EventTime;
            }
        }
    }

    public void AddEvent( TEvent evt )
    {
        m_eventList.Add( evt );
        // Adding only ever grows the duration; RemoveEvent leaves it unchanged until
        // RecalculateDuration runs.
        if( evt.EventTime > m_duration )
        {
            m_duration = evt.EventTime;
        }
    }

    public void RemoveEvent( TEvent evt )
    {
        m_eventList.Remove( evt );
    }

    public int EventCount
    {
        get { return m_eventList.Count; }
    }

    public int NextEventID
    {
        get { return m_nextEventID; }
        set { m_nextEventID = value; }
    }

	public List<TEvent> EventList {
		get { return m_eventList; }
	}

    public TimelineEvent GetEvent(int id)
    {
        // Returns null when no event has the id.
        return m_eventList.Find( (TEvent e) =>
        {
            return e.EventID == id;
        });
    }

    public virtual bool RenderDuringPlayback
    {
        // A subclass returning false here stops Update from firing any of its events.
        get { return true; }
    }
}
