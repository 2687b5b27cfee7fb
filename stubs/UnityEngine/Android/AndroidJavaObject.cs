// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJavaRunnable): there is no Java here, so each call on a Java class or object goes to
// AndroidDevice.Java, which a host or test sets to play the device's part; with none set nothing
// is called and each call answers the empty value of its type ("" for a string, false, 0, an empty
// object). A proxy's methods are called by name through Invoke, as Java calls them.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
            AndroidDevice.Ask(className, "<init>", args);
        }

        // An object that Java handed back: no constructor ran for it.
        internal AndroidJavaObject(string className, bool fromJava) { m_className = className; }

        public void Call(string methodName, params object[] args) { AndroidDevice.Ask(m_className, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Ask(m_className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return AndroidDevice.Answer<T>(AndroidDevice.Ask(m_className, methodName, args)); }
        public T GetStatic<T>(string fieldName) { return AndroidDevice.Answer<T>(AndroidDevice.Ask(m_className, fieldName, new object[0])); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    // A C# object that stands for a Java interface; Java calls its methods by name.
    public class AndroidJavaProxy
    {
        readonly string m_javaInterface;

        public AndroidJavaProxy(string javaInterface) { m_javaInterface = javaInterface; }

        // Calls the C# method of that name with these arguments, as the Java side does.
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null)
            {
                Debug.LogError("No such proxy method: " + m_javaInterface + "." + methodName);
                return null;
            }
            return m.Invoke(this, args) as AndroidJavaObject;
        }
    }

    public delegate void AndroidJavaRunnable();

    // The host's or a test's stand-in for the device's Java side (Unity has no such class).
    public static class AndroidDevice
    {
        // Gets each call made on Java: the class (of the object called, or the class for a static
        // call), the member ("<init>" for a constructor, the field's name for GetStatic) and the
        // arguments; what it returns is the call's answer.
        public delegate object Handler(string className, string member, object[] args);

        public static Handler Java;

        internal static object Ask(string className, string member, object[] args)
        {
            return Java != null ? Java(className, member, args ?? new object[0]) : null;
        }

        internal static T Answer<T>(object answer)
        {
            if (answer is T)
                return (T)answer;
            Type t = typeof(T);
            if (answer != null && t.IsPrimitive)
                return (T)Convert.ChangeType(answer, t);
            if (t == typeof(string))
                return (T)(object)"";
            if (t.IsArray)
                return (T)(object)Array.CreateInstance(t.GetElementType(), 0);
            if (t == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("java.lang.Object", true);
            return default(T);
        }

        internal static void Reset() { Java = null; }
    }
}
