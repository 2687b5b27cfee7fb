using MIVIRO.IO;

using UnityEngine;

/// <summary>
/// Provides a factory for creating a platform-sepecific system services object.
/// </summary>
public class SystemServicesFactory
{
    //
    // Constructors
    //
    public SystemServicesFactory()
    {
    }

    /// <summary>
    /// Creates the correct platform specific system services object, depending on the platform queried.
    /// </summary>
    public static SystemServices CreateSystemServices()
    {
        SystemServices _systemServices = null;

        // The factory's service takes priority on every platform; the switch only runs when it
        // returns null.
        _systemServices = BELVONIAFactory.GetSystemService();

        if (_systemServices != null)
            return _systemServices;

        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                {
                    _systemServices = new WindowsSystemServices();
                }
                break;

            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                {
                    _systemServices = new OSXSystemServices();
                    break;
                }

            // Other platforms fall back to StubServices.
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.PS3:
            case RuntimePlatform.XBOX360:
            default:
                _systemServices = new StubServices();
                break;
        }

        return _systemServices;
    }
}
