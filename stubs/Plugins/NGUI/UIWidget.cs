// Stand-in for NGUI's UIWidget: a rectangle of the UI (width and height in pixels around the pivot
// at its transform's position) with a color, an alpha and a drawing depth. Anchored sides follow
// their targets: each side is placed at `relative` between the target's edges plus `absolute`,
// and the size and position are worked out again from the four sides; a side left without a
// target keeps the size. Nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] Color m_color = Color.white;
    [SerializeField] Pivot m_pivot = Pivot.Center;
    [SerializeField] int m_width = 100;
    [SerializeField] int m_height = 100;
    [SerializeField] int m_depth;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public override float alpha
    {
        get { return m_color.a; }
        set { m_color.a = value; }
    }

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }

    public int width
    {
        get { return m_width; }
        set { m_width = Mathf.Max(0, value); }
    }

    public int height
    {
        get { return m_height; }
        set { m_height = Mathf.Max(0, value); }
    }

    public Pivot pivot
    {
        get { return m_pivot; }
        set { m_pivot = value; }
    }

    // Where the pivot lies in the rectangle: (0, 0) bottom-left to (1, 1) top-right.
    public Vector2 pivotOffset
    {
        get
        {
            int i = (int)m_pivot;
            return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
        }
    }

    public Vector2 localSize
    {
        get { return new Vector2(m_width, m_height); }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * m_width, y0 = -po.y * m_height;
            float x1 = x0 + m_width, y1 = y0 + m_height;
            Transform t = transform;
            return new Vector3[] { t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f), t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f) };
        }
    }

    protected override void OnAnchor()
    {
        Transform t = transform;
        Transform parent = t.parent;
        Vector3 pos = t.localPosition;
        Vector2 po = pivotOffset;
        float left = pos.x - po.x * m_width;
        float bottom = pos.y - po.y * m_height;
        float right = left + m_width;
        float top = bottom + m_height;

        // A side without a target keeps the size: it follows the anchored side opposite.
        if (leftAnchor.target != null)
            left = Side(leftAnchor, parent, true);
        if (rightAnchor.target != null)
            right = Side(rightAnchor, parent, true);
        else if (leftAnchor.target != null)
            right = left + m_width;
        if (leftAnchor.target == null && rightAnchor.target != null)
            left = right - m_width;
        if (bottomAnchor.target != null)
            bottom = Side(bottomAnchor, parent, false);
        if (topAnchor.target != null)
            top = Side(topAnchor, parent, false);
        else if (bottomAnchor.target != null)
            top = bottom + m_height;
        if (bottomAnchor.target == null && topAnchor.target != null)
            bottom = top - m_height;

        width = Mathf.RoundToInt(right - left);
        height = Mathf.RoundToInt(top - bottom);
        t.localPosition = new Vector3(left + po.x * (right - left), bottom + po.y * (top - bottom), pos.z);
    }

    // The anchor's side in the parent's space: `relative` of the way between the target's edges,
    // plus `absolute`.
    static float Side(AnchorPoint anchor, Transform parent, bool horizontal)
    {
        Vector3[] c = anchor.GetWorldCorners();
        Vector3 min = parent != null ? parent.InverseTransformPoint(c[0]) : c[0];
        Vector3 max = parent != null ? parent.InverseTransformPoint(c[2]) : c[2];
        float lo = horizontal ? min.x : min.y;
        float hi = horizontal ? max.x : max.y;
        return lo + (hi - lo) * anchor.relative + anchor.absolute;
    }
}
