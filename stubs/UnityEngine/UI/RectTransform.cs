// Stand-in for Unity's RectTransform: a Transform with a rectangle placed by anchors in its
// parent's rectangle, a pivot and a size; anchoredPosition is the pivot's place from the anchors'
// reference point, kept when the parent's rectangle or the anchors change, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_sizeDelta = new Vector2(100f, 100f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_keptPosition;

        public Vector2 anchorMin { get { return m_anchorMin; } set { ChangeRect(value, m_anchorMax, m_sizeDelta, m_pivot); } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { ChangeRect(m_anchorMin, value, m_sizeDelta, m_pivot); } }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { ChangeRect(m_anchorMin, m_anchorMax, value, m_pivot); } }
        public Vector2 pivot { get { return m_pivot; } set { ChangeRect(m_anchorMin, m_anchorMax, m_sizeDelta, value); } }

        // The rectangle in this transform's own space: the pivot is at the origin.
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, m_anchorMax - m_anchorMin) + m_sizeDelta;
                return new Rect(-Vector2.Scale(m_pivot, size), size);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 l = localPosition;
                return new Vector2(l.x, l.y) - AnchorReference();
            }
            set
            {
                Vector2 p = AnchorReference() + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        // The lower left and upper right corners from the lower left and upper right anchors.
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                Vector2 position = anchoredPosition + Vector2.Scale(d, Vector2.one - m_pivot);
                sizeDelta = m_sizeDelta - d;
                anchoredPosition = position;
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                Vector2 position = anchoredPosition + Vector2.Scale(d, m_pivot);
                sizeDelta = m_sizeDelta + d;
                anchoredPosition = position;
            }
        }

        // The rectangle's corners in world space: lower left, upper left, upper right, lower right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference()
        {
            Rect p = ParentRect;
            Vector2 anchor = m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot);
            return p.min + Vector2.Scale(p.size, anchor);
        }

        // Changes the rectangle; this transform and the ones below it keep their anchoredPosition.
        void ChangeRect(Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta, Vector2 pivot)
        {
            if (anchorMin.Equals(m_anchorMin) && anchorMax.Equals(m_anchorMax) && sizeDelta.Equals(m_sizeDelta) && pivot.Equals(m_pivot))
                return;
            var kept = new List<KeyValuePair<RectTransform, Vector2>>();
            Keep(this, kept);
            m_anchorMin = anchorMin;
            m_anchorMax = anchorMax;
            m_sizeDelta = sizeDelta;
            m_pivot = pivot;
            foreach (var k in kept)
                k.Key.anchoredPosition = k.Value;
        }

        static void Keep(RectTransform t, List<KeyValuePair<RectTransform, Vector2>> kept)
        {
            kept.Add(new KeyValuePair<RectTransform, Vector2>(t, t.anchoredPosition));
            foreach (Transform child in t.m_children)
            {
                RectTransform rt = child as RectTransform;
                if (rt != null)
                    Keep(rt, kept);
            }
        }

        // Set without a kept world position, a RectTransform keeps its anchoredPosition.
        internal override void ParentChanging() { m_keptPosition = anchoredPosition; }
        internal override void ParentChanged(bool worldPositionStays)
        {
            if (!worldPositionStays)
                anchoredPosition = m_keptPosition;
        }

        // Where a point of the screen falls on this rectangle's plane, in its own space; screen
        // space canvases have screen pixels as world units.
        internal bool ScreenToLocal(Vector2 screenPoint, out Vector2 local)
        {
            Plane plane = new Plane(rotation * Vector3.back, position);
            Ray ray = new Ray(new Vector3(screenPoint.x, screenPoint.y, position.z - 1000f), Vector3.forward);
            float enter;
            if (!plane.Raycast(ray, out enter))
            {
                local = Vector2.zero;
                return false;
            }
            Vector3 l = InverseTransformPoint(ray.GetPoint(enter));
            local = new Vector2(l.x, l.y);
            return true;
        }

        internal bool ContainsScreenPoint(Vector2 screenPoint)
        {
            Vector2 local;
            return ScreenToLocal(screenPoint, out local) && rect.Contains(local);
        }

        // A layout group's placing: the child's edge at inset from the parent's left (x) or top
        // (y) edge, with that size.
        internal void SetInsetAndSize(int axis, float inset, float size)
        {
            Vector2 min = m_anchorMin, max = m_anchorMax, delta = m_sizeDelta;
            min[axis] = max[axis] = axis == 0 ? 0f : 1f;
            delta[axis] = size;
            ChangeRect(min, max, delta, m_pivot);
            Vector2 position = anchoredPosition;
            position[axis] = axis == 0 ? inset + size * m_pivot.x : -inset - size * (1f - m_pivot.y);
            anchoredPosition = position;
        }

        // A screen space canvas's rectangle covers the screen, in screen pixels.
        internal void FillScreen()
        {
            ChangeRect(Vector2.zero, Vector2.zero, new Vector2(Screen.width, Screen.height), new Vector2(0.5f, 0.5f));
            Vector3 center = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            if (localPosition != center)
                localPosition = center;
            if (localRotation != Quaternion.identity)
                localRotation = Quaternion.identity;
            if (localScale != Vector3.one)
                localScale = Vector3.one;
        }

        // Adding a RectTransform to an object turns its Transform into one, in the same place in
        // the hierarchy.
        internal static RectTransform Replace(Transform old)
        {
            RectTransform rt = new RectTransform();
            rt.m_gameObject = old.m_gameObject;
            rt.m_awoken = old.m_awoken;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null)
                old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_children)
            {
                child.m_parent = rt;
                rt.m_children.Add(child);
            }
            old.m_children.Clear();
            old.m_parent = null;
            List<Component> components = old.m_gameObject.m_components;
            components[components.IndexOf(old)] = rt;
            old.m_destroyed = true;
            return rt;
        }

        // Instantiate's copy of the rectangle.
        internal void CopyRect(RectTransform source)
        {
            m_anchorMin = source.m_anchorMin;
            m_anchorMax = source.m_anchorMax;
            m_sizeDelta = source.m_sizeDelta;
            m_pivot = source.m_pivot;
        }
    }
}
