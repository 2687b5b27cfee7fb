/*
 * SystemServices variant that, after the base late start, asks its own profile service's master
 * profile to load.
 */
using MIVIRO.IO;

using UnityEngine;

public class SimpleServices : SystemServices
{

    public SimpleServices()
        : base()
    {
    }

    public override void OnLateStart()
    {
        base.OnLateStart();

        LoadProfile();
    }

    protected bool LoadProfile()
    {
        MIVIRO.IUserProfileService ups = m_userProfileService;
        if (ups == null)
        {
            return false;
        }
        UserProfile profile = ups.GetMasterProfile();
        if (profile == null)
        {
            return false;
        }
        // No SetPath call here, so the profile loads from whatever path it already holds.
        profile.RequestLoad();
        return true;
    }
}
