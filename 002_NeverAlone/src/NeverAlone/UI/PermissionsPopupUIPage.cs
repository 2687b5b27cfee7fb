/*
 * A one-button notice page. OnShow makes it Active and the button clickable, OnHide reverses both,
 * and OnConfirm hides it only while Active. While Active, any key press sends a synthetic pointer
 * click to the confirm button, so keys and gamepad buttons go through the same click handler as a
 * touch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    public class PermissionsPopupUIPage : MenuUIPage
    {
        [SerializeField]
        private Button m_confirmButton;

        public override void OnShow( bool doTransition )
        {
            base.OnShow( doTransition );

            Active = true;
            m_confirmButton.interactable = true;
        }

        public override void OnHide( bool doTransition )
        {
            // Active is cleared before base.OnHide, so Update and OnConfirm stop reacting as soon
            // as hiding begins.
            Active = false;

            base.OnHide( doTransition );

            m_confirmButton.interactable = false;
        }

        public void OnConfirm()
        {
            if( Active )
            {
                OnHide( true );
            }
        }

        private void Update()
        {
            if( Active )
            {
                // Unity docs recommend this to trigger the pointer click
                // event on an non-focused GameObject
                if( Input.anyKeyDown && EventSystem.current )
                {
                    var eventData = new PointerEventData( EventSystem.current );
                    if( eventData != null )
                    {
                        ExecuteEvents.Execute<IPointerClickHandler>( m_confirmButton.gameObject, eventData, ExecuteEvents.pointerClickHandler );
                    }
                }
            }
        }
    }
}
