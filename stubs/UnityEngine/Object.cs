// Stand-in for Unity's Object: the base of every engine object, with Unity's null for destroyed
// objects, Instantiate (a copy of the object tree and its serialized fields), Destroy and the
// scene-wide finds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        readonly int m_instanceId = s_nextId++;
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_instanceId; }
        public override int GetHashCode() { return m_instanceId; }
        /// <summary>
        /// For a destroyed object, any non-null argument that is not an Object (a string, say)
        /// counts as equal, since `as` gives null and == treats both sides as null; Unity returns
        /// false for such an argument.
        /// </summary>
        public override bool Equals(object other) { return this == other as Object; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // Destroy takes effect at the end of the frame; with a delay, after that much game time.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            Engine.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored and every object is destroyed at once; Unity refuses,
        /// with an error, to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsNull(obj))
                obj.DestroyNow();
        }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        internal virtual void DestroyNow() { m_destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.m_keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindAll(type))
                return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        // The array's element type is the type asked for, so callers may cast it to T[].
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindAll(type);
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; ++i)
                arr.SetValue(found[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        // Used by Cloner for objects that are not part of a GameObject tree (materials, textures,
        // scriptable objects): a copy of every field.
        internal virtual Object CloneAsset()
        {
            // MemberwiseClone is shallow: an array, list or class object held in a field is shared
            // with the original, whereas Unity's copy gets its own serialized data.
            Object copy = (Object)MemberwiseClone();
            typeof(Object).GetField("m_instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, s_nextId++);
            copy.name = name + "(Clone)";
            return copy;
        }
    }

    // Copies a GameObject tree as Unity's Instantiate does: the new objects get the serialized
    // fields of the originals, references inside the tree point at the copies, and the copies get
    // Awake and OnEnable before Instantiate returns.
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
                return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var pending = new List<KeyValuePair<Component, Component>>();
            GameObject copy = null;
            using (Engine.Defer(() => copy))
            {
                copy = CopyTree(srcGo, map, pending);
                copy.name = srcGo.name + "(Clone)";
                foreach (var pair in pending)
                    CopyFields(pair.Key, pair.Value, map);
                if (parent != null)
                    copy.transform.SetParent(parent, false);
                if (place)
                {
                    copy.transform.position = position;
                    copy.transform.rotation = rotation;
                }
            }
            Object result;
            return map.TryGetValue(original, out result) ? result : copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pending)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            if (src.transform is RectTransform)
                ((RectTransform)dst.AddComponentUninitialised(typeof(RectTransform))).CopyRect((RectTransform)src.transform);
            map[src.transform] = dst.transform;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.m_activeSelf = src.m_activeSelf;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform)
                    continue;
                Component nc = dst.AddComponentUninitialised(c.GetType());
                map[c] = nc;
                pending.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in src.transform.m_children)
            {
                GameObject cc = CopyTree(child.gameObject, map, pending);
                cc.transform.SetParent(dst.transform, false);
                cc.transform.localPosition = child.localPosition;
            }
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour)
                ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
            // The fields of Component, Behaviour and MonoBehaviour are the copy's own life (awoken,
            // enabled sent, started); `enabled` is copied above.
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || !(engineType || IsSerialized(f)))
                        continue;
                    if (engineType && f.Name.StartsWith("m_") == false && !IsSerialized(f))
                        continue;
                    if (engineType && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform) || f.Name == "m_instanceId"))
                        continue;
                    object v = CopyValue(f.GetValue(src), f.FieldType, map, engineType);
                    if (v != Skip)
                        f.SetValue(dst, v);
                }
            }
        }

        // What Unity does not serialize keeps the value that the new object's constructor gave it.
        static readonly object Skip = new object();

        static bool IsSerialized(FieldInfo f)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsStatic)
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>
        /// A null array, List or [Serializable] class field stays null in the copy, whereas Unity's
        /// serializer keeps no null for these and gives the copy an empty array or list or a new
        /// instance.
        /// </summary>
        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, bool engineType)
        {
            // Unity's serializer keeps no null string: the copy has an empty one.
            if (value == null)
                return type == typeof(string) ? "" : null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            if (value is Delegate)
                return engineType ? value : Skip;
            Array arr = value as Array;
            if (arr != null)
            {
                Array na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; ++i)
                {
                    object e = CopyValue(arr.GetValue(i), arr.GetType().GetElementType(), map, engineType);
                    na.SetValue(e == Skip ? null : e, i);
                }
                return na;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList nl = (IList)Activator.CreateInstance(vt);
                foreach (object e in src)
                {
                    object c = CopyValue(e, vt.GetGenericArguments()[0], map, engineType);
                    nl.Add(c == Skip ? null : c);
                }
                return nl;
            }
            if (vt.IsValueType)
            {
                if (vt.Assembly == typeof(Object).Assembly)
                    return value;
                object boxed = Activator.CreateInstance(vt);
                CopyObjectFields(value, boxed, map);
                return boxed;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false))
            {
                // Like Unity's serializer, a class without a parameterless constructor is made
                // without running one.
                object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(vt, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
                CopyObjectFields(value, copy, map);
                return copy;
            }
            return engineType ? value : Skip;
        }

        /// <summary>
        /// Nested serializable classes are copied to any depth, whereas Unity's serializer stops at
        /// a depth of 10.
        /// </summary>
        static void CopyObjectFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || !IsSerialized(f))
                        continue;
                    object v = CopyValue(f.GetValue(src), f.FieldType, map, false);
                    if (v != Skip)
                        f.SetValue(dst, v);
                }
            }
        }
    }
}
