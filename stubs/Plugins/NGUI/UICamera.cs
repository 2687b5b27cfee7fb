// Stand-in for NGUI's UICamera: the UI's event camera. Each frame the first enabled one reads the
// touches (or else the left mouse button) from Input into its static state: the touches held, the
// id of the touch of the current event (-1 for the left mouse button) and where the last event
// happened. It sends NGUI's messages to the object under a touch: OnPress(true) when the touch
// begins, OnDrag(delta) to that object while the touch moves, OnPress(false) when it ends, and
// OnClick when it ends over the object it began on. The object under a point is the one with an
// enabled collider, on a layer that a UI camera draws, whose widget rectangle (or else collider
// bounds) holds the point as that camera sees it, and that shows (its own and its parents' alpha
// above zero); of several, the widget of the greatest depth. selectedObject is the object that has
// the UI's selection. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public int touchID;
        public Vector2 pos;
        public Vector2 delta;
    }

    public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();
    public static int currentTouchID = -100;
    public static Vector2 lastEventPosition = Vector2.zero;
    public static GameObject selectedObject;

    static int s_lastFrame = -1;
    // Per touch id: the object it pressed and where it was last frame.
    static readonly Dictionary<int, GameObject> s_pressed = new Dictionary<int, GameObject>();
    static readonly Dictionary<int, Vector2> s_lastPos = new Dictionary<int, Vector2>();

    static UICamera()
    {
        Engine.Resetting += () =>
        {
            activeTouches.Clear();
            currentTouchID = -100;
            lastEventPosition = Vector2.zero;
            selectedObject = null;
            s_lastFrame = -1;
            s_pressed.Clear();
            s_lastPos.Clear();
        };
    }

    // The enabled UI camera whose camera sees this layer.
    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera uc in Object.FindObjectsOfType<UICamera>())
        {
            Camera cam = uc.GetComponent<Camera>();
            if (uc.enabled && cam != null && (cam.cullingMask & mask) != 0)
                return uc;
        }
        return null;
    }

    void Update()
    {
        if (s_lastFrame == Time.frameCount)
            return;
        s_lastFrame = Time.frameCount;

        activeTouches.Clear();
        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            foreach (Touch t in touches)
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    activeTouches.Add(new MouseOrTouch { touchID = t.fingerId, pos = t.position, delta = t.deltaPosition });
            foreach (Touch t in touches)
                Process(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            Process(-1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        }
    }

    static void Process(int id, Vector2 pos, bool began, bool ended)
    {
        currentTouchID = id;
        lastEventPosition = pos;
        GameObject pressed;
        if (began || !s_pressed.ContainsKey(id))
        {
            pressed = Raycast(pos);
            s_pressed[id] = pressed;
            if (pressed != null)
                pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            pressed = s_pressed[id];
            Vector2 delta = pos - s_lastPos[id];
            if (pressed != null && delta != Vector2.zero)
                pressed.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        }
        s_lastPos[id] = pos;
        if (!ended)
            return;
        s_pressed.Remove(id);
        s_lastPos.Remove(id);
        if (pressed == null)
            return;
        pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (pressed != null && Raycast(pos) == pressed)
            pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    // The object that a touch at this screen point reaches, or null.
    static GameObject Raycast(Vector2 pos)
    {
        GameObject best = null;
        int bestDepth = int.MinValue;
        foreach (UICamera uc in Object.FindObjectsOfType<UICamera>())
        {
            Camera cam = uc.GetComponent<Camera>();
            if (!uc.enabled || cam == null || !cam.enabled)
                continue;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (cam.cullingMask & (1 << c.gameObject.layer)) == 0 || !Shows(c.transform))
                    continue;
                UIWidget w = c.GetComponent<UIWidget>();
                Vector3 a, b;
                if (w != null)
                {
                    Vector3[] corners = w.worldCorners;
                    a = cam.WorldToScreenPoint(corners[0]);
                    b = cam.WorldToScreenPoint(corners[2]);
                }
                else
                {
                    a = cam.WorldToScreenPoint(c.bounds.min);
                    b = cam.WorldToScreenPoint(c.bounds.max);
                }
                if (pos.x < Mathf.Min(a.x, b.x) || pos.x > Mathf.Max(a.x, b.x) || pos.y < Mathf.Min(a.y, b.y) || pos.y > Mathf.Max(a.y, b.y))
                    continue;
                int depth = w != null ? w.depth : 0;
                if (best == null || depth > bestDepth)
                {
                    best = c.gameObject;
                    bestDepth = depth;
                }
            }
        }
        return best;
    }

    // Drawn at all: no rectangle on the object or above it is fully transparent.
    static bool Shows(Transform t)
    {
        for (; t != null; t = t.parent)
            foreach (UIRect r in t.GetComponents<UIRect>())
                if (r.alpha < 0.001f)
                    return false;
        return true;
    }
}
