// Stand-in for NGUI's UIRect: the base of widgets and panels. It holds the alpha and the four
// anchors (a target transform, a point between the target's edges given by `relative`, plus an
// `absolute` offset); when any anchor has a target, the rectangle follows its targets from the
// moment it is enabled and then each frame.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        [NonSerialized] Transform m_cachedTarget;
        [NonSerialized] UIRect m_rect;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        // Looks up the rectangle of the target again.
        public void Reset()
        {
            m_cachedTarget = target;
            m_rect = target != null ? target.GetComponent<UIRect>() : null;
        }

        // The target's corners in world space (bottom-left, top-left, top-right, bottom-right): a
        // rectangle's corners, or four times the position of a plain transform.
        public Vector3[] GetWorldCorners()
        {
            if (target != m_cachedTarget)
                Reset();
            if (m_rect != null)
                return m_rect.worldCorners;
            Vector3 p = target.position;
            return new Vector3[] { p, p, p, p };
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    // Bottom-left, top-left, top-right, bottom-right, in world space.
    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    public void SetAnchor(GameObject go)
    {
        SetAnchor(go != null ? go.transform : null);
    }

    // Anchors all four sides to t and updates the rectangle.
    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        bottomAnchor.target = t;
        topAnchor.target = t;
        ResetAndUpdateAnchors();
    }

    public void ResetAnchors()
    {
        leftAnchor.Reset();
        rightAnchor.Reset();
        bottomAnchor.Reset();
        topAnchor.Reset();
    }

    public void UpdateAnchors()
    {
        if (isAnchored)
            OnAnchor();
    }

    public void ResetAndUpdateAnchors()
    {
        ResetAnchors();
        UpdateAnchors();
    }

    // Moves and sizes the rectangle after its anchors.
    protected virtual void OnAnchor() { }

    // Anchored rectangles take their place as soon as they are enabled, and then each frame.
    protected virtual void OnEnable()
    {
        UpdateAnchors();
    }

    protected virtual void Update()
    {
        UpdateAnchors();
    }
}
