/*
 * A Unity component that plays a list of timelines against one shared timer. Activate starts the
 * timer; it is called directly or automatically once players are initialized. Each frame, Update
 * passes the elapsed time to every timeline, hands any event one fires to OnEventFired, and marks
 * the object complete once the timer has run for Duration. The remaining members let callers add,
 * remove and reorder timelines.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimelineObject<TLine,TEvent> : MonoBehaviour 
    where TLine : Timeline<TEvent>
    where TEvent : TimelineEvent
{
    public delegate void TimeScaleResetHandler();

    public bool m_activateOnLevelLoad = false;
    public List<TLine> m_timelines = new List<TLine>();
    public float m_currentZoom = 1.0f;
    public int m_nextTimelineID = 0;
    public TimelineScrollMethod m_scrollMethod = TimelineScrollMethod.Play;
    public bool m_resetTimeScaleOnEvent = false;
    public TimeScaleResetHandler TimeScaleResetOccurred = null;
    public bool m_showLabels = false;

    protected bool m_zoneLoaded = false;
    protected Timer m_timelineTimer = new Timer();

	protected void Start()
	{
        // Both flags start false, so nothing plays until Activate is called.
        IsActivated = false;
        IsComplete = false;
    }

	protected void Update()
	{
        // m_zoneLoaded makes this automatic activation happen once, on the first frame where
        // players are ready.
        if ( m_activateOnLevelLoad && !m_zoneLoaded && PlayerManager.PlayersAreInitialized() )
        {
            Activate();
            m_zoneLoaded = true;
        }

        if(!IsActivated)
        {
            return;
        }

		for ( int i = 0; i < m_timelines.Count; ++i)
        {
            // Each timeline fires at most one event per frame.
            TEvent evt = m_timelines[i].Update( m_timelineTimer.GetElapsed());
            if (evt != null) OnEventFired(evt);
        }

        // Duration includes a one-second buffer, so completion is flagged one second after the
        // longest track's end.
        if( m_timelineTimer.IsRunElapsed(Duration) )
        {
            IsComplete = true;
        }
	}

    public virtual void Activate()
    {
        IsActivated = true;
        m_timelineTimer.StartTiming();
    }

    public void Deactivate()
    {
        IsActivated = false;
        m_timelineTimer.StopTiming();
    }

    //------------------------------------------------------------------------------------------
    // Accessors
    public bool IsActivated {get; set;}

    public bool IsComplete { get; set; }

    public float MasterTime
    {
        get 
        {
            // Reports 0 while the timer is stopped, so a track rebased through OnNotify in that
            // state gets offset 0.
            if( m_timelineTimer == null || !m_timelineTimer.IsTiming())
            {
                return 0.0f;
            }
            return m_timelineTimer.GetElapsed(); 
        }
    }

    public float Duration
    {
        get
        {
            float duration = 0.0f;
            for(int i = 0; i < m_timelines.Count; ++i)
            {
                duration = Mathf.Max( duration, m_timelines[i].Duration );
            }
            // For example, tracks lasting 3 and 5 give 6; with no tracks the result is 1.
            return duration + 1.0f; // add a small buffer so the timer doesn't go to 0
        }
    }

    virtual protected void OnEventFired(TimelineEvent evt)
    {
        // When enabled, any fired event restores normal time scale and then calls
        // TimeScaleResetOccurred if it is set.
        if ( m_resetTimeScaleOnEvent )
        {
            Time.timeScale = 1.0f;
            if ( TimeScaleResetOccurred != null )
            {
                TimeScaleResetOccurred();
            }
        }
    }

    //------------------------------------------------------------------------------------------
    // Timeline Management
    public int TimelineCount
    {
        get { return m_timelines.Count; }
    }

    public int RenderingTimelineCount
    {
        get
        {
            int count = 0;
            foreach(TLine t in m_timelines)
            {
                if(t.RenderDuringPlayback)
                    count++;
            }
            return count;
        }
    }

    public int NextTimelineID
    {
        get { return m_nextTimelineID; }
        set { m_nextTimelineID = value; }
    }

    public void AddTimeline(TLine line)
    {
        // The same timeline object is added at most once.
        if (m_timelines.IndexOf(line) < 0)
        {
            m_timelines.Add(line);
        }
    }

    public void RemoveTimeline(TLine line)
    {
        // Unlike the index overload, this does not recompute durations.
        m_timelines.Remove(line);
    }

    public void RemoveTimeline(int idx)
    {
        if (idx < 0 || idx > m_timelines.Count - 1)
        {
            return;
        }
        m_timelines.RemoveAt(idx);

        // removing lines doesn't recalc the duration on its own, so recalculate it here
        foreach ( TLine l in m_timelines )
        {
            l.RecalculateDuration();
        }
    }

    public void MoveTimelineUp(int idx)
    {
        if (idx > 0 && idx < m_timelines.Count)
        {
            TLine temp = m_timelines[idx];
            // This goes through RemoveTimeline(int), so moving a track also recomputes every
            // remaining track's duration.
            RemoveTimeline(idx);
            m_timelines.Insert(idx - 1, temp);
        }
    }

    public void MoveTimelineDown(int idx)
    {
        if (idx >= 0 && idx < m_timelines.Count - 1)
        {
            TLine temp = m_timelines[idx];
            // It uses the same removal path as MoveTimelineUp, so durations are recomputed here
            // too.
            RemoveTimeline(idx);
            m_timelines.Insert(idx + 1, temp);
        }
    }
}
