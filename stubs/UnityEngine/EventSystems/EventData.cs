// Stand-in for Unity's BaseEventData and PointerEventData: what an event handler is told about
// the pointer (position, movement, where it was pressed, which objects it pressed and drags).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        // The event system that sends the event (null for one that a script makes without one).
        internal readonly EventSystem m_eventSystem;

        public BaseEventData(EventSystem eventSystem) { m_eventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            useDragThreshold = true;
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        // The pointer's object and its parents, which have been sent the enter event.
        public List<GameObject> hovered = new List<GameObject>();

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }
}
