// Stand-in for Unity's Selectable: the base of the UI controls, interactable unless it is turned
// off or a CanvasGroup above it is not interactable; pressing one selects it in the event system.
// The state transitions (tint, sprite swap) only change what is drawn, and nothing is.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        bool m_interactable = true;
        Graphic m_targetGraphic;
        SpriteState m_spriteState;

        public bool interactable { get { return m_interactable; } set { m_interactable = value; } }
        public Graphic targetGraphic { get { return m_targetGraphic; } set { m_targetGraphic = value; } }
        public Image image { get { return m_targetGraphic as Image; } set { m_targetGraphic = value; } }
        public SpriteState spriteState { get { return m_spriteState; } set { m_spriteState = value; } }

        public virtual bool IsInteractable()
        {
            if (!m_interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (!g.interactable)
                        return false;
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
                return;
            if (eventData.m_eventSystem != null)
                eventData.m_eventSystem.SetSelectedGameObject(gameObject);
        }
    }

    // The sprites a control's image shows in its states.
    [Serializable]
    public struct SpriteState
    {
        [SerializeField] Sprite m_pressedSprite;

        public Sprite pressedSprite { get { return m_pressedSprite; } set { m_pressedSprite = value; } }
    }
}
