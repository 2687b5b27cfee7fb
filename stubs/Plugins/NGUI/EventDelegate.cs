// Stand-in for NGUI's EventDelegate: a callback kept in a list (a button's onClick, a tween's
// onFinished, a slider's onChange) and the static Add/Remove/Execute that manage such lists. A
// callback on a script keeps its target and method name, so a copy made by Instantiate calls the
// copied script; a destroyed target is skipped.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    // Removed from its list after it has run once.
    public bool oneShot;

    [SerializeField] MonoBehaviour m_target;
    [SerializeField] string m_methodName;
    Callback m_callback;

    public EventDelegate() { }

    public EventDelegate(Callback call)
    {
        m_callback = call;
        MonoBehaviour mb = call != null ? call.Target as MonoBehaviour : null;
        // A lambda's compiler-made method cannot be found again by name on a copy.
        if (mb != null && !call.Method.Name.Contains("<"))
        {
            m_target = mb;
            m_methodName = call.Method.Name;
        }
    }

    bool Matches(Callback call)
    {
        if (call == null)
            return false;
        if (m_callback != null && m_callback.Equals(call))
            return true;
        return m_methodName != null && ReferenceEquals(call.Target, m_target) && call.Method.Name == m_methodName;
    }

    Callback Resolve()
    {
        if (m_methodName != null)
        {
            if (m_target == null)
                return null;
            if (m_callback == null || !ReferenceEquals(m_callback.Target, m_target))
            {
                m_callback = null;
                for (Type t = m_target.GetType(); t != null && m_callback == null; t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(m_methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null && m.ReturnType == typeof(void))
                        m_callback = (Callback)Delegate.CreateDelegate(typeof(Callback), m_target, m);
                }
            }
        }
        return m_callback;
    }

    // Runs the callback; false when there is none or its target was destroyed.
    public bool Execute()
    {
        Callback call = Resolve();
        if (call == null)
            return false;
        call();
        return true;
    }

    // Runs every delegate of the list in order. A callback may add to or remove from the list while
    // it runs; one-shot delegates leave the list after running.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            if (i >= list.Count || list[i] != del)
                continue;
            if (del.oneShot)
                list.RemoveAt(i);
            else
                ++i;
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    // Adds the callback unless the list already holds it; returns the list's delegate for it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
            return null;
        foreach (EventDelegate del in list)
            if (del != null && del.Matches(callback))
                return del;
        EventDelegate added = new EventDelegate(callback);
        added.oneShot = oneShot;
        list.Add(added);
        return added;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null || list.Contains(ev))
            return;
        list.Add(ev);
    }

    // Removes the first delegate that calls this callback; false when there was none.
    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
            return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Matches(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
