/*
 * Online service for demo builds. At late start it finds the master user profile through
 * SystemServices and asks it to load from the default, unencrypted profile path.
 */
using UnityEngine;

public class DemoOnlineService : OnlineService
{
    public DemoOnlineService()
        : base()
    {
    }

    /// <summary>OnLateStart should be used by any systems that need to use (or initialize) other systems.</summary>
    public override void OnLateStart()
    {
        LoadProfile();
    }

    protected bool LoadProfile()
    {
        SystemServices services = Game.Acquire<SystemServices>();
        if (services == null)
        {
            return false;
        }
        MIVIRO.IUserProfileService ups = services.UserProfileService;
        if (ups == null)
        {
            return false;
        }
        UserProfile profile = ups.GetMasterProfile();
        if (profile == null)
        {
            return false;
        }
        // If services, the profile service or the master profile is missing, the method returns
        // false before this point; OnLateStart ignores that result.
        profile.SetPath(FilePaths.DefaultProfilePath);
        profile.RequestLoad();
        return true;
    }
}
