/*
 * Dispatches game events to two kinds of subscribers: handlers for every event, held in one
 * multicast delegate, and handlers for a single event value, held in a dictionary keyed by that
 * value. FireEvent does nothing unless a GamestateManager singleton instance exists. Otherwise it
 * calls the all-events handlers first, then the handlers for that event. The Subscribe and
 * Unsubscribe overloads add delegates to, or remove them from, either store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEventManager : GameSystem {
    // Events subscribers
    private OnGameEventFn m_onEvent;
    private Dictionary<GameEvent, OnGameEventFn> m_onEventDB = new Dictionary<GameEvent, OnGameEventFn>();

    /// <summary>
    /// One shared static instance. FireEvent does not put it in place of a null args; it passes
    /// args on exactly as given.
    /// </summary>
    private static GameEventArgs m_defaultGameEventArgs = new GameEventArgs();
    public static GameEventArgs DefaultGameEventArgs {
        get { return m_defaultGameEventArgs; }
    }

    public static GameEventManager Instance {
        get { return Game.Acquire<GameEventManager>(); }
    }

    /// <summary>
    /// Fires an event.
    /// </summary>
    /// <param name="evt">Event.</param>
    /// <param name="instigator">Instigator.</param>
    /// <param name="args">Arguments.</param>
    public void FireEvent(GameEvent evt, GameObject instigator = null, GameEventArgs args = null) {

        // Events fired before a GamestateManager instance exists are dropped, not queued.
        if(!GameObjectSingleton<GamestateManager>.HasInstance()) {
            return;
        }

        if(m_onEvent != null) {
            m_onEvent(evt, instigator, args);
        }

        if(m_onEventDB.Count > 0 && m_onEventDB.ContainsKey(evt) && m_onEventDB[evt] != null) {
            m_onEventDB[evt](evt, instigator, args);
        }
    }

    /// <summary>
    /// Subscribe to events.
    /// </summary>
    /// <param name="evt">Event Handler.</param>
    public void Subscribe(OnGameEventFn evt, EventSourceType type = EventSourceType.Any) {
        // Only EventSourceType.Any is handled, so any other type leaves every subscriber list
        // unchanged.
        switch (type) {
            case EventSourceType.Any: {
                m_onEvent += evt;
                break;
            }
        }
    }

    /// <summary>
    /// Subscribe to specified event.
    /// </summary>
    /// <param name="evt">Event.</param>
    public void Subscribe(OnGameEventFn evt, GameEvent evtType) {
        if(!m_onEventDB.ContainsKey(evtType)) {
            m_onEventDB.Add(evtType, evt);
        }
        else {
            // Combine appends, so handlers for one event run in the order they subscribed.
            // Subscribing the same delegate twice makes it run twice.
            m_onEventDB[evtType] = (OnGameEventFn)Delegate.Combine(m_onEventDB[evtType], evt);
        }
    }

    /// <summary>
    /// Unsubscribe to events.
    /// </summary>
    /// <param name="evt">Event.</param>
    public void Unsubscribe(OnGameEventFn evt) {
        // Removing a delegate that was never subscribed leaves the list unchanged.
        m_onEvent -= evt;
    }

    /// <summary>
    /// Unsubscribe to specified event.
    /// </summary>
    /// <param name="evt">Event.</param>
    public void Unsubscribe(OnGameEventFn evt, GameEvent evtType) {
        if(m_onEventDB.ContainsKey(evtType)) {
            // Remove takes out only the last matching occurrence. When the last handler is
            // removed, the key stays in the dictionary with a null value, and FireEvent's null
            // check skips it.
            m_onEventDB[evtType] = (OnGameEventFn)Delegate.Remove(m_onEventDB[evtType], evt);
        }
    }
}
