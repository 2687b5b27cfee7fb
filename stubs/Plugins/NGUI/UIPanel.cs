// Stand-in for NGUI's UIPanel: holds a group of widgets with its own alpha and drawing depth. A
// clipping panel shows the region `baseClipRegion` (center x, y and size z, w in the panel's
// space) moved by `clipOffset`, which scrolling shifts against the panel's own movement; without
// clipping the panel's view is the screen. Nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, SoftClip }

    public Clipping clipping = Clipping.None;
    [SerializeField] float m_alpha = 1f;
    [SerializeField] int m_depth;
    [SerializeField] Vector2 m_clipOffset;
    [SerializeField] Vector4 m_clipRange = new Vector4(0f, 0f, 300f, 200f);

    public override float alpha
    {
        get { return m_alpha; }
        set { m_alpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }

    public Vector2 clipOffset
    {
        get { return m_clipOffset; }
        set { m_clipOffset = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return m_clipRange; }
        set { m_clipRange = value; }
    }

    public float width
    {
        get { return clipping != Clipping.None ? m_clipRange.z : Screen.width; }
    }

    public float height
    {
        get { return clipping != Clipping.None ? m_clipRange.w : Screen.height; }
    }

    // The middle of what the panel shows, in the panel's space.
    public Vector2 viewCenter
    {
        get { return clipping != Clipping.None ? new Vector2(m_clipRange.x + m_clipOffset.x, m_clipRange.y + m_clipOffset.y) : Vector2.zero; }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector2 c = viewCenter;
            float x0 = c.x - width * 0.5f, y0 = c.y - height * 0.5f;
            float x1 = x0 + width, y1 = y0 + height;
            Transform t = transform;
            return new Vector3[] { t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f), t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f) };
        }
    }
}
