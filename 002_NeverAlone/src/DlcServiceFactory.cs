using System;
using UnityEngine;
using Miviro.Engine.Bll;

/// <summary>
/// A factory to create a DLC service for supported platforms.
/// </summary>
public class DlcServiceFactory
{
    /// <summary>
    /// Creates the DLC service.
    /// </summary>
    /// <returns>the DLC service</returns>
    public static DlcService CreateDlcService()
    {
        // A platform-specific service takes priority; without one, only desktop players and
        // editors fall back to the empty service and other platforms throw.
        DlcService dlcService = BELVONIAFactory.CreateDlcService();
        if (dlcService != null)
        {
            return dlcService;
        }

        switch (Application.platform)
        {
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXPlayer:
        case RuntimePlatform.WindowsPlayer:
        case RuntimePlatform.WindowsEditor:
            return new EmptyDlcService();
        default:
            throw new NotImplementedException(Application.platform.ToString());
        }
    }
}
