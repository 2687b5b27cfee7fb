// Stand-in for NGUI's UICamera: the UI's event camera. Each frame the first enabled one reads the
// touches (or else the mouse) from Input into its static state: the touches held, the id of the
// touch of the current event (-1 for the left mouse button) and where the last event happened.
// selectedObject is the object that has the UI's selection. No hit testing is done, and nothing is
// drawn; the host sends the click and hover messages itself.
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

    static UICamera()
    {
        Engine.Resetting += () =>
        {
            activeTouches.Clear();
            currentTouchID = -100;
            lastEventPosition = Vector2.zero;
            selectedObject = null;
            s_lastFrame = -1;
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
            foreach (Touch t in Input.touches)
            {
                currentTouchID = t.fingerId;
                lastEventPosition = t.position;
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    activeTouches.Add(new MouseOrTouch { touchID = t.fingerId, pos = t.position, delta = t.deltaPosition });
            }
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            currentTouchID = -1;
            lastEventPosition = Input.mousePosition;
        }
    }
}
