/*
 * A modal yes/no page. Confirm or deny can come from the public handlers or, in Update, from the
 * hardware action buttons. Each path fires its UnityEvent, plays a sound, locks the CanvasGroup
 * and clears Active, so a second press does nothing. Deny also pops the page itself. Confirm
 * leaves popping to its listeners, as OptionsUIPage does by adding popup.PopUIPage to
 * OnConfirmEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    [RequireComponent( typeof( CanvasGroup ) )]
    public class ConfirmDenyUIPage : MenuUIPage
    {
        [SerializeField] private LocalizeText m_localizeText;

        private CanvasGroup m_canvasGroup;
        
        [SerializeField]
        private ConfirmEvent m_onConfirmEvent = new ConfirmEvent();
        [SerializeField]
        private DenyEvent m_onDenyEvent = new DenyEvent();
        [SerializeField]
        private string m_onConfirmAudioId = "SFX_Menu_Accept";
        [SerializeField]
        private string m_onDenyAudioId = "SFX_Menu_Cancel";
        [SerializeField]
        private InputAction.Action m_confirmAction = InputAction.Action.Jump;
        [SerializeField]
        private InputAction.Action m_denyAction = InputAction.Action.Special;

        [System.Serializable]
        public class ConfirmEvent : UnityEvent
        {
        }

        [System.Serializable]
        public class DenyEvent : UnityEvent
        {
        }

        public ConfirmEvent OnConfirmEvent { get { return m_onConfirmEvent; } set { m_onConfirmEvent = value; } }
        public DenyEvent OnDenyEvent { get { return m_onDenyEvent; } set { m_onDenyEvent = value; } }

        /// <summary>
        /// Changes the message shown at runtime. It does nothing when no LocalizeText is assigned.
        /// Localize runs right after the id is set, so the displayed text follows the new id.
        /// </summary>
        public void SetTextLocalizationId( string locId )
        {
            if( m_localizeText )
            {
                m_localizeText.LocalizationId = locId;
                m_localizeText.Localize();
            }
        }

        /// <summary>
        /// The Active check makes this a one-shot: once Active is false, later calls from Update or
        /// buttons are ignored. The page is not popped here, so an OnConfirmEvent listener must do
        /// it or the page stays on the stack.
        /// </summary>
        public void OnConfirmButtonPressed()
        {
            if( Active )
            {
                m_onConfirmEvent.Invoke();

                AudioController.Play( m_onConfirmAudioId );
                m_canvasGroup.interactable = false;
                Active = false;
            }
        }

        public void OnDenyButtonPressed()
        {
            if( Active )
            {
                m_onDenyEvent.Invoke();

                AudioController.Play( m_onDenyAudioId );
                m_canvasGroup.interactable = false;
                Active = false;

                PopUIPage();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Cached for the handlers, which dereference it without a check. RequireComponent
            // guarantees the component exists, but the handlers still rely on Awake having run.
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Update()
        {
            if( Active )
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                // A virtual gamepad or no device returns early, so on touch input only direct
                // calls to the handlers confirm or deny. The else-if means confirm wins when both
                // actions go down in the same frame.
                if( inputDevice is Mobile.VirtualGamepadInputDevice || inputDevice == null )
                {
                    return;
                }

                if( inputDevice.GetActionDown( m_confirmAction ) )
                {
                    OnConfirmButtonPressed();
                }
                else if(  inputDevice.GetActionDown( m_denyAction ) )
                {
                    OnDenyButtonPressed();
                }
            }
        }
    }
}
