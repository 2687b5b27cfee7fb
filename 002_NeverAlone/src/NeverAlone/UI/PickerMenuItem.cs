/*
 * A menu row wrapping a horizontal picker. Selecting or deselecting the row toggles an optional
 * highlight object, and left or right interaction steps the picker's focus back or forward.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
    public class PickerMenuItem : MenuItemBehavior
    {
        [SerializeField]
        private PickerScrollRect m_scrollRect;
        [SerializeField]
        private GameObject m_selectionObject;

        public override void OnSelect()
        {
            base.OnSelect();
            // The highlight is optional; a row without one can still be selected.
            if( m_selectionObject )
            {
                m_selectionObject.SetActive( true );
            }
        }

        public override void OnDeselect()
        {
            base.OnDeselect();
            if( m_selectionObject )
            {
                m_selectionObject.SetActive( false );
            }
        }

        public override void OnLeftInteract()
        {
            base.OnLeftInteract();

            // A step is dropped unless the picker is Idle, so presses made while it is in any
            // other state do not queue extra moves.
            if( m_scrollRect.CurrentState == PickerScrollRect.State.Idle )
            {
                m_scrollRect.DecrementFocus();
            }
        }

        public override void OnRightInteract()
        {
            base.OnRightInteract();

            if( m_scrollRect.CurrentState == PickerScrollRect.State.Idle )
            {
                m_scrollRect.IncrementFocus();
            }
        }

        public override void OnInteract()
        {
            base.OnInteract();
        }
    }
}
