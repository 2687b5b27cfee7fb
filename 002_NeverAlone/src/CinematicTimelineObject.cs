/*
 * Drives a set of CinematicTimeline tracks on top of the generic TimelineObject player and keeps
 * an ordered list of named parameters that those tracks refer to. Activation starts the base timer
 * and also switches on the attached cause-and-effect system. Each event that the base Update fires
 * is forwarded to CinematicEventFired as a parameter name and a time. OnNotify lets an outside
 * caller restart matching tracks at the current master time, and OnParameterRename pushes a name
 * change down to every track.
 */
using UnityEngine;
using System.Collections.Generic;

public class CinematicTimelineObject : TimelineObject<CinematicTimeline,CinematicEvent>
{
    public delegate void CinematicEventHandler( CinematicTimelineObject timeline, CinematicEventArgs args );

    public CauseAndEffectSystem m_cesSystem = null;
    public CinematicEventHandler CinematicEventFired = null;

    public List<string> m_parameterNames = new List<string>();

    public bool m_refreshCES = true;

    private void Awake()
    {
        gameObject.AddComponent<BELVONIAScrimshaw>();
    }

    public override void Activate()
    {
        base.Activate();
        // This only switches the system on; nothing in this class turns it off again.
        if (m_cesSystem != null && !m_cesSystem.IsActive)
        {
            m_cesSystem.IsActive = true;
        }
    }

    override protected void OnEventFired( TimelineEvent evt )
    {
        // The base runs first, so any time-scale reset happens before listeners hear about the
        // event. The handler is skipped for events that are not CinematicEvent.
        base.OnEventFired( evt );
        if ( CinematicEventFired != null && evt is CinematicEvent )
        {
            CinematicEvent cEvt = evt as CinematicEvent;
            CinematicEventFired( this, new CinematicEventArgs( cEvt.ParameterName, cEvt.EventTime ) );
        }
    }

    public void OnParameterRename( string oldName, string newName )
    {
        foreach ( CinematicTimeline l in m_timelines )
        {
            l.OnParameterRename( oldName, newName );
        }
    }

    public void OnNotify(string paramName)
    {
        foreach ( CinematicTimeline l in m_timelines)
        {
            if (l.CallbackParameter == paramName)
            {
                l.WasNotified = true;
                // Moving the offset makes the track's events fire relative to the notification: if
                // it is notified at master time 4, an event at time 1 fires once elapsed time
                // passes 5.
                l.StartOffset = MasterTime;
            }
        }
    }

    public void AddParameter(string name)
    {
        // Duplicate names are ignored, so a name added through here appears at most once.
        if (m_parameterNames.IndexOf(name) < 0)
        {
            m_parameterNames.Add(name);
        }
    }

    public void RemoveParameter(string name)
    {
        m_parameterNames.Remove(name);
    }

    public void RemoveParameter(int idx)
    {
        if (idx >= 0 && idx < m_parameterNames.Count)
        {
            m_parameterNames.RemoveAt(idx);
        }
    }

    public void MoveParameterUp(string name)
    {
        int idx = m_parameterNames.IndexOf(name);
        if (idx > 0)
        {
            // IndexOf returns the first match, so Remove(name) takes out that same entry. For
            // ["a","b","c"], moving "c" removes index 2 and reinserts it at 1, giving
            // ["a","c","b"].
            RemoveParameter(name);
            m_parameterNames.Insert(idx - 1, name);
        }
    }

    public void MoveParameterUp(int idx)
    {
        if (idx > 0 && idx < m_parameterNames.Count)
        {
            string temp = m_parameterNames[idx];
            RemoveParameter(idx);
            m_parameterNames.Insert(idx - 1, temp);
        }
    }
    
    public void MoveParameterDown(string name)
    {
        int idx = m_parameterNames.IndexOf(name);
        if (idx >= 0 && idx < m_parameterNames.Count - 1)
        {
            RemoveParameter(name);
            // Removal shifts the later entries left, so inserting at idx + 1 lands one past the
            // old neighbour: moving "a" in ["a","b","c"] gives ["b","a","c"].
            m_parameterNames.Insert(idx + 1, name);
        }
    }

    public void MoveParameterDown(int idx)
    {
        if (idx >= 0 && idx < m_parameterNames.Count - 1)
        {
            string temp = m_parameterNames[idx];
            RemoveParameter(idx);
            m_parameterNames.Insert(idx + 1, temp);
        }
    }

    public bool DoesParameterExist(string param, int ignoreIdx = -1)
    {
        int idx = m_parameterNames.IndexOf(param);
        // A match at ignoreIdx counts as absent. Only the first occurrence is checked, so a later
        // duplicate is not seen.
        return idx >= 0 && idx != ignoreIdx;
    }

    public List<string> ParameterList
    {
        // This returns the live list, so a caller's edits change the parameters directly;
        // ParameterArray below returns a copy instead.
        get { return m_parameterNames; }
    }

    public string[] ParameterArray
    {
        get { return m_parameterNames.ToArray(); }
    }

    public int ParameterCount
    {
        get { return m_parameterNames.Count; }
    }

}
