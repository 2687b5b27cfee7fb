using System.Linq;

namespace NeverAlone
{
	/// <summary>
	/// Holds the player's options in memory and mirrors every change to the serializer under fixed
	/// keys; renaming a key would make earlier saved values unreadable.
	/// </summary>
	public class GameSettingsService : GameSystem
	{
		/*
		 * Attempted minor refactoring here to differentiate UI/persistence elements from other game systems that might need to query these settings
		 * Notes:
		 	1. Properties should be flat
				e.g. _musicVolume not _audioSettings._musicVolume
			2. Names are very confusing:
				e.g. "music" >> if you're changing "music volume" rather than "language", UI should read "Music" rather than "Language"
				Old cases where mismatch exists have been labelled "MISNOMER", but the key themselves shouldn't change (breaks save/load)
				New cases should be correctly named
		*/


		// Structs
		public struct GameSettings
		{
			public MIVIRO.Language							m_language;
			public float								m_musicVolume;
			public float								m_effectsVolume;
			public float								m_voiceVolume;
			public bool									m_gameplayHintsActive;
			public bool									m_showSubtitlesGame;
			public bool									m_showSubtitlesInsights;		// Labelled MISNOMER in UI - shows subtitles in endgame edit mode/live movie screen
			public Mobile.VirtualGamepad.JoystickSensitivity m_joystickSensitivity;
			public Mobile.VirtualGamepad.Layout			m_gamepadLayout;
		}


		// Members
		GameSettings		m_settings;
		/// <summary>
		/// Set only in OnLoadSettings, so Load and every Apply method require that call to have
		/// happened first.
		/// </summary>
		GamestateSerializer		m_serializer;


		// Public static
		static readonly string		s_showSubtitlesGameKey							= "VIDEO_SUBTITLES_GAME";
		static readonly string		s_showSubtitlesInsightsKey						= "VIDEO_SUBTITLES_INSIGHTS";
		static readonly string		s_languageShortCodeKey							= "LANGUAGE_SHORTCODE";
		static readonly string		s_languageLongCodeKey							= "LANGUAGE_LONGCODE";
		static readonly string		s_gameplayHintsActiveKey						= "GAMEPLAY_HINTS_ACTIVE";

		static readonly string		s_musicVolumeKey								= "MUSIC_VOLUME";			// MISNOMER says "Language" - UI reflects this
		static readonly string		s_effectsVolumeKey								= "EFFECTS_VOLUME";			// MISNOMER says "Video" - UI reflects this
		static readonly string		s_voiceVolumeKey								= "VOICE_VOLUME";			// No mismatch

		static readonly string		s_joystickSensitivityKey						= "JOYSTICK_SENSITIVITY";
		static readonly string		s_gamepadLayoutKey								= "GAMEPAD_LAYOUT";


		// Precondition
		// [none]

		// Postcondition
		public GameSettings Settings
		{
			get						{ return m_settings; }
		}

		// Precondition
		// [none]

		// Postcondition
		public bool GameplayHintsActive
		{
			get						{ return m_settings.m_gameplayHintsActive; }
		}

		// Precondition
		// [none]

		// Postcondition
		public bool ShowSubtitlesGame
		{
			get						{ return m_settings.m_showSubtitlesGame; }
		}

		// Precondition
		// [none]

		// Postcondition
		public bool ShowSubtitlesInsights
		{
			get						{ return m_settings.m_showSubtitlesInsights; }
		}


		// Precondition
		// [none]

		// Postcondition
		public MIVIRO.Language Language
		{
			get						{ return m_settings.m_language; }
		}


		// Precondition
		// [none]

		// Postcondition
		public float MusicVolume
		{
			get						{ return m_settings.m_musicVolume; }
		}


		// Precondition
		// [none]

		// Postcondition
		public float EffectsVolume
		{
			get						{ return m_settings.m_effectsVolume; }
		}


		// Precondition
		// [none]

		// Postcondition
		public float VoiceVolume
		{
			get						{ return m_settings.m_voiceVolume; }
		}

		// Precondition
		// [none]

		// Postcondition
		public Mobile.VirtualGamepad.Layout GamepadLayout
		{
			get						{ return m_settings.m_gamepadLayout; }	
		}	


		// Precondition
		// [none]

		// Postcondition
		public Mobile.VirtualGamepad.JoystickSensitivity JoystickSensitivity
		{
			get						{ return m_settings.m_joystickSensitivity; }
		}


		// Precondition
		// [none]

		// Postcondition
		public void Load()
		{
			// Initialize to default settings
			{
				// Defaults to full volume, with hints and both subtitle kinds on; each stored key
				// overrides only its own field, so a missing key keeps its default.
				m_settings = new GameSettings();

				m_settings.m_effectsVolume				= 1.0f;
				m_settings.m_voiceVolume				= 1.0f;
				m_settings.m_musicVolume				= 1.0f;

				m_settings.m_gameplayHintsActive		= true;
				m_settings.m_showSubtitlesGame			= true;
				m_settings.m_showSubtitlesInsights		= true;

				m_settings.m_joystickSensitivity		= Mobile.VirtualGamepad.JoystickSensitivity.Normal;
			}


			// Load settings
			{
				// Gameplay hint system
				if (m_serializer.HasKey(s_gameplayHintsActiveKey))
					m_settings.m_gameplayHintsActive = m_serializer.LoadBool(s_gameplayHintsActiveKey);


				// First line subtitles
				if (m_serializer.HasKey(s_showSubtitlesGameKey))
				{
					// Game stores only stores the "OFF" state (value is 0)
					if (m_serializer.LoadInt(s_showSubtitlesGameKey) == 0)
						m_settings.m_showSubtitlesGame = true;
					else
						m_settings.m_showSubtitlesGame = false;
				}


				// Insights edit mode/live movie screen
				//	(labelled MISNOMER on the UI - showsSubtitlesInsights - refers to the insights in game context)
				if (m_serializer.HasKey(s_showSubtitlesInsightsKey))
				{
					// Game stores only stores the "OFF" state (value is 0)
					if (m_serializer.LoadInt(s_showSubtitlesInsightsKey) == 0)
						m_settings.m_showSubtitlesInsights = true;
					else
						m_settings.m_showSubtitlesInsights = false;
				}


				// Music volume
				if (m_serializer.HasKey(s_musicVolumeKey))
					m_settings.m_musicVolume = m_serializer.LoadFloat(s_musicVolumeKey);


				// Effects volume
				if(m_serializer.HasKey(s_effectsVolumeKey))
					m_settings.m_effectsVolume = m_serializer.LoadFloat(s_effectsVolumeKey);


				// Voice volume
				if(m_serializer.HasKey(s_voiceVolumeKey))
					m_settings.m_voiceVolume = m_serializer.LoadFloat(s_voiceVolumeKey);


				// Update resource values
				UpdateAudioControllerValues();
			}


			// Set to device language by default
			string chosenLanguageLongCode	= SystemLanguageUtils.GetSystemLanguageString();

			// Load language change
			if (PlatformCaps.SupportsCustomLanguageSelection()) 
				if (m_serializer.HasKey(s_languageLongCodeKey))
					chosenLanguageLongCode = m_serializer.LoadString(s_languageLongCodeKey);

			// Falls back to "enUS" when the saved or system long code is not recognised; if that
			// also fails the language stays null.
			MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
			m_settings.m_language = localization.LanguageForLongCode(chosenLanguageLongCode);

			if (m_settings.m_language == null)	
				m_settings.m_language = localization.LanguageForLongCode("enUS");

			LanguageSettings.ConfigureFontsForLanguage( m_settings.m_language, null );


			// Gamepad
			if (m_serializer.HasKey(s_gamepadLayoutKey))
			{
				// The stored int is cast back unchecked, so reordering the Layout or
				// JoystickSensitivity enums changes what saved values mean.
				m_settings.m_gamepadLayout = (Mobile.VirtualGamepad.Layout)m_serializer.LoadInt(s_gamepadLayoutKey);
				Mobile.VirtualGamepad.SetLayout(m_settings.m_gamepadLayout);
			}


			// Joystick sensitivity
			if (m_serializer.HasKey(s_joystickSensitivityKey))
			{
				m_settings.m_joystickSensitivity = (Mobile.VirtualGamepad.JoystickSensitivity)m_serializer.LoadInt(s_joystickSensitivityKey);
			}
			Mobile.VirtualGamepad.SetJoystickSensitivity(m_settings.m_joystickSensitivity);
		}


		// Precondition
		// [none]

		// Postcondition
		public override void OnLoadSettings(GamestateSerializer ser)
		{
			// Set the serializer
			base.OnLoadSettings(ser);
			// The serializer must be kept before Load, because Load reads every key through it.
			m_serializer		= ser;


			// Load the settings
			Load();
		}


		// Precondition
		// [none]

		// Postcondition
		public void ApplyGameplayHintsSetting(bool hintsActive)
		{
			m_serializer.Save(s_gameplayHintsActiveKey, hintsActive);
			m_settings.m_gameplayHintsActive = hintsActive;
			m_serializer.Commit();
		}

		
		// Precondition
		// [none]

		// Postcondition
		public void ApplyGameSubtitlesSetting(bool show)
		{
			// Subtitle keys store inverted values: 0 means shown and 1 means hidden, matching the
			// check in Load; Load treats any non-zero value as hidden.
			m_serializer.Save(s_showSubtitlesGameKey, (show ? 0 : 1));
			m_settings.m_showSubtitlesGame = show;
			m_serializer.Commit();
		}


		// Precondition
		// [none]

		// Postcondition
		public void ApplyInsightsSubtitlesSetting(bool show)
		{
			m_serializer.Save(s_showSubtitlesInsightsKey, (show ? 0 : 1));
			m_settings.m_showSubtitlesInsights = show;
			m_serializer.Commit();
		}

				
		// Precondition
		// [none]

		// Postcondition
		public void ApplyLanguageSetting(MIVIRO.Language language)
		{
			// Load new strings
			MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
			// Strings and fonts are swapped before the UI is relabelled, so LocalizeLabels picks
			// up the new text. The short code is saved but never read by Load.
			localization.Load(language.m_longcode);
			LanguageSettings.ConfigureFontsForLanguage( language, null );


			// Save language settings
			m_serializer.Save(s_languageShortCodeKey, language.m_shortcode);
			m_serializer.Save(s_languageLongCodeKey, language.m_longcode);


			// Refresh UI strings
			UIManager uiManager = Game.AcquireComponent<UIManager>();
			if (uiManager)
				uiManager.LocalizeLabels();


			// Update save
			m_serializer.Commit();


			// Update our internal record
			m_settings.m_language = language;
		}


		// Precondition
		// [none]

		// Postcondition
		public void ApplyMusicVolumeSetting(float volume)
		{
			m_serializer.Save(s_musicVolumeKey, volume);
			m_settings.m_musicVolume = volume;
			m_serializer.Commit();

			// Music volume covers the title, game and menu music categories; this must stay in
			// step with UpdateAudioControllerValues.
			AudioController.SetCategoryVolume( "Master/Title/Music", m_settings.m_musicVolume );
			AudioController.SetCategoryVolume( "Master/Game/Music", m_settings.m_musicVolume );
			AudioController.SetCategoryVolume( "Master/Menu/Music", m_settings.m_musicVolume );
		}


		// Precondition
		// [none]

		// Postcondition
		public void ApplyEffectsVolumeSetting(float volume)
		{
			m_serializer.Save(s_effectsVolumeKey, volume);
			m_settings.m_effectsVolume = volume;
			m_serializer.Commit();

			// Effects volume covers the title ambient, game sound, game ambient and menu sound
			// categories, the same set as in UpdateAudioControllerValues.
			AudioController.SetCategoryVolume( "Master/Title/Ambient", m_settings.m_effectsVolume );
			
			AudioController.SetCategoryVolume( "Master/Game/Sound", m_settings.m_effectsVolume );
			AudioController.SetCategoryVolume( "Master/Game/Ambient", m_settings.m_effectsVolume );

			AudioController.SetCategoryVolume( "Master/Menu/Sound", m_settings.m_effectsVolume );
		}


		// Precondition
		// [none]

		// Postcondition
		public void ApplyVoiceVolumeSetting(float volume)
		{
			m_serializer.Save(s_voiceVolumeKey, volume);
			m_settings.m_voiceVolume = volume;
			m_serializer.Commit();

			AudioController.SetCategoryVolume( "Master/Game/Voice", m_settings.m_voiceVolume );
		}


		// Precondition
		// [none]

		// Postcondition
		public void ApplyGamepadLayoutSetting(Mobile.VirtualGamepad.Layout layout)
		{
			m_serializer.Save(s_gamepadLayoutKey, (int)layout);
			m_settings.m_gamepadLayout = layout;
			m_serializer.Commit();

			Mobile.VirtualGamepad.SetLayout(layout);
		}


		// Precondition
		// [none]

		// Postcondition
		public void ApplyJoystickSensitivitySetting(Mobile.VirtualGamepad.JoystickSensitivity sensitivity)
		{
			m_serializer.Save(s_joystickSensitivityKey, (int)sensitivity);
			m_settings.m_joystickSensitivity = sensitivity;
			m_serializer.Commit();

			Mobile.VirtualGamepad.SetJoystickSensitivity(sensitivity);
		}


		// Update audio controller values
		// Precondition
		//	m_settings must be initialized
		// Postcondition
		// [none]
		void UpdateAudioControllerValues()
		{
			// Pushes all three volumes onto every category at once; this is the only place loaded
			// values reach the audio controller before the player changes anything.
			AudioController.SetCategoryVolume( "Master/Title/Music", m_settings.m_musicVolume );
			AudioController.SetCategoryVolume( "Master/Title/Ambient", m_settings.m_effectsVolume );

			AudioController.SetCategoryVolume( "Master/Game/Sound", m_settings.m_effectsVolume );
			AudioController.SetCategoryVolume( "Master/Game/Ambient", m_settings.m_effectsVolume );
			AudioController.SetCategoryVolume( "Master/Game/Music", m_settings.m_musicVolume );
			AudioController.SetCategoryVolume( "Master/Game/Voice", m_settings.m_voiceVolume );

			AudioController.SetCategoryVolume( "Master/Menu/Music", m_settings.m_musicVolume );
			AudioController.SetCategoryVolume( "Master/Menu/Sound", m_settings.m_effectsVolume );
		}
	}
}
