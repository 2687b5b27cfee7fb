// Stand-in for NGUI's Localization: the table of localized strings that the game publishes for a
// language (Set); Get looks a key up and gives the key itself when it is missing. Setting a table
// makes the enabled UILocalize labels take their text from it again.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static Dictionary<string, string> s_dictionary = new Dictionary<string, string>();

    static Localization()
    {
        Engine.Resetting += () =>
        {
            s_dictionary = new Dictionary<string, string>();
            language = null;
        };
    }

    // The language of the table last set.
    public static string language { get; private set; }

    public static void Set(string languageName, Dictionary<string, string> dictionary)
    {
        language = languageName;
        s_dictionary = dictionary ?? new Dictionary<string, string>();
        foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>())
            if (loc.isActiveAndEnabled)
                loc.OnLocalize();
    }

    public static string Get(string key)
    {
        string value;
        if (key != null && s_dictionary.TryGetValue(key, out value))
            return value;
        return key;
    }
}
