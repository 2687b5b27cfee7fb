/*
 * Maps an achievement name to its enum value by comparing the key case-insensitively against every
 * enum name. Returns Achievement.Invalid when nothing matches.
 */
using System;

using MIVIRO;

public class AchievementUtils
{
    public AchievementUtils()
    {
    }

    public static Achievement ConvertStringToAchievement(string key)
    {
        int enumValue = 0;

        string[] names = Enum.GetNames(typeof(Achievement));

        foreach (string name in names)
        {
            // Match achievement name with key
            if (name.ToLower().CompareTo(key.ToLower()) == 0)
            {
                // GetNames and GetValues list the members in the same order, so the counter that
                // points at the matching name also points at its value.
                Array values = Enum.GetValues(typeof(Achievement));
                return (Achievement)(int)values.GetValue(enumValue);
            }
            enumValue++;
        }
        return Achievement.Invalid;
    }

    public static int ConvertAchievementToIndex( Achievement achievement )
    {
        return 0;
    }
}
