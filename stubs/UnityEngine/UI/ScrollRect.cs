// Stand-in for Unity's ScrollRect: dragging the pointer moves the content along the allowed axes;
// let go, the content keeps its velocity and slows down (inertia); an elastic or clamped scroll
// rect keeps the content over its own rectangle (the view); onValueChanged gives the normalized
// position whenever the content or the bounds moved (checked in LateUpdate).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this stub has no viewport, scrollbars or scroll sensitivity and
    /// takes no scroll wheel events, so only dragging moves the content.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform m_content;
        bool m_horizontal = true;
        bool m_vertical = true;
        MovementType m_movementType = MovementType.Elastic;
        /// <summary>
        /// Elasticity, inertia and deceleration rate keep these defaults here with no public
        /// setters, while Unity's ScrollRect exposes all three as properties.
        /// </summary>
        float m_elasticity = 0.1f;
        bool m_inertia = true;
        float m_decelerationRate = 0.135f;
        ScrollRectEvent m_onValueChanged = new ScrollRectEvent();

        Vector2 m_velocity;
        bool m_dragging;
        Vector2 m_pointerStartLocal;
        Vector2 m_contentStartPosition;
        Bounds m_viewBounds;
        Bounds m_contentBounds;
        Vector2 m_prevPosition;
        Bounds m_prevViewBounds;
        Bounds m_prevContentBounds;
        bool m_needsPrevData;

        public RectTransform content { get { return m_content; } set { m_content = value; } }
        public bool horizontal { get { return m_horizontal; } set { m_horizontal = value; } }
        public bool vertical { get { return m_vertical; } set { m_vertical = value; } }
        public MovementType movementType { get { return m_movementType; } set { m_movementType = value; } }
        public ScrollRectEvent onValueChanged { get { return m_onValueChanged; } set { m_onValueChanged = value; } }
        public Vector2 velocity { get { return m_velocity; } set { m_velocity = value; } }

        /// <summary>
        /// The view is always this object's own rectangle here, while Unity's ScrollRect uses its
        /// viewport when one is set.
        /// </summary>
        RectTransform View { get { return transform as RectTransform; } }

        // Where the view is over the content on each axis, 0 at the content's left or bottom end
        // and 1 at its right or top end.
        public Vector2 normalizedPosition
        {
            // Unity's normalizedPosition can also be set to scroll the content; this stub has only
            // the getter.
            get
            {
                UpdateBounds();
                return new Vector2(Normalized(0), Normalized(1));
            }
        }

        float Normalized(int axis)
        {
            float contentSize = m_contentBounds.size[axis], viewSize = m_viewBounds.size[axis];
            if (contentSize <= viewSize)
                return m_viewBounds.min[axis] > m_contentBounds.min[axis] ? 1f : 0f;
            return (m_viewBounds.min[axis] - m_contentBounds.min[axis]) / (contentSize - viewSize);
        }

        public void StopMovement() { m_velocity = Vector2.zero; }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_needsPrevData = true;
        }

        protected override void OnDisable()
        {
            m_dragging = false;
            m_velocity = Vector2.zero;
            base.OnDisable();
        }

        // A touch stops the content.
        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                m_velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_content == null)
                return;
            UpdateBounds();
            // No camera is passed here: the screen point is cast straight onto the view's plane as
            // for an overlay canvas, while Unity passes the press event camera.
            View.ScreenToLocal(eventData.position, out m_pointerStartLocal);
            m_contentStartPosition = m_content.anchoredPosition;
            m_dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 local;
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !m_dragging || !View.ScreenToLocal(eventData.position, out local))
                return;
            UpdateBounds();
            Vector2 position = m_contentStartPosition + (local - m_pointerStartLocal);
            Vector2 offset = Offset(position - m_content.anchoredPosition);
            position += offset;
            // Elastic: past the end, the content follows the pointer less and less.
            if (m_movementType == MovementType.Elastic)
                for (int axis = 0; axis < 2; ++axis)
                    if (offset[axis] != 0f)
                        position[axis] -= RubberDelta(offset[axis], m_viewBounds.size[axis]);
            SetContentPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                m_dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_content == null)
                return;
            // Newly enabled, it has the canvases updated first, so the layout is done.
            if (m_needsPrevData)
                Canvas.UpdateCanvases();
            UpdateBounds();
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = Offset(Vector2.zero);
            if (!m_dragging && (offset != Vector2.zero || m_velocity != Vector2.zero))
            {
                Vector2 position = m_content.anchoredPosition;
                for (int axis = 0; axis < 2; ++axis)
                {
                    if (m_movementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        // Springs back into the view.
                        float speed = m_velocity[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_elasticity, Mathf.Infinity, dt);
                        m_velocity[axis] = speed;
                    }
                    else if (m_inertia)
                    {
                        m_velocity[axis] *= Mathf.Pow(m_decelerationRate, dt);
                        if (Mathf.Abs(m_velocity[axis]) < 1f)
                            m_velocity[axis] = 0f;
                        position[axis] += m_velocity[axis] * dt;
                    }
                    else
                        m_velocity[axis] = 0f;
                }
                if (m_velocity != Vector2.zero)
                {
                    if (m_movementType == MovementType.Clamped)
                        position += Offset(position - m_content.anchoredPosition);
                    SetContentPosition(position);
                }
            }
            // While dragged, the velocity follows the content's movement.
            if (m_dragging && m_inertia && dt > 0f)
                m_velocity = Vector2.Lerp(m_velocity, (m_content.anchoredPosition - m_prevPosition) / dt, dt * 10f);
            if (m_viewBounds != m_prevViewBounds || m_contentBounds != m_prevContentBounds || m_content.anchoredPosition != m_prevPosition)
            {
                m_onValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        // After the layout that follows its enabling, the scroll rect starts from where the layout
        // put the content.
        internal void AfterLayout()
        {
            if (!m_needsPrevData || m_content == null || !IsActive())
                return;
            m_needsPrevData = false;
            UpdateBounds();
            UpdatePrevData();
        }

        void UpdatePrevData()
        {
            m_prevPosition = m_content.anchoredPosition;
            m_prevViewBounds = m_viewBounds;
            m_prevContentBounds = m_contentBounds;
        }

        void SetContentPosition(Vector2 position)
        {
            Vector2 current = m_content.anchoredPosition;
            if (!m_horizontal)
                position.x = current.x;
            if (!m_vertical)
                position.y = current.y;
            if (position != current)
            {
                m_content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        // The view's and the content's rectangles in the view's space; a content smaller than the
        // view counts as the view's size, placed by its pivot.
        void UpdateBounds()
        {
            RectTransform view = View;
            Rect viewRect = view.rect;
            m_viewBounds = new Bounds(viewRect.center, viewRect.size);
            if (m_content == null)
            {
                m_contentBounds = new Bounds();
                return;
            }
            Vector3[] corners = new Vector3[4];
            m_content.GetWorldCorners(corners);
            Vector3 min = view.InverseTransformPoint(corners[0]), max = min;
            for (int i = 1; i < 4; ++i)
            {
                Vector3 p = view.InverseTransformPoint(corners[i]);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            Vector3 size = max - min, center = (min + max) * 0.5f;
            for (int axis = 0; axis < 2; ++axis)
            {
                float excess = m_viewBounds.size[axis] - size[axis];
                if (excess > 0f)
                {
                    center[axis] -= excess * (m_content.pivot[axis] - 0.5f);
                    size[axis] = m_viewBounds.size[axis];
                }
            }
            m_contentBounds = new Bounds(center, size);
        }

        // How far the content, moved by delta, must move back to cover the view on each allowed
        // axis; nothing for an unrestricted scroll rect.
        Vector2 Offset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_movementType == MovementType.Unrestricted)
                return offset;
            Vector2 min = m_contentBounds.min, max = m_contentBounds.max;
            for (int axis = 0; axis < 2; ++axis)
            {
                if (axis == 0 ? !m_horizontal : !m_vertical)
                    continue;
                min[axis] += delta[axis];
                max[axis] += delta[axis];
                if (min[axis] > m_viewBounds.min[axis])
                    offset[axis] = m_viewBounds.min[axis] - min[axis];
                else if (max[axis] < m_viewBounds.max[axis])
                    offset[axis] = m_viewBounds.max[axis] - max[axis];
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }
    }
}
