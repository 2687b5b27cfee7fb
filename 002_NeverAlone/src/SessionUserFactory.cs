using UnityEngine;

/// <summary>
/// Provides a class that can construct the correct platform specific SessionUser
/// by querying the platform type.
/// </summary>
public class SessionUserFactory
{
    //
    // Constructors
    //
    public SessionUserFactory()
    {
    }

    //
    // Methods
    //

    public static SessionUser CreateSessionUser(int deviceId)
    {
        // Every platform currently builds the base SessionUser. The cases are kept separate so
        // platforms can differ later.
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    return new SessionUser(deviceId);
                }

            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                {
                    return new SessionUser(deviceId);
                }

            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.PS3:
            case RuntimePlatform.XBOX360:

            default:
                {
                    return new SessionUser(deviceId);
                }
        }
    }
}
