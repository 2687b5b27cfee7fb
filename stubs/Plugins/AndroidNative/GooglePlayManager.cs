// Stand-in for Stan's Android Native GooglePlayManager: the player's achievements, kept here
// while signed in; the achievements screen is only counted.
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    // Host/test (not the plug-in's): the achievements unlocked, whether they were loaded, and how
    // often the achievements screen was asked for.
    public readonly List<string> UnlockedAchievements = new List<string>();
    public bool AchievementsLoaded;
    public int AchievementsUIShown;

    public void LoadAchievements()
    {
        if (Connected("LoadAchievements"))
            AchievementsLoaded = true;
    }

    public void ShowAchievementsUI()
    {
        if (Connected("ShowAchievementsUI"))
            AchievementsUIShown++;
    }

    public void UnlockAchievement(string achievementId)
    {
        if (Connected("UnlockAchievement") && !UnlockedAchievements.Contains(achievementId))
            UnlockedAchievements.Add(achievementId);
    }

    public void ResetAchievement(string achievementId)
    {
        if (Connected("ResetAchievement"))
            UnlockedAchievements.Remove(achievementId);
    }

    static bool Connected(string call)
    {
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            return true;
        Debug.LogWarning("GooglePlayManager." + call + ": not connected");
        return false;
    }
}
