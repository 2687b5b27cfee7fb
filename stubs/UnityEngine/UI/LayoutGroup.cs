// Stand-in for Unity's LayoutGroup: the base of the layout groups that place their active child
// RectTransforms inside their own rectangle, with padding and a child alignment. After LateUpdate
// a group is laid out (horizontal input, horizontal placing, then vertical) when it was enabled or
// changed, or its rectangle or its children (which, their order, their sizes) changed.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        RectOffset m_padding = new RectOffset();
        TextAnchor m_childAlignment = TextAnchor.UpperLeft;
        readonly List<RectTransform> m_rectChildren = new List<RectTransform>();
        readonly List<float> m_lastInputs = new List<float>();
        readonly List<RectTransform> m_lastChildren = new List<RectTransform>();
        Vector2 m_totalSize;

        public RectOffset padding { get { return m_padding; } set { m_padding = value; } }
        public TextAnchor childAlignment { get { return m_childAlignment; } set { m_childAlignment = value; } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }
        protected List<RectTransform> rectChildren { get { return m_rectChildren; } }

        // Gathers the active children that the group places.
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_rectChildren.Clear();
            for (int i = 0; i < transform.childCount; ++i)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                    m_rectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        // The group's size along an axis that its children with the padding take up.
        internal float GetTotalSize(int axis) { return m_totalSize[axis]; }
        internal void SetTotalSize(int axis, float size) { m_totalSize[axis] = size; }

        internal float Padding(int axis) { return axis == 0 ? m_padding.horizontal : m_padding.vertical; }

        // Where a block of that size (without padding) starts from the left or top edge, after
        // the padding and by the alignment on that axis.
        internal float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float surplus = rectTransform.rect.size[axis] - requiredSpaceWithoutPadding - Padding(axis);
            float alignment = axis == 0 ? ((int)m_childAlignment % 3) * 0.5f : ((int)m_childAlignment / 3) * 0.5f;
            return (axis == 0 ? m_padding.left : m_padding.top) + surplus * alignment;
        }

        internal void SetDirty() { m_lastChildren.Clear(); m_lastInputs.Clear(); }

        internal void Rebuild()
        {
            var children = new List<RectTransform>();
            var inputs = new List<float>();
            Inputs(children, inputs);
            if (m_lastInputs.Count > 0 && Same(children, m_lastChildren) && Same(inputs, m_lastInputs))
                return;
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
            m_lastChildren.Clear();
            m_lastInputs.Clear();
            Inputs(m_lastChildren, m_lastInputs);
        }

        // What the layout depends on: the group's size, padding and alignment, and its active
        // children with their sizes and pivots.
        void Inputs(List<RectTransform> children, List<float> inputs)
        {
            Rect r = rectTransform.rect;
            inputs.Add(r.width);
            inputs.Add(r.height);
            inputs.Add(m_padding.left);
            inputs.Add(m_padding.right);
            inputs.Add(m_padding.top);
            inputs.Add(m_padding.bottom);
            inputs.Add((int)m_childAlignment);
            for (int i = 0; i < transform.childCount; ++i)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy)
                    continue;
                children.Add(child);
                Rect cr = child.rect;
                inputs.Add(cr.width);
                inputs.Add(cr.height);
                inputs.Add(child.pivot.x);
                inputs.Add(child.pivot.y);
            }
        }

        static bool Same<T>(List<T> a, List<T> b)
        {
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; ++i)
                if (!Equals(a[i], b[i]))
                    return false;
            return true;
        }
    }
}
