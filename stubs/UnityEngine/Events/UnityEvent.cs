// Stand-in for Unity's UnityEvent, UnityEvent<T0> and UnityAction: an event that scripts add
// listeners to and invoke; the listeners added at run time are not copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_listeners = new List<Delegate>();

        internal void Add(Delegate call)
        {
            if (call != null)
                m_listeners.Add(call);
        }

        // Every listener equal to the call goes.
        internal void Remove(Delegate call) { m_listeners.RemoveAll(d => d.Equals(call)); }

        public void RemoveAllListeners() { m_listeners.Clear(); }

        // The listeners as they were when Invoke began: one added or removed by a listener takes
        // effect from the next Invoke.
        internal Delegate[] Listeners() { return m_listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Listeners())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Listeners())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
