/*
 * Shows a text and font pair set in the inspector for each language, chosen from the operating
 * system language rather than a localization service. Awake caches the Text and Start applies the
 * pair once. Nothing applies it again unless Localize is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
    [RequireComponent(typeof(Text))]
    public class LocalizeTextExplicit : MonoBehaviour
    {
        [SerializeField]
        private string m_locId;

        public string LocalizationId
        {
            get
            {
                return m_locId;
            }
            set
            {
                m_locId = value;
            }
        }

        private Text m_text;

        /// <summary>
        /// Maps Application.systemLanguage to one of the serialized pairs. ChineseSimplified,
        /// English and every language without its own field, such as Greek or Unknown, fall back to
        /// m_enUS. Plain Chinese uses m_zhCN, and any Portuguese uses m_ptBR.
        /// </summary>
        private LocalizeTextExplicit.LocalizationPair GetLocalizationPair()
        {
            SystemLanguage language = Application.systemLanguage;
            switch (language)
            {
                case SystemLanguage.Chinese:
                    {
                        return this.m_zhCN;
                    }
                case SystemLanguage.Danish:
                    {
                        return this.m_daDA;
                    }
                case SystemLanguage.Dutch:
                    {
                        return this.m_nlNL;
                    }
                case SystemLanguage.Finnish:
                    {
                        return this.m_fiFI;
                    }
                case SystemLanguage.French:
                    {
                        return this.m_frFR;
                    }
                case SystemLanguage.German:
                    {
                        return this.m_deDE;
                    }
                case SystemLanguage.Italian:
                    {
                        return this.m_itIT;
                    }
                case SystemLanguage.Japanese:
                    {
                        return this.m_jaJP;
                    }
                case SystemLanguage.Korean:
                    {
                        return this.m_koKR;
                    }
                case SystemLanguage.Norwegian:
                    {
                        return this.m_noNO;
                    }
                case SystemLanguage.Polish:
                    {
                        return this.m_plPL;
                    }
                case SystemLanguage.Portuguese:
                    {
                        return this.m_ptBR;
                    }
                case SystemLanguage.Russian:
                    {
                        return this.m_ruRU;
                    }
                case SystemLanguage.Spanish:
                    {
                        return this.m_esES;
                    }
                case SystemLanguage.Swedish:
                    {
                        return this.m_svSV;
                    }
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.English:
                default:
                    {
                        return this.m_enUS;
                    }
            }
        }

        /// <summary>
        /// One pair for each handled language. Because LocalizationPair is a struct,
        /// GetLocalizationPair returns a copy, and changing that copy does not change the field.
        /// </summary>
        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_enUS;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_deDE;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_frFR;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_itIT;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_esES;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_jaJP;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_ruRU;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_ptBR;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_koKR;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_nlNL;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_plPL;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_daDA;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_svSV;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_fiFI;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_noNO;

        [SerializeField]
        private LocalizeTextExplicit.LocalizationPair m_zhCN;

        public LocalizeTextExplicit()
        {
        }

        public void Localize()
        {
            LocalizeTextExplicit.LocalizationPair localizationPair = this.GetLocalizationPair();
            // Both text and font are overwritten, so a pair with no font assigned leaves the Text
            // with a null font.
            m_text.text = localizationPair.m_text;
            m_text.font = localizationPair.m_font;
        }

        /// <summary>
        /// Subclasses overriding Awake or Start must call the base version, or m_text stays null
        /// and Localize fails.
        /// </summary>
        protected virtual void Awake()
        {
            m_text = GetComponent<Text>();
        }

        protected virtual void Start()
        {
            this.Localize();
        }

        [Serializable]
        public struct LocalizationPair
        {
            public string m_text;

            public Font m_font;
        }
    }
}
