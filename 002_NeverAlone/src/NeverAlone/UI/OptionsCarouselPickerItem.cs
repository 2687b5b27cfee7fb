/*
 * One carousel entry holding a vertical list of menu items, with m_selectedIndex marking the
 * highlighted one. Focus makes its CanvasGroup interactive and, for hardware input, selects that
 * item. Unfocus deselects the item and blocks interaction again. While focused, Update moves the
 * highlight up or down with wrap-around on the vertical action. On a virtual gamepad it drops the
 * highlight, so touch and highlight never both select.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NeverAlone.UI
{
    public class OptionsCarouselPickerItem : CarouselPickerItemBehavior
    {
        [SerializeField]
        private List<MenuItemBehavior> m_menuItems;
        [SerializeField]
        private CanvasGroup m_canvasGroup;

        /// <summary>
        /// Starts at 0 and is not reset on unfocus, so refocusing highlights the same item as
        /// before. The wrap logic in SelectDownItem and SelectUpItem keeps it inside the list.
        /// </summary>
        private int m_selectedIndex;

        public override void OnFocused()
        {
            base.OnFocused();

            InputDevice inputDevice = InputSystem.MasterInputDevice;
            // Touch input gets no highlight on focus. Update also clears any highlight each frame
            // while the virtual gamepad is the master device.
            if( !(inputDevice is Mobile.VirtualGamepadInputDevice) )
            {
                SelectCurrentItem();
            }

            m_canvasGroup.interactable = true;
            m_canvasGroup.blocksRaycasts = true;
        }

        public override void OnUnfocused()
        {
            base.OnUnfocused();

            DeselectCurrentItem();

            m_canvasGroup.interactable = false;
            m_canvasGroup.blocksRaycasts = false;
        }

        protected override void Awake()
        {
            base.Awake();

            // Properties
            if( m_canvasGroup == null )
            {
                // Fails at load rather than later in OnFocused, which uses the CanvasGroup
                // unconditionally.
                throw new System.MissingFieldException( "m_canvasGroup" );
            }
        }

        private void Update()
        {
            if( Focused )
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                if( inputDevice != null )
                {
                    // Get our current button down
                    MenuItemBehavior currentItem = null;
                    // The range check leaves currentItem null for an empty list, where index 0 has
                    // no item.
                    if( m_selectedIndex >= 0 && m_selectedIndex < m_menuItems.Count )
                    {
                        currentItem = m_menuItems[m_selectedIndex];
                    }

                    if( inputDevice is Mobile.VirtualGamepadInputDevice )
                    {
                        // As soon as we're using a virtual gamepad, deselect
                        // our current menu item to avoid double selection.
                        
                        if( currentItem != null && currentItem.Selected )
                        {
                            currentItem.OnDeselect();
                        }

                        return;
                    }

                    // Normal hardware input

                    if( currentItem != null && !currentItem.Selected )
                    {
                        // The button is deselected but we're using hardware input. Used for
                        // initialization only, to select the initial item.
                        currentItem.OnSelect();
                    }

                    // Check for up / down
                    if( inputDevice.GetActionDown( InputAction.Action.Vertical ) )
                    {
                        // A positive snapped value moves up to the previous index and a negative
                        // one moves down to the next. The old item is deselected first so only one
                        // stays highlighted. With 3 items, up from index 0 wraps to 2, and down
                        // from 2 wraps to 0.
                        float value = inputDevice.GetSnappedActionValue( InputAction.Action.Vertical );

                        if( value > 0.0f )
                        {
                            DeselectCurrentItem();
                            SelectUpItem();
                        }
                        else if( value < 0.0f )
                        {
                            DeselectCurrentItem();
                            SelectDownItem();
                        }
                    }
                }
            }
        }

        private void SelectDownItem()
        {
            ++m_selectedIndex;
            if( m_selectedIndex >= m_menuItems.Count )
            {
                m_selectedIndex = 0;
            }

            SelectCurrentItem();
        }

        private void SelectUpItem()
        {
            --m_selectedIndex;
            if( m_selectedIndex < 0 )
            {
                m_selectedIndex = m_menuItems.Count - 1;
            }

            SelectCurrentItem();
        }

        private void SelectCurrentItem()
        {
            if( m_selectedIndex < m_menuItems.Count )
            {
                m_menuItems[m_selectedIndex].OnSelect();
            }
        }

        private void DeselectCurrentItem()
        {
            if( m_selectedIndex < m_menuItems.Count )
            {
                m_menuItems[m_selectedIndex].OnDeselect();
            }
        }
    }
}
