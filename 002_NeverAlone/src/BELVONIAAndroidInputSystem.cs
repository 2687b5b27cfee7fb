using UnityEngine;

/// <summary>
/// KeyCode.Escape is the Android back button. Each helper is true only in the frame the key goes
/// down or up.
/// </summary>
public class BELVONIAAndroidInputSystem : InputSystemBase
{
    public override string GetName() {
        return "Android Input System";
    }

    protected override void PollForJoystickEvents()
    {
        base.PollForJoystickEvents();
    }

    public static string GetInputDeviceConfigFileName() {
        Debug.LogError("commenting out android controller as doesnt work in unity so far");
        // This always returns null, so callers must handle a missing config name.
        return null;
    }

    /// <summary>
    /// Event to detect when back button is pressed during non gameplay states. To leave android sleeve.
    /// </summary>
    public static bool CheckForBackButtonDownUI()
    {
        if (Input.GetKeyDown(keyCode: KeyCode.Escape))
        {
            // This is also true while loading, even in Playing. So with state Playing and loading,
            // both the UI and InGame checks fire on one press.
            if (GameObjectSingleton<GamestateManager>.Instance.GetGamestate() != GamestateManager.Gamestate.Playing || GameObjectSingleton<GamestateManager>.Instance.IsGameLoading())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Event to detect when back button is pressed during gameplay states. To exit to main menu.
    /// </summary>
    public static bool CheckForBackButtonDownInGame()
    {
        if (Input.GetKeyDown(keyCode: KeyCode.Escape))
        {
            if (GameObjectSingleton<GamestateManager>.Instance.GetGamestate() == GamestateManager.Gamestate.Playing)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Event to detect when back button is pressed during non gameplay states. To leave android sleeve.
    /// </summary>
    public static bool CheckForBackButtonUpUI()
    {
        if (Input.GetKeyUp(keyCode: KeyCode.Escape))
        {
            // The same state rule as the press check applies here, so presses and releases pair
            // up.
            if (GameObjectSingleton<GamestateManager>.Instance.GetGamestate() != GamestateManager.Gamestate.Playing || GameObjectSingleton<GamestateManager>.Instance.IsGameLoading())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Event to detect when back button is pressed during gameplay states. To exit to main menu.
    /// </summary>
    public static bool CheckForBackButtonUpInGame()
    {
        if (Input.GetKeyUp(keyCode: KeyCode.Escape))
        {
            if (GameObjectSingleton<GamestateManager>.Instance.GetGamestate() == GamestateManager.Gamestate.Playing)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Event to detect back button pressed anywhere.
    /// </summary>
    public static bool CheckForBackButtonDownGlobal()
    {

        // There is no gamestate check, so this fires alongside whichever state-specific check also
        // matches.
        if (Input.GetKeyDown(keyCode: KeyCode.Escape))
        {

            return true;
        }
        return false;

    }

    /// <summary>
    /// Event to detect back button released anywhere.
    /// </summary>
    public static bool CheckForBackButtonUpGlobal()
    {

        if (Input.GetKeyUp(keyCode: KeyCode.Escape))
        {

            return true;
        }
        return false;

    }
}
