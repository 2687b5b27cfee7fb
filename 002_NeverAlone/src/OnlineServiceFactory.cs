using UnityEngine;

using NeverAlone.Mobile.Android;

/// <summary>
/// A factory class for creating an online service of the correct type depending on the current platform.
/// </summary>
public class OnlineServiceFactory
{
    //
    // Constructors
    //
    public OnlineServiceFactory()
    {
    }

    //
    // Methods
    //

    /// <summary>
    /// Creates the correct sessions manager for platforms that use a sessions manager
    /// </summary>
    public static OnlineService CreateOnlineService()
    {
        // check for demo build
        if (MIVIRO.Build.DemoBuild)
        {
            // A demo build always gets the demo service, whatever the platform.
            return new DemoOnlineService();
        }

        // Windows and macOS both use the local service. Android uses its own service. Every other
        // platform gets the stub.
        switch (Application.platform)
        {
            // Use fake implementation to emulate LibOnline
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    return new LocalOnlineService();
                }
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                {
                    return new LocalOnlineService();
                }

            case RuntimePlatform.Android:
                {
                    return new AndroidOnlineService();
                }

            case RuntimePlatform.IPhonePlayer:
            default:
                {
                    return new StubOnlineService();
                }
        }
    }
}
