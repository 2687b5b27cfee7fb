/*
 * Game system that broadcasts numeric notifications, with an optional sub-code and EventArgs, to
 * subscribed receivers. The listener list is created lazily on first use.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A base class for all system cross domain monitor classes.
/// </summary>
public class SystemNotifier : GameSystem
{
    protected List<ISystemNotifyReceiver> m_listeners = null;

    public static SystemNotifier Instance
    {
        get
        {
            return Game.Acquire<SystemNotifier>();
        }
    }

    private List<ISystemNotifyReceiver> GetList()
    {
        if (m_listeners == null) m_listeners = new List<ISystemNotifyReceiver>();

        return m_listeners;
    }

    public override void OnStart()
    {
    }

    public override void OnShutdown()
    {
    }

    public override void OnUpdate()
    {
    }

    public void Subscribe(ISystemNotifyReceiver receiver)
    {
        // No duplicate check: a receiver subscribed twice is notified twice, and each Unsubscribe
        // removes one entry.
        GetList().Add(receiver);
    }

    public void Unsubscribe(ISystemNotifyReceiver receiver)
    {
        GetList().Remove(receiver);
    }

    public void Notify(uint notification, uint subnotification = 0, EventArgs args = null)
    {
        int listenerCount = GetList().Count;

        // Runs from the last subscriber to the first, so a receiver that unsubscribes itself
        // inside its callback does not shift the entries still to be visited.
        for (int i = listenerCount - 1; i >= 0; --i)
        {
            GetList()[i].OnSystemNotification(notification, subnotification, args);
        }
    }
}
