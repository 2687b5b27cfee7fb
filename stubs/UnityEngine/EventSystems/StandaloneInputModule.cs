// Stand-in for Unity's StandaloneInputModule (with the touches of its TouchInputModule): run each
// frame by the EventSystem on its object, it takes the touches, or else mouse button 0 at
// Input.mousePosition, finds the top-most graphic under each pointer on the screen space canvases
// and sends the pointer events: enter and exit, down, up, click, and a drag (begin, drag, end)
// once the pointer has moved the event system's drag threshold from where it was pressed.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : UIBehaviour
    {
        const int k_mouseId = -1;

        readonly Dictionary<int, PointerEventData> m_pointers = new Dictionary<int, PointerEventData>();

        internal void Process()
        {
            if (Input.touchCount > 0)
            {
                foreach (Touch touch in Input.touches)
                    ProcessTouch(touch);
                return;
            }
            bool created;
            PointerEventData pointer = Pointer(k_mouseId, Input.mousePosition, out created);
            GameObject over = Canvas.Raycast(pointer.position);
            if (Input.GetMouseButtonDown(0))
                Press(pointer, over);
            if (Input.GetMouseButtonUp(0))
                Release(pointer, over);
            Hover(pointer, over);
            if (Input.GetMouseButton(0))
                Drag(pointer);
        }

        void ProcessTouch(Touch touch)
        {
            bool created;
            PointerEventData pointer = Pointer(touch.fingerId, touch.position, out created);
            GameObject over = Canvas.Raycast(pointer.position);
            if (created || touch.phase == TouchPhase.Began)
            {
                pointer.delta = Vector2.zero;
                Hover(pointer, over);
                Press(pointer, over);
            }
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                Release(pointer, over);
                Hover(pointer, null);
                m_pointers.Remove(touch.fingerId);
                return;
            }
            Hover(pointer, over);
            Drag(pointer);
        }

        // The pointer's data, with its movement since the last frame.
        PointerEventData Pointer(int id, Vector2 position, out bool created)
        {
            PointerEventData pointer;
            created = !m_pointers.TryGetValue(id, out pointer);
            if (created)
            {
                pointer = new PointerEventData(GetComponent<EventSystem>());
                pointer.pointerId = id;
                pointer.position = position;
                m_pointers[id] = pointer;
            }
            pointer.delta = position - pointer.position;
            pointer.position = position;
            pointer.button = PointerEventData.InputButton.Left;
            return pointer;
        }

        void Press(PointerEventData pointer, GameObject over)
        {
            pointer.eligibleForClick = true;
            pointer.delta = Vector2.zero;
            pointer.dragging = false;
            pointer.useDragThreshold = true;
            pointer.pressPosition = pointer.position;
            // The object that takes the press: the first up the hierarchy with a down handler,
            // or else the one that would take the click.
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, pointer, ExecuteEvents.pointerDownHandler);
            pointer.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (pointer.pointerDrag != null)
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.initializePotentialDrag);
        }

        void Release(PointerEventData pointer, GameObject over)
        {
            ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
            // A click when released over the object that took the press, with no drag between.
            if (pointer.pointerPress != null && pointer.eligibleForClick && pointer.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerClickHandler);
            pointer.eligibleForClick = false;
            pointer.pointerPress = null;
            if (pointer.pointerDrag != null && pointer.dragging)
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);
            pointer.dragging = false;
            pointer.pointerDrag = null;
        }

        void Drag(PointerEventData pointer)
        {
            if (!pointer.IsPointerMoving() || pointer.pointerDrag == null)
                return;
            if (!pointer.dragging)
            {
                EventSystem system = GetComponent<EventSystem>();
                float threshold = system != null ? system.pixelDragThreshold : 0f;
                if (pointer.useDragThreshold && (pointer.pressPosition - pointer.position).sqrMagnitude < threshold * threshold)
                    return;
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
                pointer.dragging = true;
            }
            // Once dragging, the pressed object (if another) is released and gets no click.
            if (pointer.pointerPress != pointer.pointerDrag)
            {
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                pointer.eligibleForClick = false;
                pointer.pointerPress = null;
            }
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
        }

        // Exit to the hovered objects that are no longer under the pointer, then enter to the new
        // ones: the object and its parents, the deepest first.
        void Hover(PointerEventData pointer, GameObject over)
        {
            if (over == pointer.pointerEnter && over != null)
                return;
            var chain = new List<GameObject>();
            for (Transform t = over != null ? over.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            foreach (GameObject go in pointer.hovered.ToArray())
                if (!chain.Contains(go))
                {
                    ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerExitHandler);
                    pointer.hovered.Remove(go);
                }
            pointer.pointerEnter = over;
            foreach (GameObject go in chain)
                if (!pointer.hovered.Contains(go))
                {
                    ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerEnterHandler);
                    pointer.hovered.Add(go);
                }
        }
    }
}
