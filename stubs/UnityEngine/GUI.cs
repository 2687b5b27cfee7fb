// Stand-in for Unity's immediate-mode GUI and GUILayout: each frame's controls are kept as a list
// (kind, text, rectangle, GUI.color) that a host can print; a click given by text (GUI.Click)
// makes the first Button, Toggle, SelectionGrid or Toolbar item with that text answer it in the
// next OnGUI.
// Windows call their functions at once. GUILayout places its controls in rows of 20 units.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUIControl
    {
        public readonly string Kind;
        public readonly string Text;
        public readonly Rect Rect;
        public readonly Color Color;
        public GUIControl(string kind, string text, Rect rect, Color color) { Kind = kind; Text = text ?? ""; Rect = rect; Color = color; }
        public override string ToString() { return Kind + " \"" + Text + "\" " + Rect; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static List<GUIControl> s_drawing = new List<GUIControl>();
        static List<GUIControl> s_lastFrame = new List<GUIControl>();
        static readonly List<string> s_clicks = new List<string>();
        static readonly List<string> s_pendingClicks = new List<string>();

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        /// <summary>
        /// backgroundColor, contentColor, depth and matrix are kept but have no effect here; only
        /// color is recorded with each control.
        /// </summary>
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        // ---- for hosts and tests ----

        // The controls drawn in the last frame's OnGUI, in order.
        public static List<GUIControl> Controls { get { return s_lastFrame; } }
        // Clicks the control with this text in the next frame.
        public static void Click(string text) { s_pendingClicks.Add(text); }

        internal static void Reset()
        {
            s_drawing = new List<GUIControl>();
            s_lastFrame = new List<GUIControl>();
            s_clicks.Clear();
            s_pendingClicks.Clear();
            skin = new GUISkin();
            color = backgroundColor = contentColor = Color.white;
            enabled = true;
            matrix = Matrix4x4.identity;
        }

        internal static void BeginFrame()
        {
            s_drawing = new List<GUIControl>();
            s_clicks.Clear();
            s_clicks.AddRange(s_pendingClicks);
            s_pendingClicks.Clear();
            GUILayout.BeginFrame();
        }

        internal static void EndFrame()
        {
            s_lastFrame = s_drawing;
            // A click that no control took waits for the next frame.
            s_pendingClicks.AddRange(s_clicks);
            s_clicks.Clear();
        }

        internal static void Record(string kind, string text, Rect rect) { s_drawing.Add(new GUIControl(kind, text, rect, color)); }

        internal static bool TakeClick(string text)
        {
            if (!enabled || text == null || !s_clicks.Contains(text))
                return false;
            s_clicks.Remove(text);
            changed = true;
            return true;
        }

        static string Text(GUIContent c) { return c == null ? "" : c.text; }

        // ---- Unity's controls ----

        public static void Label(Rect position, string text) { Record("Label", text, position); }
        /// <summary>
        /// The style is ignored here, as in every overload that takes one; Unity draws the control
        /// with it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text, position); }
        public static void Label(Rect position, GUIContent content) { Record("Label", Text(content), position); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", Text(content), position); }
        public static void Label(Rect position, Texture image) { Record("Label", image == null ? "" : image.name, position); }
        public static void Box(Rect position, string text) { Record("Box", text, position); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", text, position); }
        public static void Box(Rect position, GUIContent content) { Record("Box", Text(content), position); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", Text(content), position); }
        public static void DrawTexture(Rect position, Texture image) { Record("Texture", image == null ? "" : image.name, position); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }

        /// <summary>
        /// Returns true only when a click queued by GUI.Click matches the text exactly; Unity
        /// returns true when the mouse is released over the button.
        /// </summary>
        public static bool Button(Rect position, string text) { Record("Button", text, position); return TakeClick(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
        public static bool Button(Rect position, GUIContent content) { return Button(position, Text(content)); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Button(position, Text(content)); }
        public static bool Toggle(Rect position, bool value, string text)
        {
            Record("Toggle", (value ? "[x] " : "[ ] ") + text, position);
            return TakeClick(text) ? !value : value;
        }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, text); }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, Text(content)); }

        internal static int Grid(string kind, Rect position, int selected, string[] texts)
        {
            int result = selected;
            for (int i = 0; i < texts.Length; ++i)
            {
                Record(kind, (i == selected ? "(*) " : "( ) ") + texts[i], position);
                if (TakeClick(texts[i]))
                    result = i;
            }
            return result;
        }
        /// <summary>
        /// xCount is ignored and each item is recorded with the whole rectangle; Unity splits the
        /// rectangle into xCount columns.
        /// </summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return Grid("SelectionGrid", position, selected, texts); }
        public static int Toolbar(Rect position, int selected, string[] texts) { return Grid("Toolbar", position, selected, texts); }

        /// <summary>
        /// The scroll position is returned unchanged and viewRect is ignored; in Unity the user can
        /// scroll, and the new position is returned.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Record("ScrollView", "", position);
            return scrollPosition;
        }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            return BeginScrollView(position, scrollPosition, viewRect);
        }
        public static void EndScrollView() { }

        /// <summary>
        /// The rectangle comes back unchanged, and DragWindow below does nothing; in Unity a
        /// dragged window returns its new position.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Record("Window", text, clientRect);
            GUILayout.BeginWindow(clientRect);
            func(id);
            GUILayout.EndWindow();
            return clientRect;
        }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public sealed class GUILayoutOption
    {
        internal readonly float m_width, m_height;
        internal GUILayoutOption(float width, float height) { m_width = width; m_height = height; }
    }

    public static class GUILayout
    {
        const float Row = 20f;
        const float Spacing = 4f;

        class Group
        {
            public Rect m_rect;
            public bool m_horizontal;
            public float m_cursor;
        }

        static readonly Stack<Group> s_groups = new Stack<Group>();

        internal static void BeginFrame()
        {
            s_groups.Clear();
            s_groups.Push(new Group { m_rect = new Rect(0, 0, Screen.width, Screen.height) });
        }

        internal static void BeginWindow(Rect r) { s_groups.Push(new Group { m_rect = new Rect(r.x + 6, r.y + 20, r.width - 12, r.height - 26) }); }
        internal static void EndWindow() { Pop(); }

        static void Pop()
        {
            if (s_groups.Count > 1)
                s_groups.Pop();
        }

        static Rect Next(string text, GUILayoutOption[] options)
        {
            if (s_groups.Count == 0)
                BeginFrame();
            Group g = s_groups.Peek();
            // Width in a horizontal group is estimated as 8 units a character plus 16, so "OK"
            // gets 32; Unity measures the text with the style.
            float w = g.m_horizontal ? Mathf.Min(g.m_rect.width, 8f * (text ?? "").Length + 16f) : g.m_rect.width;
            float h = Row;
            if (options != null)
                foreach (GUILayoutOption o in options)
                {
                    if (o.m_width > 0f) w = o.m_width;
                    if (o.m_height > 0f) h = o.m_height;
                }
            Rect r = g.m_horizontal ? new Rect(g.m_rect.x + g.m_cursor, g.m_rect.y, w, h) : new Rect(g.m_rect.x, g.m_rect.y + g.m_cursor, w, h);
            g.m_cursor += (g.m_horizontal ? w : h) + Spacing;
            return r;
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width, 0f); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(0f, height); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text, Next(text, options)); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(text, options); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("Box", text, Next(text, options)); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(text, options), text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(text, options); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggle(Next(text, options), value, text); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            int rows = (texts.Length + xCount - 1) / Mathf.Max(1, xCount);
            Rect r = Next("", options);
            Group g = s_groups.Peek();
            if (!g.m_horizontal && rows > 1)
                g.m_cursor += (rows - 1) * (Row + Spacing);
            r.height = rows * Row + (rows - 1) * Spacing;
            return GUI.Grid("SelectionGrid", r, selected, texts);
        }
        public static void Space(float pixels)
        {
            if (s_groups.Count > 0)
                s_groups.Peek().m_cursor += pixels;
        }

        public static void BeginArea(Rect screenRect) { s_groups.Push(new Group { m_rect = screenRect }); }
        public static void EndArea() { Pop(); }
        public static void BeginVertical(params GUILayoutOption[] options) { BeginGroup(false, options); }
        public static void EndVertical() { EndGroup(); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { BeginGroup(true, options); }
        public static void EndHorizontal() { EndGroup(); }

        static void BeginGroup(bool horizontal, GUILayoutOption[] options)
        {
            Group parent = s_groups.Peek();
            Rect r = parent.m_horizontal
                ? new Rect(parent.m_rect.x + parent.m_cursor, parent.m_rect.y, parent.m_rect.width - parent.m_cursor, parent.m_rect.height)
                : new Rect(parent.m_rect.x, parent.m_rect.y + parent.m_cursor, parent.m_rect.width, parent.m_rect.height - parent.m_cursor);
            s_groups.Push(new Group { m_rect = r, m_horizontal = horizontal });
        }

        static void EndGroup()
        {
            if (s_groups.Count < 2)
                return;
            Group g = s_groups.Pop();
            Group parent = s_groups.Peek();
            // A horizontal group inside a vertical one advances its parent by one row plus
            // spacing, whatever its contents; Unity uses the group's measured height.
            float size = g.m_horizontal == parent.m_horizontal ? g.m_cursor : (g.m_horizontal ? Row + Spacing : g.m_cursor);
            parent.m_cursor += size;
        }

        /// <summary>
        /// The options are ignored and the window keeps its given size; Unity's GUILayout.Window
        /// sizes the window to fit its contents.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return GUI.Window(id, screenRect, func, text);
        }
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
}
