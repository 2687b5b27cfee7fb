// Stand-in for Unity's ExecuteEvents: sends an event to the components of an object that handle
// it (active and enabled ones), finds the object up the hierarchy that handles an event, and holds
// the functions that call each handler interface.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static readonly EventFunction<IPointerEnterHandler> s_pointerEnterHandler = (h, d) => h.OnPointerEnter(Pointer(d));
        static readonly EventFunction<IPointerExitHandler> s_pointerExitHandler = (h, d) => h.OnPointerExit(Pointer(d));
        static readonly EventFunction<IPointerDownHandler> s_pointerDownHandler = (h, d) => h.OnPointerDown(Pointer(d));
        static readonly EventFunction<IPointerUpHandler> s_pointerUpHandler = (h, d) => h.OnPointerUp(Pointer(d));
        static readonly EventFunction<IPointerClickHandler> s_pointerClickHandler = (h, d) => h.OnPointerClick(Pointer(d));
        static readonly EventFunction<IInitializePotentialDragHandler> s_initializePotentialDrag = (h, d) => h.OnInitializePotentialDrag(Pointer(d));
        static readonly EventFunction<IBeginDragHandler> s_beginDragHandler = (h, d) => h.OnBeginDrag(Pointer(d));
        static readonly EventFunction<IDragHandler> s_dragHandler = (h, d) => h.OnDrag(Pointer(d));
        static readonly EventFunction<IEndDragHandler> s_endDragHandler = (h, d) => h.OnEndDrag(Pointer(d));

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return s_pointerEnterHandler; } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return s_pointerExitHandler; } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_pointerDownHandler; } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return s_pointerUpHandler; } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_pointerClickHandler; } }
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return s_initializePotentialDrag; } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return s_beginDragHandler; } }
        public static EventFunction<IDragHandler> dragHandler { get { return s_dragHandler; } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return s_endDragHandler; } }

        static PointerEventData Pointer(BaseEventData data)
        {
            PointerEventData pointer = data as PointerEventData;
            if (pointer == null)
                throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting PointerEventData");
            return pointer;
        }

        // Calls the handler on each of the object's components that implements T and is active and
        // enabled; an exception is logged. Returns whether any handled it.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Sends the event to the first object from root upwards that handles it; returns that object.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction))
                    return t.gameObject;
            return null;
        }

        // The first object from root upwards with a component that handles T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy)
                return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (c is T && (b == null || b.isActiveAndEnabled))
                    list.Add((T)(object)c);
            }
            return list;
        }
    }
}
