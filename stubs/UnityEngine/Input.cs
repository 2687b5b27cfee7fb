// Stand-in for Unity's Input: keys, buttons, axes, the mouse and touches, as a host or a test sets
// them (SetKey, PressKey, SetButton, SetAxis, ...); a key is down in the first frame it is held
// and up in the first frame after.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> s_held = new HashSet<string>();
        static HashSet<string> s_previous = new HashSet<string>();
        static HashSet<string> s_current = new HashSet<string>();
        static readonly HashSet<string> s_releaseAfterFrame = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly List<Touch> s_touches = new List<Touch>();
        static string[] s_joysticks = new string[0];

        public static Vector3 mousePosition { get; set; }
        public static bool anyKey { get { return s_current.Count > 0; } }
        public static bool anyKeyDown
        {
            get
            {
                foreach (string k in s_current)
                    if (!s_previous.Contains(k))
                        return true;
                return false;
            }
        }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static bool GetKey(KeyCode key) { return s_current.Contains(Name(key)); }
        public static bool GetKeyDown(KeyCode keyCode) { return Down(Name(keyCode)); }
        public static bool GetKeyUp(KeyCode keyCode) { return Up(Name(keyCode)); }
        public static bool GetKey(string name) { return s_current.Contains(Name(KeyFromName(name))); }
        public static bool GetKeyDown(string name) { return Down(Name(KeyFromName(name))); }
        public static bool GetKeyUp(string name) { return Up(Name(KeyFromName(name))); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Virtual buttons, by the name the input settings would give them.
        public static bool GetButton(string name) { return s_current.Contains("button:" + name); }
        /// <summary>
        /// A button name never set reads false here and in the two calls around it; Unity throws
        /// for a button its input settings do not define.
        /// </summary>
        public static bool GetButtonDown(string name) { return Down("button:" + name); }
        public static bool GetButtonUp(string name) { return Up("button:" + name); }

        /// <summary>
        /// An axis never set reads 0 here, and a set value comes back unsmoothed; Unity throws for
        /// an axis its input settings lack, and it smooths keyboard axes.
        /// </summary>
        public static float GetAxis(string name)
        {
            float v;
            return s_axes.TryGetValue(name, out v) ? v : 0f;
        }
        /// <summary>
        /// Only the sign survives, so a set 0.3 reads 1; Unity's raw value keeps a joystick axis's
        /// analog size.
        /// </summary>
        public static float GetAxisRaw(string name)
        {
            float v = GetAxis(name);
            return v > 0f ? 1f : v < 0f ? -1f : 0f;
        }
        public static string[] GetJoystickNames() { return (string[])s_joysticks.Clone(); }
        /// <summary>
        /// Only the axes are cleared here; held keys and buttons stay down, while Unity resets all
        /// input.
        /// </summary>
        public static void ResetInputAxes() { s_axes.Clear(); }

        // ---- set by the host or a test ----

        public static void SetKey(KeyCode key, bool held) { Set(Name(key), held); }
        // Holds the key for the next frame only.
        public static void PressKey(KeyCode key)
        {
            Set(Name(key), true);
            s_releaseAfterFrame.Add(Name(key));
        }
        public static void SetButton(string name, bool held) { Set("button:" + name, held); }
        public static void PressButton(string name)
        {
            Set("button:" + name, true);
            s_releaseAfterFrame.Add("button:" + name);
        }
        public static void SetAxis(string name, float value) { s_axes[name] = value; }
        public static void SetJoystickNames(params string[] names) { s_joysticks = names ?? new string[0]; }
        public static void SetTouches(params Touch[] touches)
        {
            s_touches.Clear();
            if (touches != null)
                s_touches.AddRange(touches);
        }

        static void Set(string key, bool held)
        {
            if (held)
                s_held.Add(key);
            else
                s_held.Remove(key);
        }

        static bool Down(string key) { return s_current.Contains(key) && !s_previous.Contains(key); }
        static bool Up(string key) { return !s_current.Contains(key) && s_previous.Contains(key); }
        static string Name(KeyCode key) { return key.ToString(); }

        // Unity's key names: "a", "1", "space", "left shift", "up", "[1]", "f1", "joystick button 0".
        static KeyCode KeyFromName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z')
                return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
                return KeyCode.Alpha0 + (n[0] - '0');
            if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1]))
                return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
            }
            if (n.StartsWith("joystick button "))
                return KeyCode.JoystickButton0 + int.Parse(n.Substring(16));
            if (n.StartsWith("joystick ") && n.Contains(" button "))
            {
                string[] p = n.Split(' ');
                return KeyCode.Joystick1Button0 + (int.Parse(p[1]) - 1) * 20 + int.Parse(p[3]);
            }
            if (n.StartsWith("mouse "))
                return KeyCode.Mouse0 + int.Parse(n.Substring(6));
            // Unity names that differ from the KeyCode, such as "left ctrl" or "right cmd", fail
            // this match and throw, though Unity accepts them.
            string compact = n.Replace(" ", "");
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                if (k.ToString().ToLowerInvariant() == compact)
                    return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_previous.Clear();
            s_current.Clear();
            s_releaseAfterFrame.Clear();
            s_axes.Clear();
            s_touches.Clear();
            s_joysticks = new string[0];
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            s_previous = s_current;
            s_current = new HashSet<string>(s_held);
        }

        internal static void EndFrame()
        {
            foreach (string k in s_releaseAfterFrame)
                s_held.Remove(k);
            s_releaseAfterFrame.Clear();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }
}
