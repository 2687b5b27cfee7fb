/*
 * Maps the device language to the codes the game uses. It gives either a two-letter code from
 * Application.systemLanguage, or a language-plus-region code that on Android first checks the
 * device locale for Traditional Chinese. Languages outside the listed set, and Unknown, fall back
 * to English in both forms. The Android locale is read only by GetSystemLanguageString, through
 * IsSystemLangTraditionalChinese.
 */
using System;
using UnityEngine;

/// <summary>
/// Provides a utility for obtaining system language strings that have platform-independence.
/// </summary>
public class SystemLanguageUtils
{
	/// <summary>
	/// The class holds no state; every other member is static.
	/// </summary>
	public SystemLanguageUtils() {
	}

    /// <summary>
    /// No locale check here, so Traditional and Simplified Chinese both give zh. Japanese and
    /// Korean give jp and kr, not the ja and ko prefixes that GetSystemLanguageString returns.
    /// </summary>
    public static string GetSystemLanguageShortString()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Danish:
                {
                    return "da";
                }

            case SystemLanguage.Dutch:
                {
                    return "nl";
                }

            case SystemLanguage.English:
                {
                    return "en";
                }

            case SystemLanguage.Finnish:
                {
                    return "fi";
                }

            case SystemLanguage.French:
                {
                    return "fr";
                }

            case SystemLanguage.German:
                {
                    return "de";
                }

            case SystemLanguage.Italian:
                {
                    return "it";
                }

            case SystemLanguage.Japanese:
                {
                    return "jp";
                }

            case SystemLanguage.Korean:
                {
                    return "kr";
                }

            case SystemLanguage.Norwegian:
                {
                    return "no";
                }

            case SystemLanguage.Polish:
                {
                    return "pl";
                }

            case SystemLanguage.Portuguese:
                {
                    return "pt";
                }

            case SystemLanguage.Russian:
                {
                    return "ru";
                }

            case SystemLanguage.Spanish:
                {
                    return "es";
                }

            case SystemLanguage.Swedish:
                {
                    return "sv";
                }

            case SystemLanguage.Chinese:
                {
                    return "zh";
                }

            // Unknown and every language not listed above map to English.
            case SystemLanguage.Unknown:
            default:
                {
                    return "en";
                }
        }
    }

    /// <summary>
    /// Decides from the Android locale string alone; on other platforms locale stays empty and the
    /// answer is false.
    /// </summary>
    private static bool IsSystemLangTraditionalChinese()
    {
        string locale = String.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Calls the static GetLocale of a Java plugin class, creating a new AndroidJavaClass
            // on each call.
            AndroidJavaClass jo = new AndroidJavaClass("com.albedor.unityplugins.SystemLanguage");
            locale = jo.CallStatic<string>("GetLocale");
        }

        //Just in case it's not android.
        if (locale.Length == 0)
            return false;

        // If we find a zh, but it's zh-Hans AKA Simplified Chinese, then return false.
        if (locale.IndexOf("zh", StringComparison.OrdinalIgnoreCase) < 0 || locale.IndexOf("hans", StringComparison.OrdinalIgnoreCase) >= 0)
            return false;

        // Otherwise it's either Hant (Traditional), zh- and HK or ChS or CN, or it's in the form ChT or zh-TW

        if (locale.IndexOf("hant", StringComparison.OrdinalIgnoreCase) >= 0 || locale.IndexOf("hk", StringComparison.OrdinalIgnoreCase) >= 0 ||
            locale.IndexOf("tw", StringComparison.OrdinalIgnoreCase) >= 0 || locale.IndexOf("ms", StringComparison.OrdinalIgnoreCase) >= 0 ||
            locale.IndexOf("ml", StringComparison.OrdinalIgnoreCase) >= 0)
            return true;

        // All checks are case-insensitive substring searches. For example, zh-TW matches tw and
        // gives true, zh-Hans-CN is rejected earlier because it contains hans, and zh-CN matches
        // none of hant, hk, tw, ms or ml and ends here with false.
        return false;
    }

    /// <summary>
    /// The Traditional Chinese check runs before the switch, so on Android a Chinese system
    /// language with locale zh-TW gives zhHK rather than zhCN.
    /// </summary>
    public static string GetSystemLanguageString()
    {
        if (IsSystemLangTraditionalChinese())
            return "zhHK";

        switch (Application.systemLanguage)
        {

            case SystemLanguage.Danish:
                {
                    return "daDA";
                }

            case SystemLanguage.Dutch:
                {
                    return "nlNL";
                }

            case SystemLanguage.English:
                {
                    return "enUS";
                }

            case SystemLanguage.Finnish:
                {
                    return "fiFI";
                }

            case SystemLanguage.French:
                {
                    return "frFR";
                }

            case SystemLanguage.German:
                {
                    return "deDE";
                }

            case SystemLanguage.Italian:
                {
                    return "itIT";
                }

            case SystemLanguage.Japanese:
                {
                    return "jaJP";
                }

            case SystemLanguage.Korean:
                {
                    return "koKR";
                }

            case SystemLanguage.Norwegian:
                {
                    return "noNO";
                }

            case SystemLanguage.Polish:
                {
                    return "plPL";
                }

            // Portuguese maps to the Brazilian region code.
            case SystemLanguage.Portuguese:
                {
                    return "ptBR";
                }

            case SystemLanguage.Russian:
                {
                    return "ruRU";
                }

            case SystemLanguage.Spanish:
                {
                    return "esES";
                }

            case SystemLanguage.Swedish:
                {
                    return "svSV";
                }

            case SystemLanguage.Chinese:
                {
                    return "zhCN";
                }

            // Unknown and unlisted languages fall back to enUS.
            case SystemLanguage.Unknown:
            default:
                {
                    return "enUS";
                }
        }
    }

}
