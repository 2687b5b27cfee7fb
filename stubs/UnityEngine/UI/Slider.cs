// Stand-in for Unity's UI Slider: a value kept between minValue and maxValue, with onValueChanged;
// pressing or dragging the pointer on the slider sets the value from where the pointer is along
// the slider's rectangle, from left (minValue) to right (maxValue).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_minValue;
        float m_maxValue = 1f;
        float m_value;
        SliderEvent m_onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_onValueChanged; } set { m_onValueChanged = value; } }
        public float minValue { get { return m_minValue; } set { m_minValue = value; Set(m_value); } }
        public float maxValue { get { return m_maxValue; } set { m_maxValue = value; Set(m_value); } }
        public virtual float value { get { return m_value; } set { Set(value); } }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_minValue, m_maxValue);
            if (v == m_value)
                return;
            m_value = v;
            m_onValueChanged.Invoke(v);
        }

        bool MayDrag(PointerEventData eventData)
        {
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
                return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (MayDrag(eventData))
                UpdateDrag(eventData);
        }

        void UpdateDrag(PointerEventData eventData)
        {
            RectTransform rt = transform as RectTransform;
            Vector2 local;
            if (rt == null || rt.rect.width <= 0f || !rt.ScreenToLocal(eventData.position, out local))
                return;
            Rect r = rt.rect;
            // Unlike Unity's Slider, which measures the pointer along its handle or fill area and
            // follows its direction setting, this stub always maps the pointer across the slider's
            // own rectangle from left to right.
            value = Mathf.Lerp(m_minValue, m_maxValue, Mathf.Clamp01((local.x - r.xMin) / r.width));
        }
    }
}
