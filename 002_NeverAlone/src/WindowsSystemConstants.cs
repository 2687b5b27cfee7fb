/// <summary>
/// Unsigned constants for Windows input: device limits, two controller connect and disconnect
/// notification codes, and controller identifiers.
/// </summary>
public class WindowsSystemConstants
{
    public const uint MAX_XINPUT_DEVICES = 4;
    public const uint MAX_STEAM_CONTROLLERS = 2;
    public const uint ControllerConnected = 100;
    public const uint ControllerDisconnected = 101;

    public const uint GenericController = 0;
    public const uint XboxControllerOne = 1;
    public const uint XboxControllerTwo = 2;
    public const uint XboxControllerThree = 3;
    public const uint XboxControllerFour = 4;
}
