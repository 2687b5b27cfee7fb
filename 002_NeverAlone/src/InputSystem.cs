/*
 * Wraps Unity input behind a game system. Static helpers read buttons, keys and axes through
 * VirtualInput and UnityEngine.Input unless the debug console is open, and use Game.Acquire to
 * reach the running InputSystem and its InputSystemBase. OnLateStart builds that base through
 * InputSystemFactory, loads controller profiles, runs the input config script and subscribes to
 * notifications. OnUpdate then drives the base's Update, the F-key recording hotkeys and the
 * idle-timer resets each frame. InputSystemBase owns the device list and master joystick ID,
 * registers a joystick when one of its buttons is first pressed, drops devices that disconnect,
 * and keeps SessionManager users and bindsets in step with them.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using NeverAlone.Cube;
using NeverAlone.Mobile;
using System;

/// <summary>
/// Game system that owns one InputSystemBase; most static members reach it through Game.Acquire and
/// return a neutral value (false, 0 or null) when the system or its interface is absent.
/// </summary>
public class InputSystem : GameSystem, ISystemNotifyReceiver, IMonoBehaviourProxy
{
    /// <summary>
    /// Sentinel for no device: used for an unset master joystick and compared against
    /// Framework.GetJoystickFromKeyCode results.
    /// </summary>
    public const int INVALID_DEVICE_ID = -1;

    /// <summary>
    /// Static, so one value is shared by every instance; this class only stores and returns it
    /// through IdleDeadzoneThreshold.
    /// </summary>
    private static float m_idleDeadzoneThreshold = 0.25f;
    public static float IdleDeadzoneThreshold {
        get {
            return m_idleDeadzoneThreshold;
        }
        set {
            m_idleDeadzoneThreshold = value;
        }
    }

    /// <summary>
    /// Reports whether Unity lists at least one joystick name, via GetControllerCount, which
    /// refreshes its cached count at most once per second, so a newly plugged controller can show
    /// up to a second late. Returns false before OnLateStart has created the interface.
    /// </summary>
    public static bool IsGamepadConnected() {
      InputSystem system = Game.Acquire<InputSystem>();
      if (null == system) {
        return false;
      }
      if (null == system.InputInterface) {
        return false;
      }
      if (system.InputInterface.GetControllerCount() > 0) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// True when either the regular or the paused ignore flag is set; the setter changes only the
    /// regular flag, so clearing it does not lift an ignore set through the paused flag.
    /// </summary>
    public bool PlayerInputIgnored {
        get {
            return m_ignorePlayerInput || m_ignorePlayerInputPaused;
        }
        set {
            // Unchanged values return early, so repeated sets do not resend the notification; only
            // real changes are broadcast.
            if ( value == m_ignorePlayerInput ) {
                return;
            }
            m_ignorePlayerInput = value;

            // The flag is already stored, so without a notifier the change still takes effect,
            // only unannounced.
            if ( SystemNotifier.Instance == null ) {
                return;
            }

            // Sends notification 24 with subnotification 1 when input becomes ignored and 0 when
            // it is restored.
            SystemNotifier.Instance.Notify( 24u, 
                                            value ? 1u : 0u,
                                            System.EventArgs.Empty );
        }
    }
    /// <summary>
    /// Second ignore flag, set through SetPlayerInputIgnoredPaused; unlike PlayerInputIgnored it
    /// has no change check and sends no notification.
    /// </summary>
    bool PlayerInputIgnoredPaused {
        get {
            return m_ignorePlayerInputPaused;
        }
        set {
            m_ignorePlayerInputPaused = value;
        }
    }
    // PRIVATE VARIABLES

    private bool                            m_forceDebugGUI = false;
    /// <summary>
    /// Created only while in_debug is at least 1 and handed this system through SetObject; OnUpdate
    /// destroys it when in_debug drops below 1.
    /// </summary>
    MonoBehaviourProxy                      m_monoBehaviourProxy;
    /// <summary>
    /// Assigned in OnLateStart; null until then, which the static helpers check before using it.
    /// </summary>
    InputSystemBase                         m_interface;
    /// <summary>
    /// Created in OnStart and read every OnUpdate, so OnStart must run before the first update.
    /// </summary>
    private ConsoleVariable                 m_debugInput = null;
    bool                                    m_ignorePlayerInput = false;
    bool                                    m_ignorePlayerInputPaused = false;

    /// <summary>
    /// Returns false when no InputSystem is registered, so a missing system counts as accepting
    /// input.
    /// </summary>
    public static bool    IsPlayerInputIgnored() {
        InputSystem system = Game.Acquire<InputSystem>();
        if ( system == null ) {
            return false;
        }
        return system.PlayerInputIgnored;
    }
    public static void    SetPlayerInputIgnored( bool ignore ) {
        InputSystem system = Game.Acquire<InputSystem>();
        if ( system == null ) {
            return;
        }
        system.PlayerInputIgnored = ignore;
    }
    public static void    SetPlayerInputIgnoredPaused( bool ignore ) {
        InputSystem system = Game.Acquire<InputSystem>();
        if ( system == null ) {
            return;
        }
        system.PlayerInputIgnoredPaused = ignore;
    }

    /// <summary>
    /// Gate shared by every static query: forceCheck bypasses it; otherwise input is blocked only
    /// while a DebugConsole exists and is enabled, so typing in the console does not also drive the
    /// game.
    /// </summary>
    private static bool ShouldCheckInput( bool forceCheck = false ) {

        if ( forceCheck == true ) {
            return true;
        }

        DebugConsole console = Game.Acquire<DebugConsole>();

        if ( console == null ) {
            return true;
        }
        if ( console.Enabled == true ) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// VirtualInput is asked first and a true from it wins; otherwise Unity's button state decides.
    /// GetButtonUp below follows the same order, and both return false when the console gate
    /// blocks.
    /// </summary>
    public static bool GetButtonDown( string button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            if ( VirtualInput.GetButtonDown( button ) ) {
                return true;
            }
            return UnityEngine.Input.GetButtonDown( button );
        }

        return false;
    }

    public static bool GetButtonUp( string button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            if ( VirtualInput.GetButtonUp( button ) ) {
                return true;
            }
            return UnityEngine.Input.GetButtonUp( button );
        }

        return false;
    }

    /// <summary>
    /// The key and axis wrappers from here on skip VirtualInput and go straight to
    /// UnityEngine.Input, returning false when the console gate blocks.
    /// </summary>
    public static bool GetKeyDown( string button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetKeyDown( button );
        }

        return false;
    }

    public static bool GetKeyDown( KeyCode button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetKeyDown( button );
        }

        return false;
    }

    public static bool GetKey( string button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetKey( button );
        }

        return false;
    }

    public static bool GetKey( KeyCode button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetKey( button );
        }

        return false;
    }

    public static bool GetKeyUp( string button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetKeyUp( button );
        }

        return false;
    }

    public static bool GetKeyUp( KeyCode button, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetKeyUp( button );
        }

        return false;
    }

    /// <summary>
    /// Axis readers return 0.0f rather than the live value while the console is open, so movement
    /// stops instead of holding its last reading.
    /// </summary>
    public static float GetAxis( string axis, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetAxis( axis );
        }

        return 0.0f;
    }

    public static float GetAxisRaw( string axis, bool forceCheck = false ) {

        if ( ShouldCheckInput( forceCheck ) ) {
            return Input.GetAxisRaw( axis );
        }

        return 0.0f;
    }

    /// <summary>
    /// Removes every device through the interface, which also clears its prompt and initialization
    /// flags so the next device hides the initialization UI again.
    /// </summary>
    public static void RemoveAllDevices() {
        InputSystem inputSystem = Game.Acquire<InputSystem>();
        if ( inputSystem == null ) {
            return;
        }
        if ( inputSystem.InputInterface == null ) {
            return;
        }
        inputSystem.InputInterface.RemoveAllDevices();
    }
    
    public override void OnStart() {

        // Registers the in_debug console variable with default 0; a value of 1 or more creates the
        // GUI proxy in OnUpdate and shows the device table in DrawDebugGUI.
        m_debugInput = new ConsoleVariable("in_debug", 0, VarFlag.Public);
    }

    /// <summary>
    /// Order matters: the interface must exist and have loaded its controller profiles before the
    /// config script runs, and subscribing last keeps OnSystemNotification from being reached
    /// through this subscription while m_interface is still null.
    /// </summary>
    public override void OnLateStart() {
        m_interface = InputSystemFactory.CreateInputSystem();
        m_interface.Init();
        LoadInputConfig( FilePaths.InputConfigFilename );
        SystemNotifier.Instance.Subscribe( this );
    }
    public override void OnShutdown()
    {
        base.OnShutdown();
        // Unsubscribes so the notifier stops calling back into a shut-down system.
        SystemNotifier.Instance.Unsubscribe( this );
    }

    public void OnSystemNotification(uint notification, uint subnotification, EventArgs args)
    {
        // Handles only notification 1 carrying SessionManager.UserEventArgs: the device with that
        // event's DeviceID is removed from the interface. Other notifications and argument types
        // are ignored.
        if ( notification == 1u && args != null)
        {
            SessionManager.UserEventArgs argsFormatted = args as SessionManager.UserEventArgs;
            if( argsFormatted != null)
            {
                m_interface.RemoveDeviceByID(argsFormatted.DeviceID);
            }
        }
    }

    /// <summary>
    /// Runs the file as a debug console script, so nothing happens when no DebugConsole exists;
    /// SaveInputConfig writes files in the form this replays.
    /// </summary>
    public static void LoadInputConfig( string path ) {
        DebugConsole console = Game.Acquire<DebugConsole>();
        if ( console != null ) {
            console.ExecScript( path );
        }
    }

    /// <summary>
    /// Writes the binding commands as text, overwriting any existing file at path; LoadInputConfig
    /// on the same path replays them as console commands.
    /// </summary>
    public static void SaveInputConfig( string path ) {

        InputSystem inputSystem = Game.Acquire<InputSystem>();
        if ( inputSystem == null ) {
            return;
        }

        string bindingCommands = inputSystem.InputInterface.Bindings.GetBindingCommands();

        using ( StreamWriter sw = new StreamWriter( path ) ) {
            sw.Write( bindingCommands );
        }
    }

    /// <summary>
    /// Debug hotkeys that toggle InputRecording: F1 and F2 record or play device 0, F3 and F4
    /// device 1, F5 and F6 every device. Each key toggles only from the matching state; for example
    /// F2 while device 0 is recording does nothing, since it is neither idle nor playing. Only the
    /// first pressed key in the chain is handled per frame.
    /// </summary>
    private void UpdateInputRecording() {
        if ( GetKeyDown( KeyCode.F1 ) ) {
            if ( m_interface.GetDeviceCount() < 1 ) {
                return;
            }
            InputDevice inputDevice = m_interface.GetDeviceByIndex( 0 );
            if ( inputDevice == null ) {
                return;
            }
            if ( inputDevice.InputRecording.IsIdle() ) {
                inputDevice.InputRecording.StartRecording();
            }
            else if ( inputDevice.InputRecording.IsRecording() ) {
                inputDevice.InputRecording.StopRecording();
            }
        }
        else if ( GetKeyDown( KeyCode.F2 ) ) {
            if ( m_interface.GetDeviceCount() < 1 ) {
                return;
            }
            InputDevice inputDevice = m_interface.GetDeviceByIndex( 0 );
            if ( inputDevice == null ) {
                return;
            }
            if ( inputDevice.InputRecording.IsIdle() ) {
                inputDevice.InputRecording.StartPlaying();
            }
            else if ( inputDevice.InputRecording.IsPlaying() ) {
                inputDevice.InputRecording.StopPlaying();
            }
        }
        else if ( GetKeyDown( KeyCode.F3 ) ) {
            // Device index 1 exists only when at least two devices are registered.
            if ( m_interface.GetDeviceCount() < 2 ) {
                return;
            }
            InputDevice inputDevice = m_interface.GetDeviceByIndex( 1 );
            if ( inputDevice == null ) {
                return;
            }
            if ( inputDevice.InputRecording.IsIdle() ) {
                inputDevice.InputRecording.StartRecording();
            }
            else if ( inputDevice.InputRecording.IsRecording() ) {
                inputDevice.InputRecording.StopRecording();
            }
        }
        else if ( GetKeyDown( KeyCode.F4 ) ) {
            if ( m_interface.GetDeviceCount() < 2 ) {
                return;
            }
            InputDevice inputDevice = m_interface.GetDeviceByIndex( 1 );
            if ( inputDevice == null ) {
                return;
            }
            if ( inputDevice.InputRecording.IsIdle() ) {
                inputDevice.InputRecording.StartPlaying();
            }
            else if ( inputDevice.InputRecording.IsPlaying() ) {
                inputDevice.InputRecording.StopPlaying();
            }
        }
        else if ( GetKeyDown( KeyCode.F5 ) ) {
            if ( m_interface.GetDeviceCount() < 1 ) {
                return;
            }
            // The count is read once before the loop, and each device toggles on its own state, so
            // in a mixed set idle devices start recording while recording ones stop.
            for ( int i = 0, c = m_interface.GetDeviceCount(); i < c; ++i ) {
                InputDevice inputDevice = m_interface.GetDeviceByIndex( i );
                if ( inputDevice == null ) {
                    continue;
                }
                if ( inputDevice.InputRecording.IsIdle() ) {
                    inputDevice.InputRecording.StartRecording();
                }
                else if ( inputDevice.InputRecording.IsRecording() ) {
                    inputDevice.InputRecording.StopRecording();
                }
            }
        }
        else if ( GetKeyDown( KeyCode.F6 ) ) {
            if ( m_interface.GetDeviceCount() < 1 ) {
                return;
            }
            for ( int i = 0, c = m_interface.GetDeviceCount(); i < c; ++i ) {
                InputDevice inputDevice = m_interface.GetDeviceByIndex( i );
                if ( inputDevice == null ) {
                    return;
                }
                if ( inputDevice.InputRecording.IsIdle() ) {
                    inputDevice.InputRecording.StartPlaying();
                }
                else if ( inputDevice.InputRecording.IsPlaying() ) {
                    inputDevice.InputRecording.StopPlaying();
                }
            }
        }
    }

    /// <summary>
    /// Each device reporting non-idle input resets the GamestateManager idle timers, so the reset
    /// can run several times in one frame when several devices are active.
    /// </summary>
    private void CheckForIdleInput() {

        for ( int i = 0, c = m_interface.GetDeviceCount(); i < c; ++i ) {
            InputDevice inputDevice = m_interface.GetDeviceByIndex( i );
            if ( inputDevice == null ) {
                return;
            }
            if ( inputDevice.IsIdle() == false ) {
                if ( !GameObjectSingleton<GamestateManager>.HasInstance() ) {
                    return;
                }
                GameObjectSingleton<GamestateManager>.Instance.ResetIdleTimers();
            }
        }
    }

    /// <summary>
    /// The interface update runs first so the device list and states are current before the hotkeys
    /// and idle check read them.
    /// </summary>
    public override void OnUpdate( )
    {
        m_interface.Update();
        UpdateInputRecording();
        CheckForIdleInput();

        // Below 1 the proxy is destroyed if one is held; at 1 or more a proxy is created once and
        // pointed at this system.
        if ( m_debugInput.Integer < 1 ) {
            if ( m_monoBehaviourProxy != null ) {
                MonoBehaviourProxy.Destroy( m_monoBehaviourProxy );
            }
            return;
        }
        if ( m_monoBehaviourProxy == null ) {
            m_monoBehaviourProxy = MonoBehaviourProxy.Create( );
            m_monoBehaviourProxy.SetObject( this );
        }
    }

    public InputSystemBase InputInterface {
        get { 
            return m_interface;
        }
    }

    /// <summary>
    /// Resolves the SessionManager master user's DeviceID to a registered device; null when the
    /// session manager, master user or matching device is missing.
    /// </summary>
    public static InputDevice MasterInputDevice {
        get {
            SessionManager sessionManager = Game.Acquire<SessionManager>();
            if ( sessionManager == null ) {
                return null;
            }
            SessionUser user = sessionManager.GetMasterUser();
            if ( user == null ) {
                return null;
            }
            return GetDevicebyId( user.DeviceID );
        }
    }

    /// <summary>
    /// Only records the ID as the interface's MasterJoystick; it neither adds a device nor changes
    /// session users.
    /// </summary>
    public static void  SetMasterInputDeviceID( int id ) {
        InputSystem inputSystem = Game.Acquire<InputSystem>();
        if ( inputSystem == null ) {
            return;
        }
        if ( inputSystem.InputInterface == null ) {
            return;
        }
        inputSystem.InputInterface.SetMasterIputDevice( id );
    }

    /// <summary>
    /// Uses the user at session index 1, the same index that UpdateBindsetAssignments gives
    /// BIND_SECONDARY.
    /// </summary>
    public static InputDevice SecondaryInputDevice {
        get {
            SessionManager sessionManager = Game.Acquire<SessionManager>();
            if ( sessionManager == null ) {
                return null;
            }
            SessionUser user = sessionManager.GetUserAtIndex( 1 );
            if ( user == null ) {
                return null;
            }
            return GetDevicebyId( user.DeviceID );
        }
    }

    /// <summary>
    /// Looks up by device ID, not list index; null if no registered device has that ID.
    /// </summary>
    public static InputDevice GetDevicebyId(int deviceId) {
        InputSystem inputSystem = Game.Acquire<InputSystem>();
        if ( inputSystem == null ) {
            return null;
        }
        if ( inputSystem.InputInterface == null ) {
            return null;
        }
        return inputSystem.InputInterface.GetInputDevice( deviceId );
    }

    public static int GetDeviceCount( ) {
        InputSystem inputSystem = Game.Acquire<InputSystem>();
        if ( inputSystem == null ) {
            return 0;
        }
        if ( inputSystem.InputInterface == null ) {
            return 0;
        }
        return inputSystem.InputInterface.GetDeviceCount( );
    }

    public static InputDevice GetDeviceByIndex( int index ) {
        InputSystem inputSystem = Game.Acquire<InputSystem>();
        if ( inputSystem == null ) {
            return null;
        }
        if ( inputSystem.InputInterface == null ) {
            return null;
        }
        return inputSystem.InputInterface.GetDeviceByIndex( index );
    }

    /// <summary>
    /// Delegates to the interface, which reassigns each device's bindset from its user's index in
    /// the session.
    /// </summary>
    public static void UpdateBindsetAssignments() {
        InputSystem inputSystem = Game.Acquire<InputSystem>();
        if ( inputSystem == null ) {
            return;
        }
        if ( inputSystem.InputInterface == null ) {
            return;
        }
        inputSystem.InputInterface.UpdateBindsetAssignments();
    }
    
    /// <summary>
    /// Stacks one label per non-idle device in the right quarter of the screen, starting 25 pixels
    /// down and moving 25 per label, so labels stay packed even when devices between them are idle.
    /// The number shown is the device index, not its ID.
    /// </summary>
    public void OnDrawRecordingGUI( ) {

        int deviceCount = m_interface.GetDeviceCount();
        float yOffset = 25.0f;

        for ( int i = 0; i < deviceCount; ++i ) {

            InputDevice device = m_interface.GetDeviceByIndex( i );
            if ( device == null ) {
                continue;
            }

            if ( device.InputRecording.IsIdle() == false ) {
                // Stays empty if the recording is neither recording nor playing, which gives a
                // blank label that still takes a row.
                string recordingState = string.Empty;
                if ( device.InputRecording.IsRecording() ) {
                    recordingState = "Input " + i + " recording.";
                }
                else if ( device.InputRecording.IsPlaying() ) {
                    recordingState = "Input " + i + " playing.";
                }
                GUI.Label( new Rect( Screen.width * 0.75f, yOffset, Screen.width * 0.25f, 25.0f ), recordingState );
                yOffset += 25.0f;
            }
        }
    }

    /// <summary>
    /// Reached through OnGUIProxy; the recording labels and the interface's own debug drawing
    /// appear whenever the interface exists, while the device table needs in_debug at 1 or more, or
    /// m_forceDebugGUI.
    /// </summary>
    private void  DrawDebugGUI() {
        if ( m_interface == null ) {
            return;
        }

        OnDrawRecordingGUI();

        if ( m_debugInput.Integer >= 1 || m_forceDebugGUI ) {
            GUI.Label( new Rect( 5.0f, 25.0f, 550.0f, 25.0f ), m_interface.GetName() + " - MasterJoystick ID: " + m_interface.MasterJoystick );
            
            InputDevice[] joysticks = m_interface.GetDevices();
            int activeDevices = joysticks.Length;

            // With no registered devices, lists the joystick names Unity reports, showing
            // controllers that are connected but have not been registered by a button press.
            if ( activeDevices < 1 ) {
                GUI.Label( new Rect( 5.0f, 50.0f, 350.0f, 25.0f ), "No devices registered..." );

                if ( Input.GetJoystickNames().Length > 0 ) {
                    string joystickNames = string.Empty;
                    string[] joysticksConnected = Input.GetJoystickNames();
                    foreach( string j in joysticksConnected ) {
                        joystickNames += " [" + j + "] ";
                    }
                    GUI.Label( new Rect( 5.0f, 75.0f, (float)Screen.width - 5.0f, 50.0f ), "Connected: " + joystickNames );
                }
            } else {
                // The screen width is split into one column per device; for example 1920 pixels
                // with two devices gives 960-pixel columns starting at x 5 and 965.
                float deviceWidth = (float)Screen.width / (float)activeDevices;
                float deviceHeight = 45.0f;
                int i = 0;
                foreach( InputDevice j in joysticks ) {
                    float loc_X = ( i * deviceWidth ) + 5.0f;
                    Rect rc = new Rect( loc_X, deviceHeight, deviceWidth, 50.0f );
                    
                    // The master device is drawn yellow and devices from the third onward grey;
                    // the grey check comes second, so a master at index 2 or later shows grey.
                    // Color is reset to white only in those cases, so other labels keep the
                    // current color.
                    if ( j.ID == m_interface.MasterJoystick ) {
                        GUI.color = Color.yellow;
                    }

                    if ( i >= 2 ) {
                        GUI.color = Color.grey;
                    }

                    GUI.Label( new Rect( rc.x, rc.y, rc.width, rc.height ), j.Name + " id: " + j.ID + " Bindset: " + j.BindSet );

                    if ( j.ID == m_interface.MasterJoystick || i >= 2 ) {
                        GUI.color = Color.white;
                    }

                    // Axis values and then key codes are listed down the column in 20-pixel steps
                    // below the header label.
                    float yOffset = 25.0f;

                    float[] axes = j.GetAxis();
                    foreach( float a in axes ) {
                        GUI.Label( new Rect( rc.x, rc.y + yOffset, deviceWidth, 25.0f ), "" + a );
                        yOffset += 20.0f;
                    }

                    KeyCode[] keycodes = j.GetKeys();
                    foreach( KeyCode k in keycodes ) {
                        GUI.Label( new Rect( rc.x, rc.y + yOffset, deviceWidth, 25.0f ), k.ToString() );
                        yOffset += 20.0f;
                    }
                    yOffset += 20.0f;

                    ++i;
                }
            }
        }
        m_interface.OnDrawDebugGUI();
    }

    public void OnGUIProxy( ) {
        DrawDebugGUI();
    }

}





/// <summary>
/// Holds the registered devices, master joystick ID, controller profiles and bindings. InputSystem
/// calls Init once and Update each frame, and subclasses override device creation, naming, polling
/// and change hooks.
/// </summary>
public abstract class InputSystemBase
{
    /// <summary>
    /// Mixed makes InputModeSupported accept every mode; any other value accepts only itself.
    /// </summary>
    public MIVIRO.InputMode m_inputSupport = MIVIRO.InputMode.Mixed;

    /// <summary>
    /// ID of the master device, or INVALID_DEVICE_ID; the first device with a valid ID added while
    /// this is unset becomes master.
    /// </summary>
    protected int   m_masterJoystick = InputSystem.INVALID_DEVICE_ID;
    /// <summary>
    /// Last controller count seen by Update; a change calls OnDeviceChanged.
    /// </summary>
    protected int   m_joysticksConnected = 0;
    /// <summary>
    /// This flag and m_devicePrompted record whether the initialization UI was hidden for a present
    /// device or shown because none is present, so each call is made once per change rather than
    /// every frame.
    /// </summary>
    private bool    m_deviceInitialized = false;
    private bool    m_devicePrompted = false;
    private UIManager m_uiManager = null;
    private int                                                                             m_lastConnectedControllerCount = 0;
    protected List<InputDevice>                                                             m_devices = new List<InputDevice>();
    /// <summary>
    /// Maps a category name to name fragments loaded from the controller profile file;
    /// ControllerProfileExists matches them as substrings.
    /// </summary>
    protected Dictionary<string,List<string>>                                               m_controllerProfiles = new Dictionary<string, List<string>>();
    protected InputBindings                                                     m_inputBindings = new InputBindings();
    /// <summary>
    /// Limits the joystick name query in GetControllerCount to once per second.
    /// </summary>
    private TimerReal                                                                       m_controllerConnectedTimer = new TimerReal();
    private List<MIVIRO.InputOverrideMapping>                                                  m_inputMappingOverrides = new List<MIVIRO.InputOverrideMapping>();
    private List<string>                                                                    m_inputOverrideFiles = new List<string>();
    

    public MIVIRO.InputMode InputSupport
    {
        get { return m_inputSupport; }
        set { m_inputSupport = value; }
    }
       

    public void SetInputSupport( MIVIRO.InputMode mode )
    {
        m_inputSupport = mode;
    }

    /// <summary>
    /// With m_inputSupport set to Mixed, any mode returns true; with a specific mode only that mode
    /// does. InputModeExclusive below skips the Mixed shortcut, so under Mixed it is true only when
    /// asked about Mixed itself.
    /// </summary>
    public bool InputModeSupported ( MIVIRO.InputMode support )
    {
        if ( m_inputSupport == MIVIRO.InputMode.Mixed )
            return true;
        return support == m_inputSupport;
    }

    public bool InputModeExclusive ( MIVIRO.InputMode support )
    {
        return support == m_inputSupport;
    }

    public int MasterJoystick {
        get {
            return m_masterJoystick;
        }
        set {
            m_masterJoystick = value;
        }
    }

    public static bool UseAltControlMapping {
        get;
        set;
    }

    /// <summary>
    /// The base defaults here return null, or an empty name, for subclasses that supply no such
    /// data.
    /// </summary>
    public virtual KeyCode[] GetKeys()
    {
        return null;
    }

    public virtual float[] GetAxis()
    {
        return null;
    }

    public virtual string[] GetDeviceNames()
    {
        return null;
    }
    
    /// <summary>
    /// ToArray returns a copy, so callers can iterate it while devices are added or removed.
    /// </summary>
    public InputDevice[] GetDevices()
    {
        return m_devices.ToArray();
    }

    public virtual bool IsEnabled()
    {
        return true;
    } 

    public virtual string GetName()
    {
        return string.Empty;
    }

    public virtual void Load()
    {
    }

    public virtual void Save()
    {
    }

    public InputBindings Bindings {
        get { 
            return m_inputBindings;
        }
    }

    private bool ApplyInputMappingOverrides( InputDevice device )
    {
        return false;
    }

    /// <summary>
    /// The first call samples Unity's joystick name count and starts the timer; later calls
    /// resample only after 1 second has elapsed and otherwise return the cached count.
    /// </summary>
    public int GetControllerCount()
    {
        if ( !m_controllerConnectedTimer.IsTiming() )
        {
            m_lastConnectedControllerCount = Input.GetJoystickNames().Length;
            m_controllerConnectedTimer.StartTiming();
        }
        else if ( m_controllerConnectedTimer.HasElapsed( 1.0f ) )
        {
            m_lastConnectedControllerCount = Input.GetJoystickNames().Length;
            m_controllerConnectedTimer.StartTiming();
        }
        return m_lastConnectedControllerCount;
    }

    /// <summary>
    /// True when name contains any fragment listed under category; for example a fragment 'Pad'
    /// matches the name 'Wireless Pad 2'. An unknown category returns false.
    /// </summary>
    protected bool ControllerProfileExists( string category, string name )
    {
        List<string> profiles;
        if ( m_controllerProfiles.TryGetValue( category, out profiles ) )
        {
            for ( int i = 0; i < profiles.Count; ++i )
            {
                if ( name.Contains( profiles[i] ) )
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// JSONFile open callback: clears the file list at the start of each manifest load, so a reload
    /// does not keep earlier entries.
    /// </summary>
    public void InputOverridesDataFileOpened()
    {
        m_inputOverrideFiles.Clear();
    }

    /// <summary>
    /// Adds each manifest object's FILENAME; objects whose value is missing or empty are skipped.
    /// </summary>
    public void HandleInputOverridesJSONObject( JSONObject obj )
    {
        string file = JSONUtil.GetString( obj, "FILENAME", string.Empty );
        if ( file.Length > 0 )
        {
            m_inputOverrideFiles.Add( file );
        }
    }

    /// <summary>
    /// Clears earlier mappings, reads the manifest, then loads each listed file from the streaming
    /// assets folder; only mappings whose Load succeeds are kept.
    /// </summary>
    protected void LoadInputOverrides()
    {
        m_inputMappingOverrides.Clear();

        JSONFile json = new JSONFile();
        json.Load( FilePaths.InputOverridesManifestFilename, InputOverridesDataFileOpened, HandleInputOverridesJSONObject );

        for ( int i = 0; i < m_inputOverrideFiles.Count; ++i )
        {
            string basePath = Path.Combine( Application.streamingAssetsPath, m_inputOverrideFiles[i] );

            MIVIRO.InputOverrideMapping mapping = new MIVIRO.InputOverrideMapping();
            if ( mapping.Load( basePath ) )
            {
                m_inputMappingOverrides.Add( mapping );
            }
        }
    }

    /// <summary>
    /// Clears profiles when the file opens, so loading again does not duplicate entries.
    /// </summary>
    public void DataFileOpened()
    {
        m_controllerProfiles.Clear();
    }

    /// <summary>
    /// Groups NAME under CATEGORY, creating the list on first use. Duplicates are kept, and missing
    /// fields fall back to an empty category or name; an empty name as a fragment matches every
    /// device name, since every string contains the empty string.
    /// </summary>
    public void HandleJSONObject( JSONObject obj )
    {
        string categoryName = JSONUtil.GetString( obj, "CATEGORY", string.Empty );
        string profileName = JSONUtil.GetString( obj, "NAME", string.Empty );

        List<string> names;
        if ( m_controllerProfiles.TryGetValue( categoryName, out names ) )
        {
            names.Add( profileName );
        }
        else
        {
            List<string> profileNames = new List<string>();
            profileNames.Add( profileName );
            m_controllerProfiles.Add( categoryName, profileNames );
        }
    }

    /// <summary>
    /// Loads controller profiles through DataFileOpened and HandleJSONObject.
    /// </summary>
    public virtual void Init() {
        JSONFile json = new JSONFile();
        json.Load( FilePaths.ControllerProfileFilename, DataFileOpened, HandleJSONObject );
    }

    /// <summary>
    /// Per-frame order: detect a controller count change, poll for new joysticks once the game
    /// state has reached MAIN_MENU, prune and update devices, then show or hide the input
    /// initialization UI.
    /// </summary>
    public virtual void Update() {
        int count = GetControllerCount( );
        if ( count != m_joysticksConnected ) {
            m_joysticksConnected = count;
            OnDeviceChanged();
        }

        // States are compared as ints, so this depends on later states having larger values;
        // before the main menu no new devices are registered.
        if ( (int)GameObjectSingleton<GamestateManager>.Instance.GetGamestate() >= (int)GamestateManager.GameState.MAIN_MENU ) {
            PollForJoystickEvents();
        }

        UpdateDevices();

        // Hides the initialization prompt on the first frame a device is present.
        if ( m_devices.Count > 0 ) {
            if ( !m_deviceInitialized ) {
                if ( MIVIRO.Build.DemoBuild ) {
                    if ( !m_uiManager ) {
                        m_uiManager = Game.AcquireComponent<UIManager>();
                    }
                    m_uiManager.ShowInputInitalization( false, 0.0f );
                    m_deviceInitialized = true;
                }
                else {
                    if ( !m_uiManager ) {
                        m_uiManager = Game.AcquireComponent<UIManager>();
                    }
                    m_uiManager.ShowInputInitalization( false, 0.0f );
                    m_deviceInitialized = true;
                    m_devicePrompted = false;
                }

            }
        }
        else if ( !MIVIRO.Build.DemoBuild && (int)GameObjectSingleton<GamestateManager>.Instance.GetGamestate() > (int)GamestateManager.GameState.MAIN_MENU ) {
            // With no devices, outside demo builds and past the main menu, the prompt is shown
            // once with no delay, and the initialized flag is cleared so the next device hides it
            // again.
            if ( !m_devicePrompted ) {
                float delay = 0.0f;

                if ( !m_uiManager ) {
                    m_uiManager = Game.AcquireComponent<UIManager>();
                }

                m_uiManager.ShowInputInitalization( !MIVIRO.Build.DemoBuild, delay );
                m_deviceInitialized = false;
                m_devicePrompted = true;
            }
        }
    }

    public virtual void OnDrawDebugGUI() {
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries still to be checked, then updates the
    /// devices that remain.
    /// </summary>
    protected void UpdateDevices()
    {
        int previousDeviceCount = m_devices.Count;
        for ( int i = previousDeviceCount - 1; i > -1; --i ) {
            if ( !m_devices[i].IsConnected() ) {
                RemoveDevice( i );
            }
        }

        for ( int i = 0; i < m_devices.Count; ++i ) {
            m_devices[i].Update();
        }

        // If any device was removed and no master remains, every remaining device is dropped too,
        // which also resets the prompt flags; for example losing the master of two devices removes
        // both.
        if ( previousDeviceCount > m_devices.Count && MasterJoystick == InputSystem.INVALID_DEVICE_ID ) {
            RemoveAllDevices();
        }
    }

    /// <summary>
    /// Device cap of two; PollForJoystickEvents registers nothing more once it is reached.
    /// </summary>
    public bool IsMaxInputDevices
    {
        get
        {
            return m_devices.Count >= 2;
        }
    }

    protected virtual void GetInputActionCount( int deviceIndex )
    {
    }


    public virtual int GetDeviceCount()
    {
        return m_devices.Count;
    }

    /// <summary>
    /// Negative or past-the-end indices return null instead of throwing.
    /// </summary>
    public InputDevice GetDeviceByIndex( int index ) 
    {
        if ( index < 0 ) {
            return null;
        }
        if ( index >= m_devices.Count ) {
            return null;
        }
        return m_devices[ index ];
    }

    public virtual void RemoveAllDevices() {
        int previousDeviceCount = m_devices.Count;
        for ( int i = previousDeviceCount - 1; i > -1; --i ) {
            RemoveDevice( i );
        }

        m_devicePrompted = false;
        m_deviceInitialized = false;
    }

    /// <summary>
    /// Removes the first device with this ID, clearing the master if it matches and resetting its
    /// rumble; unlike RemoveDevice it leaves session users untouched. Returns false when no device
    /// has the ID.
    /// </summary>
    public virtual bool RemoveDeviceByID( int ID ) {
        for ( int i = 0; i < m_devices.Count; ++i ) {
            if ( m_devices[i].ID == ID ) {
                if ( MasterJoystick == ID ) {
                    MasterJoystick = InputSystem.INVALID_DEVICE_ID;
                }
                m_devices[ i ].ResetRumble();
                m_devices.RemoveAt( i );
                return true;
            }
        }
        return false; //nothing removed
    }
    
    /// <summary>
    /// Removes by list index: clears the master if it matches, resets rumble and removes the
    /// session user bound to the device ID before dropping the device. Returns false for an
    /// out-of-range index.
    /// </summary>
    public virtual bool RemoveDevice( int deviceIndex ) {
        UnityEngine.Debug.LogError("RemoveDevice " + deviceIndex);
        if ( deviceIndex < 0 ) {
            return false;
        }
        if ( deviceIndex > m_devices.Count - 1 ) {
            return false;
        }
        int ID = m_devices[deviceIndex].ID;
        if ( ID == MasterJoystick ) {
            MasterJoystick = InputSystem.INVALID_DEVICE_ID;
        }
        m_devices[ deviceIndex ].ResetRumble();

        SessionManager sessionManager = Game.Acquire<SessionManager>();
        if ( sessionManager != null )
        {
            sessionManager.RemoveUserByDeviceID( m_devices[ deviceIndex ].ID );
        }

        if ( deviceIndex > m_devices.Count - 1 ) {
            return false;
        }
        m_devices.RemoveAt( deviceIndex );

        return true;
    }

    protected bool DeviceExists( int id ) {
        foreach ( InputDevice device in m_devices ) {
            if ( device.ID == id ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null while no master is set; otherwise a lookup by ID, which is also null once that device
    /// has been removed.
    /// </summary>
    public InputDevice GetMasterInputDevice() {
        if ( MasterJoystick == InputSystem.INVALID_DEVICE_ID ) {
            return null;
        }
        return GetInputDevice( MasterJoystick );
    }

    public void SetMasterIputDevice( int device ) {
        MasterJoystick = device;
    }

    public InputDevice GetInputDevice(int deviceId) {
        for ( int i = 0; i < m_devices.Count; ++i ) {
            if ( m_devices[i].ID == deviceId ) {
                return m_devices[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Checks joystick button key codes from Joystick1Button0 upward; a press from a joystick
    /// number with no device yet creates, maps and adds one, named from Unity's joystick list at
    /// number minus 1. For example a press on joystick 2 uses name index 1. Presses go through
    /// InputSystem.GetKeyDown, so no device joins while the debug console is open.
    /// </summary>
    protected virtual void PollForJoystickEvents( ) {

        if ( IsMaxInputDevices ) {
            // No more devices allowed to connect for now...
            return;
        }

        for ( KeyCode key = KeyCode.Joystick1Button0; key < KeyCode.Joystick4Button19; ++key ) {
            if ( InputSystem.GetKeyDown(key) ) {

                int joystickNum = Framework.GetJoystickFromKeyCode(key);

                if ( joystickNum != InputSystem.INVALID_DEVICE_ID && !DeviceExists(joystickNum) == true ) {
                    string[] joystickNames = Input.GetJoystickNames();
                    int deviceIndex = joystickNum - 1;

                    // Skips joystick numbers beyond the names Unity reports, so the name lookup
                    // stays in range.
                    if ( joystickNames.Length > deviceIndex ) 
                    { 
                        InputDevice device = CreateNewInputDevice( joystickNames[deviceIndex], joystickNum, m_inputBindings );
                        if ( device != null )
                        {
                            // The device is mapped from the key that was pressed, added (becoming
                            // master if none is set) and updated once right away.
                            device.MapDeviceByKeyCode( key );
                            AddDevice( device );
                            device.Update();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Factory hook; subclasses may return a specialized device, and a null result means nothing is
    /// added.
    /// </summary>
    protected virtual InputDevice CreateNewInputDevice( string name, int id, InputBindings bindings )
    {
        return new InputDevice( name, id, bindings );
    }

    protected virtual void AddDevice( InputDevice device ) {
        AddDeviceEx( device, true );
    }

    /// <summary>
    /// The first device with a valid ID added while no master is set becomes master, and the
    /// SessionManager master user is created for it or rebound to it; this step expects a
    /// SessionManager to exist. With notify true, notification 22 is sent carrying the device ID.
    /// </summary>
    public void AddDeviceEx( InputDevice device, bool notify ) {
        if ( MasterJoystick == InputSystem.INVALID_DEVICE_ID && device.ID != InputSystem.INVALID_DEVICE_ID ) {
            MasterJoystick = device.ID;
            SessionManager sessionManager = Game.Acquire<SessionManager>();
            if ( sessionManager.GetMasterUser() == null ) {
                sessionManager.AddUser( device.ID );
            }
            else {
                sessionManager.GetMasterUser().SetDeviceId( device.ID );
            }
        }

        ApplyInputMappingOverrides( device );

        m_devices.Add( device );

        if ( notify )
        {
            SystemNotifier.Instance.Notify( 22u, (uint)device.ID, new SessionManager.UserEventArgs( device.ID ) );
        }
    }

    /// <summary>
    /// Names the device as prefix followed by the ID; for example prefix 'Pad' and ID 3 give
    /// 'Pad3'.
    /// </summary>
    public void AddDeviceByIdEx( string prefix, int id, bool notify ) {
        InputDevice device = CreateNewInputDevice( prefix + id, id, m_inputBindings );
        if ( device != null )
        {
            AddDeviceEx( device, notify );
            device.Update();
        }
    }

    protected virtual void OnDeviceChanged() {
    }

    /// <summary>
    /// Session user index 0 gives BIND_PRIMARY and index 1 BIND_SECONDARY; devices with no user
    /// (-1) or a higher index keep their current bindset. Returns at once when no SessionManager
    /// exists.
    /// </summary>
    public void UpdateBindsetAssignments( ) {
        for ( int i = 0; i < m_devices.Count; ++i ) {
            SessionManager sessionManager = Game.Acquire<SessionManager>();
            if ( sessionManager == null ) {
                return;
            }

            int userIndex = sessionManager.GetUserIndexByDeviceId( m_devices[i].ID );
            if ( userIndex != -1 ) {
                if ( userIndex == 0 ) {
                    m_devices[i].BindSet = InputPrefs.Bindset.BIND_PRIMARY;
                }
                else if ( userIndex == 1 ) {
                    m_devices[i].BindSet = InputPrefs.Bindset.BIND_SECONDARY;
                }
            }
        }
    }
}
