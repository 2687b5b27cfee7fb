// Stand-in for Unity's HorizontalOrVerticalLayoutGroup, HorizontalLayoutGroup and
// VerticalLayoutGroup: the children, each keeping its own size, are placed one after another along
// the group's axis with the spacing between them, and aligned on the other axis; the block of
// children is placed in the group's rectangle by the child alignment.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        float m_spacing;

        public float spacing { get { return m_spacing; } set { m_spacing = value; SetDirty(); } }

        // The size the children take up along an axis: their sum with the spacing along the
        // group's axis, the largest across it; with the padding.
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            bool alongOtherAxis = isVertical ^ (axis == 1);
            float total = 0f;
            for (int i = 0; i < rectChildren.Count; ++i)
            {
                float size = rectChildren[i].rect.size[axis];
                if (alongOtherAxis)
                    total = Mathf.Max(total, size);
                else
                    total += size + (i > 0 ? m_spacing : 0f);
            }
            SetTotalSize(axis, total + Padding(axis));
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool alongOtherAxis = isVertical ^ (axis == 1);
            if (alongOtherAxis)
            {
                foreach (RectTransform child in rectChildren)
                {
                    float size = child.rect.size[axis];
                    child.SetInsetAndSize(axis, GetStartOffset(axis, size), size);
                }
                return;
            }
            // A block that does not fit starts at the padding.
            float pos = GetTotalSize(axis) < rectTransform.rect.size[axis] ? GetStartOffset(axis, GetTotalSize(axis) - Padding(axis)) : (axis == 0 ? padding.left : padding.top);
            foreach (RectTransform child in rectChildren)
            {
                float size = child.rect.size[axis];
                child.SetInsetAndSize(axis, pos, size);
                pos += size + m_spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }
}
