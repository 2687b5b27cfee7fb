/*
 * A dismiss-only page: the confirm action on the master input device, or a direct OnConfirm call,
 * plays the accept sound and pops the page, but only while it is Active.
 */
using UnityEngine;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    public class ErrorUIPage : MenuUIPage
    {
        [SerializeField]
        private string m_onConfirmAudioId = "SFX_Menu_Accept";
        [SerializeField]
        private InputAction.Action m_confirmAction = InputAction.Action.Jump;

        public void OnConfirm()
        {
            if( Active )
            {
                AudioController.Play( m_onConfirmAudioId );
                PopUIPage();
            }
        }

        private void Update()
        {
            if( Active )
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                // Unlike the confirm/deny pages, a virtual gamepad is not excluded here.
                if( inputDevice != null && inputDevice.GetActionDown( m_confirmAction ) )
                {
                    OnConfirm();
                }
            }
        }
    }
}
