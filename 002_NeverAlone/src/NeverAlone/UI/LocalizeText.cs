/*
 * Sets a Unity UI Text to the localized string for a serialized id, choosing a TrueType font from
 * UIManager by the type on the sibling FontSettings. It localizes once in Start and again on every
 * LanguageChanged game event, unsubscribing when destroyed. Awake must run first, since Localize
 * uses the cached Text and FontSettings.
 */
using MIVIRO;
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
    [RequireComponent(typeof(Text))]
    public class LocalizeText : MonoBehaviour
    {
        [SerializeField]
        private string m_locId;

        public string LocalizationId
        {
            get
            {
                return this.m_locId;
            }
            set
            {
                this.m_locId = value;
            }
        }

        private Text m_text;

        private FontSettings m_settings;

        public LocalizeText()
        {
        }

        public void Localize()
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            if (uiManager)
            {
                // No FontSettings counts as UILarge. UISmall and Subtitle share the subtitle font,
                // and Ignore leaves the font unchanged. The font is touched only when a UIManager
                // exists.
                if (m_settings == null || m_settings.m_type == FontSettings.FontType.UILarge)
                {
                    m_text.font = uiManager.m_fontTtfUI;
                }
                else
                {
                    if (m_settings.m_type == FontSettings.FontType.UISmall || m_settings.m_type == FontSettings.FontType.Subtitle)
                    {
                        m_text.font = uiManager.m_fontTtfSubtitle;
                    }
                }
            }

            MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
            string translation = localization.GetString(m_locId);

            // A missing or empty translation falls back to showing the id itself.
            if (string.IsNullOrEmpty(translation))
            {
                m_text.text = m_locId;
            }
            else
            {
                m_text.text = translation;
            }
        }

        protected virtual void Awake()
        {
            m_text = GetComponent<Text>();

            m_settings = GetComponent<FontSettings>();
        }

        /// <summary>
        /// Subclasses overriding Awake or Start must call the base version, or m_text stays null
        /// and the language subscription never happens.
        /// </summary>
        protected virtual void Start()
        {
            GameEventManager.Instance.Subscribe(new OnGameEventFn(this.OnLanguageChanged), GameEvent.LanguageChanged);
            this.Localize();
        }

        private void OnDestroy()
        {
            GameEventManager.Instance.Unsubscribe(new OnGameEventFn(this.OnLanguageChanged), GameEvent.LanguageChanged);
        }

        private void OnLanguageChanged(GameEvent evt, GameObject src, GameEventArgs args)
        {
            this.Localize();
        }
    }
}
