// Stand-in for the way Unity calls a script's messages: by name, through reflection, on the most
// derived class that declares the method, private or public; an exception is logged, not thrown.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

        // The methods of that name on the most derived class that declares one.
        static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            if (s_cache.TryGetValue((type, name), out found))
                return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                var list = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                        list.Add(m);
                if (list.Count > 0)
                {
                    found = list.ToArray();
                    break;
                }
            }
            s_cache[(type, name)] = found;
            return found;
        }

        public static bool Has(Component c, string name) { return Find(c.GetType(), name).Length > 0; }

        // Calls the message; returns whether the object had it. The result of a coroutine message
        // (an IEnumerator Start, say) is started as a coroutine.
        public static bool Send(Object c, string name, object arg, bool withArg)
        {
            MethodInfo[] methods = Find(c.GetType(), name);
            if (methods.Length == 0)
                return false;
            MethodInfo m = Pick(methods, arg, withArg);
            if (m == null)
                return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                object result = m.Invoke(m.IsStatic ? null : c, args);
                MonoBehaviour mb = c as MonoBehaviour;
                if (result is System.Collections.IEnumerator && mb != null)
                    mb.StartCoroutine((System.Collections.IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        static MethodInfo Pick(MethodInfo[] methods, object arg, bool withArg)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                    none = m;
                else if (withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                    return m;
            }
            if (none != null)
                return none;
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == 1 && !withArg)
                    return null;
            return null;
        }

        // SendMessage: every script of the object (enabled or not, as Unity does), if active.
        public static bool SendToObject(GameObject go, string name, object arg, bool withArg)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
                if (!c.m_destroyed && c is MonoBehaviour)
                    any |= Send(c, name, arg, withArg);
            return any;
        }
    }
}
