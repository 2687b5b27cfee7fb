// Stand-in for Unity's UnityEvent, UnityEvent<T0> and UnityAction: an event that scripts add
// listeners to and invoke; the listeners added at run time are not copied by Instantiate, those
// that a scene or prefab holds (Engine.AddPersistentListener: a target object, its method's name
// and a fixed argument or none) are, pointing at the copies, and are called first.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_listeners = new List<Delegate>();
        [SerializeField] List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        [Serializable]
        class PersistentCall
        {
            [SerializeField] internal Object m_target;
            [SerializeField] internal string m_methodName;
            [SerializeField] internal bool m_hasArgument;
            [SerializeField] internal object m_argument;
        }

        internal void AddPersistent(Object target, string methodName, bool hasArgument, object argument)
        {
            m_persistentCalls.Add(new PersistentCall { m_target = target, m_methodName = methodName, m_hasArgument = hasArgument, m_argument = argument });
        }

        // Calls the listeners that the scene or prefab holds, on targets not destroyed: with their
        // fixed argument, else with the event's own when the method takes one.
        internal void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_persistentCalls.ToArray())
            {
                if (call.m_target == null)
                    continue;
                object[] args = call.m_hasArgument ? new[] { call.m_argument } : eventArgs;
                MethodInfo method = null;
                for (Type t = call.m_target.GetType(); t != null && method == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == call.m_methodName && m.GetParameters().Length == args.Length)
                            method = m;
                if (method == null)
                    throw new MissingMethodException(call.m_target.GetType().Name, call.m_methodName);
                try
                {
                    method.Invoke(call.m_target, args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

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
            InvokePersistent(new object[0]);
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
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate d in Listeners())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
