/*
 * The options screen. Awake fetches the settings and social services and rejects missing picker
 * references. Start scrolls every picker to the stored setting. Each Apply callback then reads the
 * picker's focused IntPickerItem and writes the converted value back through GameSettingsService.
 * Sign-out hides the matching button, and for Facebook it pushes a notice page. The delete actions
 * push a ConfirmDenyUIPage whose confirm listeners do the deletion and pop the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using MIVIRO;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    public class OptionsUIPage : PickerUIPage
    {
        [SerializeField]
        private PickerScrollRect m_gameplayHintsPicker;
        [SerializeField]
        private PickerScrollRect m_gameSubtitlesPicker;
        [SerializeField]
        private PickerScrollRect m_insightsSubtitlesPicker;
        [SerializeField]
        private PickerScrollRect m_musicVolumePicker;
        [SerializeField]
        private PickerScrollRect m_effectsVolumePicker;
        [SerializeField]
        private PickerScrollRect m_voiceVolumePicker;
        [SerializeField]
        private PickerScrollRect m_gamepadLayoutPicker;
        [SerializeField]
        private PickerScrollRect m_joystickSensitivityPicker;

        [SerializeField]
        private ConfirmDenyUIPage m_insightDataPopupPrefab;
        [SerializeField]
        private ConfirmDenyUIPage m_saveDataPopupPrefab;

        [SerializeField]
        private Button m_twitterSignOutButton;
        [SerializeField]
        private Button m_facebookSignOutButton;

        [SerializeField] private ErrorUIPage m_facebookAppSignoutPrefab;

        /// <summary>
        /// Required; Awake throws when GameSettingsService is absent, so the Apply methods use it
        /// without checks.
        /// </summary>
        private GameSettingsService m_settingsService;
        /// <summary>
        /// May be null even when SystemServices exists; every use below checks for that first.
        /// </summary>
        private ISocialService m_socialService;

        public override void OnShow( bool doTransition )
        {
            base.OnShow( doTransition );

            // Initialize last to account for any external property changes
            if( m_socialService != null )
            {
                // Each sign-out button shows only while its network reports a login. If there is
                // no social service, the buttons keep their current state.
                m_twitterSignOutButton.gameObject.SetActive( m_socialService.IsLoggedIn( SocialNetwork.Twitter ) );
                m_facebookSignOutButton.gameObject.SetActive( m_socialService.IsLoggedIn( SocialNetwork.Facebook ) );
            }
        }

        public override void OnHide( bool doTransition )
        {
            // Zeroes the child ScrollRect's velocity before the hide, so the list stops moving
            // instead of carrying momentum into the hidden page.
            var scrollRect = GetComponentInChildren<ScrollRect>();
            scrollRect.StopMovement();

            base.OnHide( doTransition );
        }

        public void SetLanguage( Language language )
        {
            // Null and unchanged languages are ignored, so focusing the language already in use
            // does not apply it again.
            if( language != null && m_settingsService.Language != language )
            {
                m_settingsService.ApplyLanguageSetting( language );
            }
        }

        /// <summary>
        /// Items that are not LanguagePickerItemBehavior fail the cast and leave the setting
        /// unchanged.
        /// </summary>
        public void ApplyLanguageSetting( PickerItemBehavior focusedItem )
        {
            LanguagePickerItemBehavior item = focusedItem as LanguagePickerItemBehavior;
            if( item )
            {
                SetLanguage( item.Language );
            }
        }

        /// <summary>
        /// The choice comes from the picker's focused IntPickerItem: value 1 means on and any other
        /// value means off. Nothing changes when the focused item is not an IntPickerItem. The two
        /// subtitle toggles below follow the same rule.
        /// </summary>
        public void ApplyGameplayHintsSetting( int toggled )
        {
            IntPickerItem item = m_gameplayHintsPicker.FocusedItem as IntPickerItem;
            if( item )
            {
                m_settingsService.ApplyGameplayHintsSetting( item.Value == 1 );
            }
        }

        public void ApplyGameSubtitlesSetting( int toggled )
        {
            IntPickerItem item = m_gameSubtitlesPicker.FocusedItem as IntPickerItem;
            if( item )
            {
                m_settingsService.ApplyGameSubtitlesSetting( item.Value == 1 );
            }
        }

        public void ApplyInsightSubtitlesSetting( int toggled )
        {
            IntPickerItem item = m_insightsSubtitlesPicker.FocusedItem as IntPickerItem;
            if( item )
            {
                m_settingsService.ApplyInsightsSubtitlesSetting( item.Value == 1 );
            }
        }

        /// <summary>
        /// Maps the focused item's value onto 0..1 by dividing by the last index. With items valued
        /// 0..10 there are 11 items, so value 7 gives 7 / 10 = 0.7. A one-item picker gives a
        /// divisor of 0, and the setting is left unchanged.
        /// </summary>
        public void ApplyEffectsVolumeSetting( int volume )
        {
            IntPickerItem item = m_effectsVolumePicker.FocusedItem as IntPickerItem;
            if( item )
            {
                // Held as a float so the division is not integer division, which would turn 7 / 10
                // into 0.
                float itemCount = m_effectsVolumePicker.ItemCount - 1;
                if( itemCount > 0.0f )
                {
                    m_settingsService.ApplyEffectsVolumeSetting( item.Value / itemCount );
                }
            }
        }

        public void ApplyMusicVolumeSetting( int volume )
        {
            IntPickerItem item = m_musicVolumePicker.FocusedItem as IntPickerItem;
            if( item )
            {
                float itemCount = m_effectsVolumePicker.ItemCount - 1;
                if( itemCount > 0.0f )
                {
                    m_settingsService.ApplyMusicVolumeSetting( item.Value / itemCount );
                }
            }
        }

        public void ApplyVoiceVolumeSetting( int volume )
        {
            IntPickerItem item = m_voiceVolumePicker.FocusedItem as IntPickerItem;
            if( item )
            {
                float itemCount = m_effectsVolumePicker.ItemCount - 1;
                if( itemCount > 0.0f )
                {
                    m_settingsService.ApplyVoiceVolumeSetting( item.Value / itemCount );
                }
            }
        }

        /// <summary>
        /// The item's integer value is cast straight to the layout enum, so item values must equal
        /// the enum's numeric values. Start uses GetPickerIndexForValue for the reverse mapping,
        /// and the sensitivity picker below works the same way.
        /// </summary>
        public void ApplyGamepadLayout( int index )
        {
            IntPickerItem item = m_gamepadLayoutPicker.FocusedItem as IntPickerItem;
            if( item )
            {
                m_settingsService.ApplyGamepadLayoutSetting( (Mobile.VirtualGamepad.Layout)item.Value );
            }
        }

        public void ApplyGamepadSensitivity( int index )
        {
            IntPickerItem item = m_joystickSensitivityPicker.FocusedItem as IntPickerItem;
            if( item )
            {
                m_settingsService.ApplyJoystickSensitivitySetting( (Mobile.VirtualGamepad.JoystickSensitivity)item.Value );
            }
        }

        public void SignOutOfTwitter()
        {
            SignOutOfSocialMedia( SocialNetwork.Twitter );
        }

        public void SignOutOfFacebook()
        {
            SignOutOfSocialMedia( SocialNetwork.Facebook );
        }

        /// <summary>
        /// Logs out only when the service exists and reports a login. The button hiding and the
        /// Facebook notice happen in either case.
        /// </summary>
        public void SignOutOfSocialMedia( SocialNetwork socialType )
        {
            if( m_socialService != null )
            {
                if( m_socialService.IsLoggedIn( socialType ) )
                {
                    m_socialService.Logout( socialType );
                }
            }

            if( socialType == SocialNetwork.Facebook )
            {
                m_facebookSignOutButton.gameObject.SetActive( false );

                // The notice is a new ErrorUIPage instance, parented under the canvas root without
                // keeping its world position and pushed with the intro transition. It pops itself
                // when confirmed. Without a UIManager only the button is hidden.
                UIManager uiManager = Game.AcquireComponent<UIManager>();
                if( uiManager )
                {
                    //Encourage the user to log out of the app
                    ErrorUIPage error = Instantiate( m_facebookAppSignoutPrefab ) as ErrorUIPage;
                    error.transform.SetParent( uiManager.CanvasRoot, false );
                    uiManager.m_uiStack.Push( error, UIStack.TransitionType.Intro );
                }
            }
            else if( socialType == SocialNetwork.Twitter )
            {
                m_twitterSignOutButton.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Asks before deleting. On confirm the listeners run in the order they were added: first
        /// the cache is deleted, then the popup pops. Deny pops the popup through ConfirmDenyUIPage
        /// without deleting. Nothing happens when no UIManager is found.
        /// </summary>
        public void DeleteInsightData()
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            if( uiManager )
            {
                ConfirmDenyUIPage popup = Instantiate( m_insightDataPopupPrefab ) as ConfirmDenyUIPage;
                popup.transform.SetParent( uiManager.CanvasRoot, false );

                popup.OnConfirmEvent.AddListener( DeleteInsightDataInternal );
                popup.OnConfirmEvent.AddListener( popup.PopUIPage );

                uiManager.m_uiStack.Push( popup, UIStack.TransitionType.Intro );
            }
        }

        /// <summary>
        /// Same confirm-then-pop flow as DeleteInsightData, but confirm resets all saved data
        /// through SaveLoadManager.
        /// </summary>
        public void DeleteSaveData()
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            if( uiManager )
            {
                ConfirmDenyUIPage popup = Instantiate( m_saveDataPopupPrefab ) as ConfirmDenyUIPage;
                popup.transform.SetParent( uiManager.CanvasRoot, false );

                popup.OnConfirmEvent.AddListener( DeleteSaveDataInternal );
                popup.OnConfirmEvent.AddListener( popup.PopUIPage );

                uiManager.m_uiStack.Push( popup, UIStack.TransitionType.Intro );
            }
        }

        public void OpenSystemSettings()
        {
        }

        /// <summary>
        /// Fails fast when a required service or picker reference is missing, so Start and the
        /// Apply callbacks can dereference them directly.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Initialize Members
            m_settingsService = Game.Acquire<GameSettingsService>();
            if( m_settingsService == null )
            {
                throw new System.InvalidOperationException( "[OptionsUIPage] - GameSettingsService missing" );
            }
            SystemServices systemService = Game.Acquire<SystemServices>();
            if( systemService != null )
            {
                // SocialService itself may still be null; the social methods check for that.
                m_socialService = systemService.SocialService;
            }
            else
            {
                throw new System.InvalidOperationException( "[OptionsUIPage] - SystemServices missing" );
            }

            // Properties
            if( m_gameplayHintsPicker == null )
            {
                throw new System.MissingFieldException( "m_gameplayHintsPicker" );
            }
            if( m_gameSubtitlesPicker == null )
            {
                throw new System.MissingFieldException( "m_gameSubtitlesPicker" );
            }
            if( m_insightsSubtitlesPicker == null )
            {
                throw new System.MissingFieldException( "m_insightsSubtitlesPicker" );
            }
            if( m_musicVolumePicker == null )
            {
                throw new System.MissingFieldException( "m_musicVolumePicker" );
            }
            if( m_effectsVolumePicker == null )
            {
                throw new System.MissingFieldException( "m_effectsVolumePicker" );
            }
            if( m_voiceVolumePicker == null )
            {
                throw new System.MissingFieldException( "m_voiceVolumePicker" );
            }
            if( m_gamepadLayoutPicker == null )
            {
                throw new System.MissingFieldException( "m_gamepadLayoutPicker" );
            }
            if( m_joystickSensitivityPicker == null )
            {
                throw new System.MissingFieldException( "m_joystickSensitivityPicker" );
            }
        }

        /// <summary>
        /// Scrolls each picker to the stored value. Toggles go to index 1 or 0. Volumes go to
        /// round(volume × 10); RoundToInt rounds halves to even, so 0.75 becomes 8 and 0.25 becomes
        /// 2. Enum pickers go to the child whose value matches.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            m_gameplayHintsPicker.ScrollToOnInit( m_settingsService.GameplayHintsActive ? 1 : 0 );
            m_gameSubtitlesPicker.ScrollToOnInit( m_settingsService.ShowSubtitlesGame ? 1 : 0 );
            m_insightsSubtitlesPicker.ScrollToOnInit( m_settingsService.ShowSubtitlesInsights ? 1 : 0 );
            m_musicVolumePicker.ScrollToOnInit( Mathf.RoundToInt( m_settingsService.MusicVolume * 10.0f ) );
            m_effectsVolumePicker.ScrollToOnInit( Mathf.RoundToInt( m_settingsService.EffectsVolume * 10.0f ) );
            m_voiceVolumePicker.ScrollToOnInit( Mathf.RoundToInt( m_settingsService.VoiceVolume * 10.0f ) );
            m_gamepadLayoutPicker.ScrollToOnInit( GetPickerIndexForValue( m_gamepadLayoutPicker, (int)m_settingsService.GamepadLayout ) );
            m_joystickSensitivityPicker.ScrollToOnInit( GetPickerIndexForValue( m_joystickSensitivityPicker, (int)m_settingsService.JoystickSensitivity ) );
        }

        /// <summary>
        /// Linear search over the picker content's children for the IntPickerItem holding the
        /// value, returning its sibling index. Children without an IntPickerItem are skipped. If
        /// none match, it falls back to index 0, the first child.
        /// </summary>
        private int GetPickerIndexForValue( PickerScrollRect picker, int value )
        {
            for( int index = 0; index < picker.content.childCount; ++index )
            {
                Transform child = picker.content.GetChild( index );
                IntPickerItem item = child.GetComponent<IntPickerItem>();
                if( item && item.Value == value )
                {
                    return index;
                }
            }

            return 0;
        }

        private void DeleteInsightDataInternal()
        {
            // Removes the insight cache directory and everything under it; a directory that does
            // not exist is left alone.
            var directory = new System.IO.DirectoryInfo( VideoInfo.CachePath );
            if( directory.Exists )
            {
                directory.Delete( true );
            }
        }

        private void DeleteSaveDataInternal()
        {
            // Does nothing when no SaveLoadManager component is found.
            SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
            if( saveLoadManager )
            {
                saveLoadManager.ResetAllSavedData();
            }
        }
    }
}
