using UnityEngine;
using System;
using System.Collections.Generic;
using MIVIRO;

/// <summary>
/// Keeps the chosen interface language as a short and a long code, persists them, and swaps the UI
/// fonts to match.
/// </summary>
public class LanguageSettings : MonoBehaviour 
{    
    private struct FontSet
    {
        public UIFont bitmapUILarge;
        public UIFont bitmapUISmall;
        public UIFont bitmapSubtitle;
        public Font ttfUILarge;
        public Font ttfUISmall;
        public Font ttfSubtitle;
    }

    public static string LANGUAGE_SHORTCODE     = "LANGUAGE_SHORTCODE";
    public static string LANGUAGE_LONGCODE      = "LANGUAGE_LONGCODE";
	 
    static string m_currentLanguageShortCode = "en";    // use two-letter language short code (SystemLanguage.English converts to short code "en")
    static string m_currentLanguageLongCode  = "enUS";  // default to Long Code "enUS" so that it will match our defaults.
 
    public MenuList m_languageOptions;

    static bool	m_isInitialized;

    public static void SetDefaultLanguage()
    {
        // The system language overwrites both codes; Load and LoadDefault call this first, and any
        // saved or forced values then replace it.
        m_currentLanguageLongCode = SystemLanguageUtils.GetSystemLanguageString();  
        m_currentLanguageShortCode = SystemLanguageUtils.GetSystemLanguageShortString();
    }

    public static MIVIRO.Language GetLanguage()
    {
        MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
        List<MIVIRO.Language> availableLanguages = localization.GetAvailableLanguages();

        // When several entries share the long code, the last match wins.
        MIVIRO.Language result = null;	// null means use default language
        foreach (MIVIRO.Language lang in availableLanguages)
        {        	
        	if (lang.m_longcode == m_currentLanguageLongCode)
        	{
        		result = lang;
        	}
        }

        return result;
    }

    void Awake()
    { 
        MenuPanel p = GetComponent<MenuPanel>();
        p.MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
    }

    void OnDestroy()
    { 
        MenuPanel p = GetComponent<MenuPanel>();
        p.MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
    }

    public static void LoadDefault(UIManager ui)
    {
        // Only before Load has run once, so a language already picked is not reset to the system
        // default.
        if (m_isInitialized) {
			return;
		}

        SetDefaultLanguage();

        MIVIRO.Language lang = GetLanguage();
        // The UIManager is passed in directly because it cannot yet be acquired through Game at
        // this point.
        ConfigureFontsForLanguage(lang, ui);			// UIManager is not fully initialized at this point
    }

    public static void Load()
    {
        MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
        SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>(); 
        if (slm == null)
        {
            return; 
        }

        SetDefaultLanguage();

        // Saved codes are read only on platforms that allow choosing a custom language; elsewhere
        // the system language is kept.
        if (PlatformCaps.SupportsCustomLanguageSelection())
        {
            GamestateSerializer s = slm.GetSerializer();
            if (s != null)
            {  
                if (s.HasKey(LANGUAGE_SHORTCODE))
                {
                    m_currentLanguageShortCode = s.LoadString(LANGUAGE_SHORTCODE);
                }

                if (s.HasKey(LANGUAGE_LONGCODE))
                {
                    m_currentLanguageLongCode = s.LoadString(LANGUAGE_LONGCODE);
                }
            }
        }
			
		// Set preference based on system preferences only once (per launch)
		if (!m_isInitialized) {

			DebugConsole console = Game.Acquire<DebugConsole>();
			if (console != null) {

				Variable debugVar;
				// Debug console variables override the saved language once per launch; quote
				// characters are stripped from the value.
				if (console.GetConsoleVariable("forceLanguage", out debugVar) && debugVar.String != null && debugVar.String.Length > 0) {
					m_currentLanguageLongCode = debugVar.String.Replace("\"", string.Empty);	// Long Code
				}
				if (console.GetConsoleVariable("forceLanguageShort", out debugVar) && debugVar.String != null && debugVar.String.Length > 0) {
					m_currentLanguageShortCode = debugVar.String.Replace("\"", string.Empty);	// Short Code
				}

			}

			m_isInitialized = true;
		}
 
		// Check to see if language defined by ShortCode is supported by our game's Live Localization, else default to US English
		// This is a fail safe, but should never happen since the ShortCode is from the available languages previously saved to file
		// Because it is possible for the list of locales to change between updates, if the ShortCode from the saved file is not found,
		// cause it to be "reset" to the platform default settings.
        List<MIVIRO.Language> availableLanguages = localization.GetAvailableLanguages();
		MIVIRO.Language lang = null;
        bool foundLanguage = false;
        foreach (MIVIRO.Language l in availableLanguages)
		{
			if (l.m_longcode == m_currentLanguageLongCode)
			{
                foundLanguage = true;
				lang = l;
			}
		}
        // An unknown long code falls back to enUS and en. lang stays null, so
        // ConfigureFontsForLanguage changes no fonts.
        if (!foundLanguage)
        {
            m_currentLanguageLongCode = "enUS";

			// set shortCode to en so that we are consistent with the defaults if we need to "reset" for some reason
			m_currentLanguageShortCode = "en";
		}

		// Initialize Live Localization with the defined language
        localization.Load(m_currentLanguageLongCode);	// Use Long Code

        ConfigureFontsForLanguage(lang);
    }

    void MenuReady(MenuPanel p)
    {
        if (!m_languageOptions.SelectItemMatchingDataString(m_currentLanguageLongCode))
        {
            if (Logging.logErrors)
            {
                Debug.Log("Failed to select current language in options list using code '" + m_currentLanguageLongCode + "'");
            }
        }
    }
	
    public void OnListSelected(MenuList list)
    {
        ConfirmSelection(list);
        // Choosing an entry applies it right away and closes the menu.
        GetComponent<MenuPanel>().PopMenu();
    }

    public void ConfirmSelection(MenuList list)
    {
        MIVIRO.Language result = null;
        if (!TryGetSelectedLanguage(list, out result))
        {
            return;
        }
        
        // Entries with an empty name are ignored, so they never change the language.
        if (result != null && !string.IsNullOrEmpty(result.m_name))
        {
            // store the current selection
            m_currentLanguageLongCode = result.m_longcode;
            m_currentLanguageShortCode = result.m_shortcode;
            ConfigureFontsForLanguage(result);

            // reload the localization 
            MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
            localization.Load(m_currentLanguageLongCode);

            // save the current selection immediately, we can't rely on having an online service save to persist because we're calling this code from the main menu
            Save();

            // finally, update all labels that are PlatformLocalized with the new text
            // this will catch changes to the "official" text string in the source, but it
            // will not catch when a new user-specific string is loaded.
        	UILabel[] labels = gameObject.transform.root.GetComponentsInChildren<UILabel>();
        	foreach (UILabel label in labels)
        	{
        		PlatformUtils.PlatformLocalize(label, false);
        	}
        }
    }

    void Save()
    {
        SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>(); 
        if (slm == null)
        {
            return; 
        }

        GamestateSerializer s = slm.GetSerializer();
        if (s == null)
        {
            return;
        }

        s.Save(LANGUAGE_SHORTCODE, m_currentLanguageShortCode);
        s.Save(LANGUAGE_LONGCODE, m_currentLanguageLongCode);
        // Commit writes the language through at once, without waiting for any other save.
        s.Commit();
    }

    public bool ConfirmAnyChanges(MenuPanel p)
    {
        MenuList list = p.GetMenuOption<MenuList>(0);

        MIVIRO.Language result = null;
        if (!TryGetSelectedLanguage(list, out result))
        {
            return false;  
        }
        
        // Reached only after TryGetSelectedLanguage returned true, which guarantees result is not
        // null.
        if (string.IsNullOrEmpty(result.m_name))
        {
            return false;  
        }
        
        return (m_currentLanguageLongCode != result.m_longcode || m_currentLanguageShortCode != result.m_shortcode);
    }

    bool TryGetSelectedLanguage(MenuList list, out MIVIRO.Language lang)
    {
        MenuList.MenuListOption selection = list.Selected;
        lang = null;
        
        // A data string is looked up as a long code first; only rows without one fall back to a
        // Language data object.
        if (!string.IsNullOrEmpty(selection.m_dataString))
        {
            lang = Game.Acquire<MIVIRO.Localization>().LanguageForLongCode(selection.m_dataString);
            return lang != null;
        }
        
        if (selection.m_dataObject == null)
        {
            return false;  
        }
        
        lang = selection.m_dataObject as MIVIRO.Language;
        if (lang == null)
        {
            // error, obj not a language object
            return false;  
        }

        return true;
    }

    public void ApplySettings(MenuPanel p)
    {
        ConfirmSelection(p.GetMenuOption<MenuList>(0));
        Save();
    }

    static FontSet LoadFontSet(MIVIRO.Language lan)
    {
        FontSet fs = new FontSet();

        // turn off for korean and chinese and japanese

        bool hasNoSubtitleFont = 
            lan.m_longcode == "koKR" || 
            lan.m_longcode == "zhCN" || 
            lan.m_longcode == "jaJP";

        // Resource name is built from the language's font field plus the point size, e.g. font "X"
        // gives "Fonts/X50ptFont".
        fs.bitmapUILarge = Resources.Load("Fonts/" + lan.m_fontUI + "50ptFont") as UIFont;
        if (hasNoSubtitleFont)
        {
            fs.bitmapUISmall = fs.bitmapUILarge;
            fs.bitmapSubtitle = fs.bitmapUILarge;
        }
        else
        {
            fs.bitmapUISmall = Resources.Load("Fonts/" + lan.m_fontUI + "35ptFont") as UIFont;
            fs.bitmapSubtitle = Resources.Load("Fonts/" + lan.m_fontSubtitle + "40ptFont") as UIFont;
        }

        fs.ttfUILarge = FontSettings.GetTTF(lan.m_fontUI);
        fs.ttfUISmall = fs.ttfUILarge;
        fs.ttfSubtitle = FontSettings.GetTTF(lan.m_fontSubtitle);

        return fs;
    }

	public static void ConfigureFontsForLanguage(MIVIRO.Language lan, UIManager ui = null)
    {
        if (lan == null)
        {
          	return;
        }
		// A language without a UI font name leaves the current fonts in place.
		if (string.IsNullOrEmpty(lan.m_fontUI))
		{
			return;
		}

        if (ui == null)
        {
            ui = Game.AcquireComponent<UIManager>();
        }
        FontSet fs = LoadFontSet(lan);
        	
        // Passing true includes inactive labels, so hidden menus get the new fonts too.
        UILabel[] labels = ui.gameObject.transform.root.GetComponentsInChildren<UILabel>(true);

        foreach (UILabel l in labels)
        {        	
            // Every label's fonts are cleared before unloading, so the old font assets are no
            // longer referenced and UnloadUnusedAssets can free them before the new set is
            // applied.
            l.bitmapFont = null;
            l.trueTypeFont = null;
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        foreach (UILabel l in labels)
        {
            ConfigureFontsForLabel(l, fs);
        }

        ui.m_fontUILarge = fs.bitmapUILarge;
        ui.m_fontUISmall = fs.bitmapUISmall;
        ui.m_fontSubtitle = fs.bitmapSubtitle;

        ui.m_fontTtfUI = fs.ttfUILarge;
        ui.m_fontTtfSubtitle = fs.ttfSubtitle;

        // fire off an event, allowing somebody to update the fonts from any
        // unrecognized labels they may be controlling...
        GameEventManager.Instance.FireEvent(GameEvent.LanguageChanged, null, null);

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Labels marked truetype get a TTF; all others, including labels without FontSettings, get a
    /// bitmap font. Labels without FontSettings are treated as UILarge.
    /// </summary>
    static void ConfigureFontsForLabel(UILabel lb, FontSet fontSet)
    {
        FontSettings fset = lb.GetComponent<FontSettings>();
        if (fset != null && fset.m_truetype)
        { 
			lb.bitmapFont = null;
			if (fset == null || fset.m_type == FontSettings.FontType.UILarge)
            {
                lb.trueTypeFont = fontSet.ttfUILarge;
            }
            else if (fset.m_type == FontSettings.FontType.Subtitle)
            {
                lb.trueTypeFont = fontSet.ttfSubtitle;
            }
            else if (fset.m_type == FontSettings.FontType.UISmall)
            {
                lb.trueTypeFont = fontSet.ttfUISmall;
            }
            else
            {
                // OK, just ignore unlisted fonts, they may be set somewhere else...
            }
        }
        else
        {
			lb.trueTypeFont = null;
			if (fset == null || fset.m_type == FontSettings.FontType.UILarge)
			{
				lb.bitmapFont = fontSet.bitmapUILarge;
			}
			else if (fset.m_type == FontSettings.FontType.Subtitle)
			{
				lb.bitmapFont = fontSet.bitmapSubtitle;
			}
			else if (fset.m_type == FontSettings.FontType.UISmall)
			{
				lb.bitmapFont = fontSet.bitmapUISmall;
			}
			else
			{
				// OK, just ignore unlisted fonts, they may be set somewhere else...
			}
        }

		// This method updates the labels in a special way, see comment in UpdateLanguage(), 
		// sometimes we change the font used on a label, but downstream from where the initial language and font settings are first initialized.
		// This will catch those times. This check is relatively cheap, so it should not impact performance.

		LocalizeUpperCase lu = lb.GetComponent<LocalizeUpperCase>();
		if (lu != null)
		{
			// Labels with a LocalizeUpperCase component rebuild their text after the font change.
			lu.UpdateLanguage();
		}
    }
}
