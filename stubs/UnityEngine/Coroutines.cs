// Stand-in for Unity's coroutine scheduler and Invoke timers: a coroutine runs to its first yield
// when started, then resumes after Update (null, WaitForSeconds, a finished Coroutine, an
// AsyncOperation or WWW that is done), after FixedUpdate (WaitForFixedUpdate) or at the end of the
// frame (WaitForEndOfFrame); a nested IEnumerator runs inside it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    static class Coroutines
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        static readonly List<Coroutine> s_running = new List<Coroutine>();

        public static void Clear() { s_running.Clear(); }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            var co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            co.m_stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return co;
            }
            s_running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.m_lastFrame = Time.frameCount;
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                Wait(co, y);
                return;
            }
        }

        static void Wait(Coroutine co, object y)
        {
            co.m_phase = Phase.Update;
            co.m_waitUntil = null;
            if (y is WaitForSeconds)
            {
                float until = Time.time + ((WaitForSeconds)y).m_seconds;
                co.m_waitUntil = () => Time.time >= until;
            }
            else if (y is WaitForEndOfFrame)
                co.m_phase = Phase.EndOfFrame;
            else if (y is WaitForFixedUpdate)
                co.m_phase = Phase.FixedUpdate;
            else if (y is Coroutine)
            {
                Coroutine other = (Coroutine)y;
                co.m_waitUntil = () => other.m_done;
            }
            else if (y is AsyncOperation)
            {
                AsyncOperation op = (AsyncOperation)y;
                co.m_waitUntil = () => op.isDone;
            }
            else if (y is IWaitable)
            {
                IWaitable w = (IWaitable)y;
                co.m_waitUntil = () => !w.KeepWaiting;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_running.Remove(co);
        }

        public static void Resume(Phase phase)
        {
            foreach (Coroutine co in s_running.ToArray())
            {
                if (co.m_done || co.m_phase != phase)
                    continue;
                if (co.m_owner.m_destroyed)
                {
                    Finish(co);
                    continue;
                }
                if (co.m_waitUntil != null && !co.m_waitUntil())
                    continue;
                // A coroutine that yielded during this frame's Update resumes in the next frame.
                if (phase == Phase.Update && co.m_lastFrame == Time.frameCount && co.m_waitUntil == null)
                    continue;
                Advance(co);
            }
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_running.ToArray())
                if (co.m_owner == owner && co.m_root == routine)
                    Finish(co);
        }

        public static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_running.ToArray())
                if (co.m_owner == owner && co.m_methodName == methodName)
                    Finish(co);
        }

        public static void Stop(Coroutine co)
        {
            if (co != null)
                Finish(co);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_running.ToArray())
                if (ReferenceEquals(co.m_owner, owner))
                    Finish(co);
        }
    }

    // A yield that waits while KeepWaiting is true (the stand-in's WWW, say).
    interface IWaitable
    {
        bool KeepWaiting { get; }
    }

    static class Invokes
    {
        class Entry
        {
            public MonoBehaviour m_owner;
            public string m_method;
            public float m_time;
            public float m_repeat;
        }

        static readonly List<Entry> s_entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_entries.Add(new Entry { m_owner = owner, m_method = method, m_time = Time.time + delay, m_repeat = repeat });
        }

        public static void Run()
        {
            foreach (Entry e in s_entries.ToArray())
            {
                if (e.m_owner.m_destroyed)
                {
                    s_entries.Remove(e);
                    continue;
                }
                if (Time.time < e.m_time || !s_entries.Contains(e))
                    continue;
                if (e.m_repeat > 0f)
                    e.m_time += e.m_repeat;
                else
                    s_entries.Remove(e);
                if (e.m_owner.gameObject.activeInHierarchy)
                    Messages.Send(e.m_owner, e.m_method, null, false);
            }
        }

        public static void Cancel(MonoBehaviour owner, string method) { s_entries.RemoveAll(e => e.m_owner == owner && e.m_method == method); }
        public static void CancelAll(MonoBehaviour owner) { s_entries.RemoveAll(e => ReferenceEquals(e.m_owner, owner)); }
        public static bool IsInvoking(MonoBehaviour owner, string method) { return s_entries.Exists(e => e.m_owner == owner && (method == null || e.m_method == method)); }
        public static void Clear() { s_entries.Clear(); }
    }
}
