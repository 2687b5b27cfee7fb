// Stand-in for Unity's UI Toggle: isOn, flipped by a click, with onValueChanged; in a ToggleGroup,
// turning one on turns the others off, and the last one on cannot be turned off unless the group
// allows it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_isOn;
        ToggleGroup m_group;
        ToggleEvent m_onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_onValueChanged; } set { m_onValueChanged = value; } }

        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value)
                    return;
                bool grouped = m_group != null && IsActive();
                if (!value && grouped && !m_group.allowSwitchOff && !m_group.AnyOtherOn(this))
                    return;
                m_isOn = value;
                if (value && grouped)
                    m_group.NotifyToggleOn(this);
                m_onValueChanged.Invoke(m_isOn);
            }
        }

        public ToggleGroup group
        {
            get { return m_group; }
            set
            {
                m_group = value;
                if (m_group != null && m_isOn && IsActive())
                    m_group.NotifyToggleOn(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }
    }
}
