// Stand-in for Unity's Resources and TextAsset: text assets are read from the program's
// Resources folder; other assets are those that the host added under their path.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            Object asset = Engine.FindResource(path);
            if (asset != null)
                return type.IsInstanceOfType(asset) ? asset : AsComponent(asset, type);
            if (!type.IsAssignableFrom(typeof(TextAsset)))
                return null;
            // Unlike Unity, which loads imported assets, this stub reads text assets straight from
            // files with these extensions in a folder on disk.
            foreach (string ext in s_textExtensions)
            {
                string file = Path.Combine(Engine.ResourcesFolder, path + ext);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        // Loading a prefab as one of its components gives that component of the prefab.
        static Object AsComponent(Object asset, Type type)
        {
            GameObject go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        /// <summary>
        /// Nothing is freed in this stub, here or in UnloadAsset: the operation comes back already
        /// done, while Unity unloads assets that nothing refers to.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_isDone = true, m_progress = 1f }; }
        public static void UnloadAsset(Object assetToUnload) { }
        // Every object of the type, inactive ones and prefabs included (a typed array).
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = new System.Collections.Generic.List<Object>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
            }
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; ++i)
                arr.SetValue(found[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }
}
