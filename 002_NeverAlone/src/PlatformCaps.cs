/*
 * Static capability checks keyed on Application.platform, used to turn features on or off per
 * platform. Most answers are fixed per platform. SupportsFur also consults
 * BELVONIADeviceCapabilities, and three checks return the same constant on every platform.
 */
using UnityEngine;

public class PlatformCaps
{
    public PlatformCaps()
    {
    }

    /// <summary>
    /// True only on Windows and OSX, player or editor; every other platform, PS3 included, gets
    /// false.
    /// </summary>
    public static bool SupportsReflection()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    return true;
                }

            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                {
                    return true;
                }

            case RuntimePlatform.PS3:
            default:
                {
                    return false;
                }
        }
    }

    /// <summary>
    /// Uses the same platform set as SupportsReflection: Windows and OSX players and editors only.
    /// </summary>
    public static bool SupportsThreading()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    return true;
                }

            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                {
                    return true;
                }

            case RuntimePlatform.PS3:
            default:
                {
                    return false;
                }
        }
    }

    public static bool SupportsFur()
    {
        // A true device answer wins on any platform. Otherwise Windows and OSX return the device
        // check's result again, Linux players are always true, and all others are false.
        if (BELVONIADeviceCapabilities.SupportsFur() == true)
            return true;

        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    return BELVONIADeviceCapabilities.SupportsFur();
                }
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                {
                    return BELVONIADeviceCapabilities.SupportsFur();
                }

            case RuntimePlatform.LinuxPlayer:
                {
                    return true;
                }

            case RuntimePlatform.PS3:
            default:
                {
                    return false;
                }
        }
    }

    public static bool SupportsWaterDeformation()
    {
        return false;
    }

    public static bool SupportsTestLog()
    {
        switch (Application.platform)
        {
            // Standalone players only: the Windows and OSX editors return false.
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
                return true;
            default:
                return false;
        }
    }

    public static bool SupportsPlayerPrefs()
    {
        switch (Application.platform)
        {
            // PS3 is the only platform reported without player prefs.
            case RuntimePlatform.PS3:
                return false;
            default:
                return true;
        }
    }

    public static bool SupportsCustomLanguageSelection()
    {
        return true;
    }

    public static bool SupportsAsyncProfiles()
    {
        return false;
    }
}
