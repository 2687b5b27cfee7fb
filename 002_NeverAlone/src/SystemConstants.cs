/// <summary>
/// A platform-independent list of events and constants that can be listened for in various services.
/// </summary>
public class SystemConstants
{
    /// <summary>
    /// Notification used when a new user is added.
    /// </summary>
    public const uint UserAdded = 0;

    /// <summary>
    /// Notification used when a user is removed.
    /// </summary>
    public const uint UserRemoved = 1;

    /// <summary>
    /// Constant used to check if a user is the master user.
    /// </summary>
    public const uint MasterUserID = 0;

    /// <summary>
    /// Notification used when all users removed.
    /// </summary>
    public const uint AllUsersRemoved = 2;

    /// <summary>
    /// Notification used when a user signs into their gamer profile.
    /// </summary>
    public const uint UserSignedIn = 3;

    /// <summary>
    /// Notification used when a user signs out (off their gamer profile).
    /// </summary>
    public const uint UserSignedOut = 4;

    /// <summary>
    /// Notification used when a profile is loading.
    /// </summary>
    public const uint ProfileLoading = 5;

    /// <summary>
    /// Notification used when a profile is successfully loaded.
    /// </summary>
    public const uint ProfileLoaded = 6;

    /// <summary>
    /// Notification used if a profile fails to load because it doesn't exist.
    /// NOTE: On PS3 this also means that we need to create one.
    /// </summary>
    public const uint ProfileLoadFailed = 7;

    /// <summary>
    /// Notification used when a profile has been saved.
    /// </summary>
    public const uint ProfileSaved = 8;

    /// <summary>
    /// Notification used when a profile failed to save.
    /// NOTE: Not at all indicative of the reason.
    /// </summary>
    public const uint ProfileSaveFailed = 9;

    /// <summary>
    /// Notificaiton used when a profile has failed to save due to insufficient storage space.
    /// </summary>
    public const uint ProfileSaveFailedNoFreeSpace = 10;

    /// <summary>
    /// A profile has failed to load because of corruption. Derived from CELL_SAVEDATA_CBRESULT_ERR_BROKEN
    /// </summary>
    public const uint ProfileLoadFailedCorrupt = 11;

    /// <summary>
    /// A profile has been reset.
    /// </summary>
    public const uint ProfileReset = 12;

    /// <summary>
    /// A profile has been deleted.
    /// </summary>
    public const uint ProfileDeleted = 13;
    /// <summary>
    /// The application has been minimized (hiding behind the dashboard/home screen).
    /// </summary>
    public const uint ApplicationMinimized = 16;

    /// <summary>
    /// The application has been maximized (coming into focus from the dashboard/home screen).
    /// </summary>
    public const uint ApplicationMaximized = 17;

    /// <summary>
    /// A peripheral has been connected.
    /// </summary>
    public const uint ControllerConnected = 20;

    /// <summary>
    /// A peripheral has been disconnected.
    /// </summary>
    public const uint ControllerDisconnected = 21;

    public const uint ControllerAdded = 22;

    public const uint InputSettingsChanged = 23;
    public const uint PlayerInputIgnoreChanged = 24;

    public const uint OnlineServiceAvailable = 40;

    public const uint StatsReceived = 50;
    public const uint InadequateFramerate = 90;
    public const uint SeriousPerformanceIssues = 91;

    public const uint KeyBindingRequest = 92;

    /// <summary>
    /// Values from 100 up are reserved for platform-specific constants.
    /// </summary>
    public const uint PLATFORM_CONSTANTS_RANGE_START = 100;        // reserved for platform specific constants

    /// <summary>
    /// Values from 200 up are reserved for another platform's constants.
    /// </summary>
    public const uint XBOXONE_CONSTANTS_RANGE_START = 200;        // reserved for platform specific constants
    /// <summary>
    /// These sit above every reserved range so they cannot clash with platform constants.
    /// </summary>
    public const uint VIRTUAL_GAMEPAD_LAYOUT_UPDATED = 1001;
    public const uint JOYSTICK_SENSITIVITY = 1002;
}
