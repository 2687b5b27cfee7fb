/*
 * A tweet editor for one insight. Initialize fills the input with localized default text and
 * shrinks the input's limit by the share link's length. Every text change then refreshes a
 * remaining-characters counter. Confirm posts the text with the insight index through the social
 * service. Confirm and cancel both play a sound, lock the CanvasGroup, clear Active and pop the
 * page. Update triggers the same paths from the hardware confirm and deny actions, but not on the
 * virtual gamepad.
 */
using UnityEngine;
using UnityEngine.UI;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    [RequireComponent( typeof( CanvasGroup ) )]
    public class TweetSheetUIPage : MenuUIPage
    {
        [SerializeField]
        private MIVIRO.UI.InputField m_inputField;
        [SerializeField]
        private Text m_permanentText;
        [SerializeField]
        private Text m_charCountText;

        private CanvasGroup m_canvasGroup;

        /// <summary>
        /// Set only by Initialize and stays 0 until then; OnConfirmed posts whatever it holds.
        /// </summary>
        private int m_insightIndex;

        [SerializeField]
        private string m_onConfirmAudioId = "SFX_Menu_Accept";
        [SerializeField]
        private string m_onDenyAudioId = "SFX_Menu_Cancel";
        [SerializeField]
        private InputAction.Action m_confirmAction = InputAction.Action.Jump;
        [SerializeField]
        private InputAction.Action m_denyAction = InputAction.Action.Special;
        /// <summary>
        /// Total length budget, shared by the link, the permanent text and the typed text.
        /// </summary>
        [SerializeField]
        private int m_characterLimit = 140;
        [SerializeField]
        private string m_shareLocKey = "UI.Mobile.ShareInsight";

        /// <summary>
        /// Dereferences SystemServices, its social service and Localization without null checks, so
        /// all three must exist. For example, a limit of 140 and a 23-character link leave 117
        /// characters for typing.
        /// </summary>
        public void Initialize( int insightIndex )
        {
            m_insightIndex = insightIndex;
            SystemServices systemServices = Game.Acquire<SystemServices>();
            string link = systemServices.SocialService.GetLink( insightIndex );
            MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
            m_inputField.text = localization.GetString( m_shareLocKey );
            m_inputField.characterLimit = m_characterLimit - link.Length;
            UpdateCharacterCount();
        }

        public void OnConfirmed()
        {
            if( Active )
            {
                // Post link & text first
                SystemServices systemServices = Game.Acquire<SystemServices>();
                if( systemServices != null )
                {
                    MIVIRO.ISocialService socialService = systemServices.SocialService;
                    if( socialService != null )
                    {
                        // With no social service, nothing is posted but the page still closes.
                        socialService.PostInsightTwitter( m_insightIndex, m_inputField.text );
                    }
                }

                AudioController.Play( m_onConfirmAudioId );
                m_canvasGroup.interactable = false;
                Active = false;
                PopUIPage();
            }
        }

        public void OnCancelled()
        {
            if( Active )
            {
                AudioController.Play( m_onDenyAudioId );
                m_canvasGroup.interactable = false;
                Active = false;
                PopUIPage();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Initialize Members
            m_canvasGroup = GetComponent<CanvasGroup>();

            // Register callbacks
            m_inputField.onValueChange.AddListener( OnInputFieldValueChanged );
        }

        /// <summary>
        /// Removes the listener added in Awake, pairing each registration with its removal.
        /// </summary>
        protected virtual void OnDestroy()
        {
            m_inputField.onValueChange.RemoveListener( OnInputFieldValueChanged );
        }

        private void Update()
        {
            if( Active )
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                // A virtual gamepad or no device returns early, so on touch input only direct
                // handler calls confirm or cancel. Confirm wins when both actions go down in one
                // frame.
                if( inputDevice is Mobile.VirtualGamepadInputDevice || inputDevice == null )
                {
                    return;
                }
                
                if( inputDevice.GetActionDown( m_confirmAction ) )
                {
                    OnConfirmed();
                }
                else if( inputDevice.GetActionDown( m_denyAction ) )
                {
                    OnCancelled();
                }
            }
        }

        private void UpdateCharacterCount()
        {
            // Remaining is the limit minus the permanent text minus the typed text, for example
            // 140 − 20 − 50 = 70. It goes negative when the two texts together exceed the limit.
            int charLimit = m_characterLimit;
            charLimit -= m_permanentText.text.Length;
            charLimit -= m_inputField.text.Length;
            m_charCountText.text = charLimit.ToString();
        }

        private void OnInputFieldValueChanged( string value )
        {
            UpdateCharacterCount();
        }
    }
}
