using System.Collections.Generic;

/// <summary>
/// Rewrites control tokens in prompt text into the prompt tokens for the player's current input
/// device.
/// </summary>
public class PlatformUtils
{
    /// <summary>
    /// Only affects gamepad prompts. The keyboard and virtual gamepad maps ignore it.
    /// </summary>
    private static bool m_useAltMap = false;

    //! control strings are converted to "platform" strings via this map
    // THIS MAP SHOULD NOT BE MODIFIED WITH ADDITIONS NOR RE-ORDERING
    private static Dictionary<string, string> m_map = new Dictionary<string, string>()
    {
        { "(A)", "xb1-A" }, //"TOOLTIPJUMP" - this sneakily replaces the "TOOLTIPBOLA" key to use a new prompt asset for XB1
        { "xb1-SPECIAL", "xb1-X" },// "TOOLTIPNEEDLECROUCH" - this replace the "CROUCH" action with a better icon
    };

    //! A second choice map, in case we don't want the primary one, it uses alt prompts
    private static Dictionary<string, string> m_mapAlt = new Dictionary<string, string>()
    {
        { "(A)", "xb1--ALTB" },
        { "xb1-A", "xb1--ALTB" },
        { "xb1-B", "xb1--ALTA" },
    };

    /// <summary>
    /// Its keys are the only tokens replaced on keyboard. Any token missing here stays as written.
    /// </summary>
    private static Dictionary<string, string> m_keyboardMap = new Dictionary<string, string>() 
    {
        { "(A)", "pc-jump" },
        { "xb1-A", "pc-jump" },
        { "xb1-B", "pc-brace" },
        { "xb1-X", "pc-interact" },
        { "xb1-Y", "pc-switch" },
        { "xb1-las-lr", "pc-lr" },
        { "xb1-las-ud", "pc-ud" },
        { "xb1-ras-lr", "pc-lr" },
        { "xb1-ras-ud", "pc-ud" },
        { "xb1-SPECIAL", "pc-insight" },
        { "xb1-las-LEFT", "pc-LEFT" },
        { "xb1-las-RIGHT", "pc-RIGHT" },
        { "xb1-las-UP", "pc-ud" },
        { "xb1-ras-LEFT", "pc-LEFT" },
        { "xb1-ras-RIGHT", "PC-RIGHT" },
    };

    // keywords mapped to prompts for on-screen notification. Mobile
    private static Dictionary<string, string> VIRTUAL_GAMEPAD_SYMBOL_TRANSLATIONS = new Dictionary<string, string>() 
    {
        { "(A)", "vgp-A" },
        { "xb1-A", "vgp-A" },
        { "xb1-B", "vgp-B" },
        { "xb1-X", "vgp-X" },
        { "xb1-Y", "vgp-Y" },
        { "xb1-las-lr", "vgp-L / vgp-R" },
        { "xb1-las-ud", "vgp-U / vgp-D" },
        { "xb1-las-LEFT", "vgp-L" },
        { "xb1-las-RIGHT", "vgp-R" },
        { "xb1-las-UP", "vgp-U" },
        { "xb1-las-DOWN", "vgp-D" },
        { "xb1---FORCEA", "vgp-A" },
    };
    
    public static bool UseAltMap { set { m_useAltMap = value; } }

    private static Dictionary<string, string> GetMap(bool secondaryInput=false, bool forceGamepad=false)
    {
        // The virtual gamepad check uses the master device, before any secondary-device swap.
        // Mobile therefore always gets the virtual map and ignores secondaryInput and
        // forceGamepad.
        InputDevice device = InputSystem.MasterInputDevice;

        //Handle VirtualGamepad (Mobile)
        if (device != null && device is NeverAlone.Mobile.VirtualGamepadInputDevice)
        {
            return VIRTUAL_GAMEPAD_SYMBOL_TRANSLATIONS;
        }

        if (secondaryInput && InputSystem.SecondaryInputDevice!=null)
        {
            device = InputSystem.SecondaryInputDevice;
        }

        // This stays false, so a null device falls through to the gamepad maps.
        bool usingDeviceConnection = false;

        // you can force keyboard here (mostly for debug)
        // or, if no device connection, you must be using the keyboard
        if (device is MouseAndKeyboardInputDevice || (device == null && usingDeviceConnection))
        {
            // forceGamepad only matters on the keyboard path.
            if (!forceGamepad)
                return m_keyboardMap;
        }

        return m_useAltMap ? m_mapAlt : m_map;
    }

    private static string GetPlatformString(string s, bool useSecondaryInputDevice=false, bool forceGamepad=false)
    {
        Dictionary<string, string> map = GetMap(useSecondaryInputDevice,forceGamepad);

        // Tokens that are not in the map come back unchanged.
        if (map.ContainsKey(s)) return map[s];
        return s;
    }

    //! return the InputAction.Action associated to the current platform string for each enum
    public static IEnumerable<InputAction.Action> GetInputActions(string s)
    {
        // Matching is by substring, and one string can yield several actions. For example, "(A)"
        // gives Jump and SwimBoost, and "vgp-L / vgp-R" gives Left and Right.
        if (s.Contains("(A)") || s.Contains("xb1-A") || s.Contains("vgp-A"))
        {
            yield return InputAction.Action.Jump;
            yield return InputAction.Action.SwimBoost;
        }
        if (s.Contains("xb1-B") || s.Contains("vgp-B"))
        {
            yield return InputAction.Action.Special;
        }
        if (s.Contains("xb1-X") || s.Contains("vgp-X"))
        {
            yield return InputAction.Action.Interact;
        }
        if (s.Contains("xb1-Y") || s.Contains("vgp-Y"))
        {
            yield return InputAction.Action.Toggle;
        }
        if (s.Contains("xb1-las-LEFT") || s.Contains("vgp-L"))
        {
            yield return InputAction.Action.Left;
        }
        if (s.Contains("xb1-las-RIGHT") || s.Contains("vgp-R"))
        {
            yield return InputAction.Action.Right;
        }
        if (s.Contains("xb1-las-UP") || s.Contains("vgp-U"))
        {
            yield return InputAction.Action.Up;
        }
        if (s.Contains("xb1-las-DOWN") || s.Contains("vgp-D"))
        {
            yield return InputAction.Action.Down;
        }
        if (s.Contains("vgp--BOLA"))
        {
            yield return InputAction.Action.Horizontal2;
            yield return InputAction.Action.Vertical2;
        }

    }

    public static string PlatformizeString(string s, bool useSecondaryInputDevice=false, bool forceGamepad=false)
    {
        var map = GetMap(useSecondaryInputDevice, forceGamepad);

        //Handles ALTA or ALTB noncollated symbols
        foreach (var key in map.Keys)
        {
            // GetPlatformString rebuilds the map from the same arguments, so this is map[key].
            s = s.Replace(key, GetPlatformString(key,useSecondaryInputDevice,forceGamepad));
        }
        return s;
    }

    // We have to prematurely platformize some strings, because they get parsed before Platformize is called.
    public static string PrePlatformizeString(string s, bool useSecondaryInputDevice=false)
    {
        var device = Game.Acquire<InputSystem>().InputInterface.GetMasterInputDevice();

        //Handle VirtualGamepad (Mobile)
        if (device == null || !(device is NeverAlone.Mobile.VirtualGamepadInputDevice))
        {
            return s;
        }


        if (s == "Tooltip.XboxOne.BolaThrow")
        {
            //We use two different tooltips because mobile has no trigger button, so we use special instead.
            return "Tooltip.Mobile.BolaThrow";
        }

        if (s == "Tooltip.XboxOne.BolaAim")
        {
            return "Tooltip.Mobile.BolaAim";
        }
        return s;
    }

    private static bool HasPlatformString(string s)
    {
        // Uses default arguments, so it checks against the master device's map.
        var map = GetMap();
        foreach (var key in map.Keys)
        {
            if (s.Contains(key))
                return true;
        }
        return false;
    }

    public static void PlatformLocalize(UILabel l, bool forceGamepad=false)
    {
        MIVIRO.Localization loc = Game.Acquire<MIVIRO.Localization>();
        UILocalize uiloc = l.GetComponent<UILocalize>();

        // Labels without a UILocalize or key are left as they are.
        if (uiloc != null && uiloc.key != null)
        {
            string s = PlatformizeString(loc.GetString(uiloc.key), false, forceGamepad);
            // Disabling UILocalize keeps NGUI from putting the unconverted localized text back
            // over the converted text.
            uiloc.enabled = false;
            l.text = s;
        }
    }
}
