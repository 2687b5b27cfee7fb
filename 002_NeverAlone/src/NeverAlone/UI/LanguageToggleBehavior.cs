/*
 * A Toggle bound to one language long code. At start it looks up the language from localization
 * and turns itself on if that language is the saved setting. When switched on to a different
 * language, it moves the selection indicator, plays a sound and starts a short real-time delay.
 * Update applies the language to the settings once the delay has passed, but only if the toggle is
 * still on.
 */
using UnityEngine;
using UnityEngine.UI;

using MIVIRO;

namespace NeverAlone.UI
{
	[RequireComponent(typeof(Toggle))]
	public class LanguageToggleBehavior : MonoBehaviour
	{
		[SerializeField]
		private Transform m_selectionIndicator;
		[SerializeField]
		private string m_languageLongCode = "enUS";
		[SerializeField]
		private string m_selectionAudioId = "SFX_Menu_Slider";

		private Toggle m_toggle;
		private Language m_language;
		private GameSettingsService m_settings;

		/// <summary>
		/// Seconds between the toggle switching on and the language being applied.
		/// </summary>
		private static readonly float m_delayTime = 0.1f;
		private TimerReal m_delayTimer;

		public MIVIRO.Language Language
		{
			get { return m_language; }
		}

		public string LanguageLongCode
		{
			get { return m_languageLongCode; }
		}
		
		public void Select()
		{
			m_toggle.isOn = true;
			// NotifyToggleOn lets the group switch the other toggles off, so only one language
			// stays selected.
			m_toggle.group.NotifyToggleOn(m_toggle);

			m_selectionIndicator.transform.position = transform.position;
		}

		private void Awake()
		{
			m_toggle = GetComponent<Toggle>();
			m_delayTimer = new TimerReal();

			if(m_selectionIndicator == null)
			{
				throw new System.MissingFieldException("m_selectionIndicator");
			}
		}

		private void Start()
		{
			m_toggle.onValueChanged.AddListener(OnToggleChanged);

			MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
			if(localization != null)
			{
				m_language = localization.LanguageForLongCode(m_languageLongCode);
			}

			m_settings = Game.Acquire<GameSettingsService>();
			if(m_settings != null && m_settings.Language.m_longcode == m_languageLongCode)
			{
				m_toggle.isOn = true;
				m_toggle.group.NotifyToggleOn(m_toggle);
			}
		}

		private void OnDestroy()
		{
			m_toggle.onValueChanged.RemoveListener(OnToggleChanged);
		}

		private void OnToggleChanged(bool value)
		{
			// The language objects are compared by reference, so switching on the language that is
			// already set starts no timer.
			if(value && (object)m_settings.Language != (object)m_language)
			{
				m_delayTimer.StartTiming();

				m_selectionIndicator.transform.position = transform.position;
				AudioController.Play(m_selectionAudioId);
			}
		}

		private void Update()
		{
			if(m_delayTimer.IsTiming() && m_delayTimer.IsRunElapsed(m_delayTime))
			{
				// If another toggle took over during the delay, this one is off and applies
				// nothing; its timer still stops.
				if(m_toggle.isOn)
				{
					m_settings.ApplyLanguageSetting(m_language);
				}

				m_delayTimer.StopTiming();
			}
		}
	}
}
