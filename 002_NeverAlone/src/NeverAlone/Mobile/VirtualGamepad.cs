/*
 * Turns touches on an on-screen gamepad into the shared static InputCmd that the game reads as
 * controller input, and shows or hides that gamepad in response to game and system events. Touch
 * and button callbacks are passed to the current State object, and its subclasses decide what each
 * input means. WaitForPlayerInputState turns taps into UI confirm clicks. DefaultState drives a
 * dpad and joystick that are placed where the player touches. The Bola states park dpad input in a
 * buffer while the player aims and taps a screen target. Visibility is only flagged by event
 * handlers, and Update evaluates it once per frame before running the active state; layout and
 * sensitivity requests made through the static setters take effect when SystemNotifier delivers
 * the matching notification back to the instance.
 */
using UnityEngine;
using System;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	/// <summary>
	/// Implements ISystemNotifyReceiver so SystemNotifier can call OnSystemNotification. The input
	/// state, bola flags and press table are static, so every reader and the static helpers share
	/// one set, while the static helpers reach the instance through FindObjectOfType.
	/// </summary>
	public class VirtualGamepad : MonoBehaviour, ISystemNotifyReceiver
	{	
		/// <summary>
		/// Each value's ToString() must match the GameObject name of a child VirtualGamepadLayout,
		/// because UpdateLayout selects the layout by name. ToggleControlLayout cycles through the
		/// values in declaration order.
		/// </summary>
		public enum Layout
		{
			Default,
			Alternate
		}
		
		/// <summary>
		/// Passed straight through to the active layout's joystick Sensitivity property.
		/// </summary>
		public enum JoystickSensitivity
		{
			Low,
			Normal,
			High
		}
		
		/// <summary>
		/// Static so that HackFixClickability, a static method, can reparent widgets. It is set
		/// from the children on every OnEnable, so it refers to the most recently enabled gamepad.
		/// </summary>
		private static UICamera m_uiCamera;
		
		private VirtualJoystick m_virtualJoystick;
		private UIManager m_uiManager;
		/// <summary>
		/// Start replaces this with every VirtualGamepadLayout under this object, including
		/// inactive ones, so any value assigned in the inspector is overwritten.
		/// </summary>
		public VirtualGamepadLayout[] m_layouts;
		/// <summary>
		/// Checked first by DefaultState.UpdateIsUsingJoystick. While it is true, the analog
		/// joystick path is chosen every frame and the per-character checks after it are not
		/// reached.
		/// </summary>
		private bool m_useJoystickAlways = true;
		/// <summary>
		/// Holds the Horizontal and Vertical values taken out of InputState while a bola state is
		/// active, so they can be put back when that state exits.
		/// </summary>
		InputCmd m_inputStateBuffer = new InputCmd();

		/// <summary>
		/// The single InputCmd that all states write into. It is static so code outside the gamepad
		/// can read it through InputState without a reference to the instance.
		/// </summary>
		private static InputCmd m_inputState = new InputCmd();
		public static InputCmd InputState { get { return m_inputState; } }

		/// <summary>
		/// Indexed by InputAction.Action cast to int. Each entry holds the frame a VirtualClick was
		/// made on, or zero or a negative value when idle; with 26 slots, only action values 0 to
		/// 25 can be clicked this way.
		/// </summary>
		private static int[] m_pressAndReleaseActions = new int[26];

		/// <summary>
		/// The screen position the bola is thrown at. BolaThrowingState writes it every frame until
		/// the throw ends, and ClearBolaInput resets it to Vector2.zero.
		/// </summary>
		public static Vector2 bolaTgtScreenPos { get; set;}
		public static bool bolaAim { get; set;} 	// bola is ready to fire - player is setting up their aim
		public static bool bolaRelease { get; set;} // release the bola  (player has chosen a target, bola will fire next frame)
		
		/// <summary>
		/// When true, the public OnScreenPress, OnScreenDrag and OnScreenRelease entry points
		/// ignore touches, but the Fake* methods still reach the state.
		/// </summary>
		public bool disableScreenTap { get; set;}
		
		public string activeStateName
		{
			// Returns the class name of the current state, such as DefaultState, or the text
			// "null" before the first ChangeState.
			get
			{
				if ( state == null )
					return "null";
				else
					return state.GetType().Name;
			}
		}
		
		public static void ToggleControlLayout()
		{
			// Moves to the next Layout value and wraps around. With two values, Default (0) gives
			// (0+1)%2 = 1, which is Alternate, and Alternate gives (1+1)%2 = 0. SetLayout must run
			// before layoutPref is updated, because SetLayout returns early when the request
			// equals layoutPref.
			int index = ((int)layoutPref + 1) % Enum.GetValues(typeof(Layout)).Length;
			Layout newLayout = (Layout)index;
			SetLayout( newLayout );
			layoutPref = newLayout;
		}
		
		private static Layout defaultLayout { get { return Layout.Default; } }
		/// <summary>
		/// Loaded from GameSettingsService in Start. UpdateLayout also updates it whenever it finds
		/// a layout whose name matches.
		/// </summary>
		public static Layout layoutPref { get; private set; }
		/// <summary>
		/// Read by the LayoutChange notification handler, so the layout actually switches only when
		/// that notification is delivered.
		/// </summary>
		private static Layout lastLayoutRequested  {get; set;}
		
		/// <summary>
		/// Does nothing when layout equals layoutPref. Otherwise it stores the request and
		/// broadcasts LayoutChange, and the instance then calls UpdateLayout from
		/// OnSystemNotification. layoutPref itself is not changed here.
		/// </summary>
		public static void SetLayout( Layout layout )
		{
			
			if ( layout == layoutPref )
			{
				return;
			}
			
			lastLayoutRequested = layout;
			SystemNotifier.Instance.Notify((uint)SystemNotification.LayoutChange );
		}
		
		/// <summary>
		/// Null until Start calls UpdateLayout. The handlers dereference it without a null check,
		/// so they depend on Start having run first.
		/// </summary>
		private VirtualGamepadLayout activeLayout { get; set; }
		
		
		private static JoystickSensitivity defaultSensitivity { get { return JoystickSensitivity.Normal; } }
		public static JoystickSensitivity sensitivityPref { get; private set; }
		private static JoystickSensitivity lastSensitivityRequested  {get; set;}
		
		/// <summary>
		/// Unlike SetLayout, this updates sensitivityPref at once and then broadcasts
		/// SensitivityChange, so the instance applies lastSensitivityRequested to the active
		/// joystick. A request equal to the current preference is ignored.
		/// </summary>
		public static void SetJoystickSensitivity( JoystickSensitivity sens )
		{
			
			if ( sens == sensitivityPref )
			{
				return;
			}
			
			lastSensitivityRequested = sens;
			sensitivityPref = sens;
			SystemNotifier.Instance.Notify((uint)SystemNotification.SensitivityChange );
		}
		
		/// <summary>
		/// Acts on the active layout's joystick only. A layout switched in later is given it on the
		/// layout change.
		/// </summary>
		private void UpdateJoystickSensitivity( JoystickSensitivity sens )
		{
			activeLayout.joystick.Sensitivity = sens;
		}
		
		/// <summary>
		/// False whenever no GamestateManager exists, even if forceShowBolaButton is set. Otherwise
		/// it is true when the button is forced or when the active player is the Girl actor.
		/// </summary>
		bool activePlayerIsGirlOrForceShowBola
		{
			get
			{
				if ( GameObjectSingleton<GamestateManager>.Instance == null )
					return false;
				
				if ( forceShowBolaButton ) return true;
				return ( GameObjectSingleton<GamestateManager>.Instance.activePlayerType == ActorType.Girl );
			}
		}

		/// <summary>
		/// Static entry point. It finds the gamepad in the scene, sets its force flag and
		/// recomputes the action visibilities, a step that UpdateInputActionVisibilities skips
		/// while the gamepad is hidden. OnZoneReady clears the flag again.
		/// </summary>
		public static void ForceShowBolaButton( bool show = true )
		{
			VirtualGamepad g = GameObject.FindObjectOfType<VirtualGamepad>();
			if ( g == null )
			{
				if ( Logging.logErrors )
					Debug.LogError ( "VirtualGamepad::ForceBolaActive but no gamepad in scene!" );
				return;
			}
			
			g.forceShowBolaButton = show;
			g.UpdateInputActionVisibilities(false);
		}
		bool forceShowBolaButton {get; set;}
		
		/// <summary>
		/// The Fake* methods skip the disableScreenTap check and UICamera.lastEventPosition, and
		/// pass the given screen position straight to the state.
		/// </summary>
		public void FakeScreenPress( Vector2 p )
		{
			OnScreenPressAt( p );
		}
		
		public void FakeScreenDrag( Vector2 p )
		{
			OnScreenDragAt( p );
		}
		
		public void FakeScreenRelease( Vector2 p )
		{
			OnScreenReleaseAt( p );
		}
		
		/// <summary>
		/// Enables the child layout whose GameObject name equals the enum name and disables every
		/// other one. It then shows that layout's joystick, recomputes the joystick radius and
		/// reapplies the current show state. If no name matches and no layout was active before,
		/// m_layouts[0] is used.
		/// </summary>
		private void UpdateLayout( Layout layout )
		{
			string layoutName = layout.ToString();
			// If this layout is already active, the method returns here, so repeated LayoutChange
			// notifications do not re-run the show logic.
			if ( activeLayout != null && activeLayout.name == layoutName ) return;
			
			foreach ( VirtualGamepadLayout l in m_layouts )
			{
				if ( l.name == layoutName )
				{
					l.gameObject.SetActive(true);
					activeLayout = l;
					layoutPref = layout;
				}
				else
				{
					l.gameObject.SetActive(false);
				}
			}
			
			if ( activeLayout == null )
			{
				activeLayout = m_layouts[0];
			}
			
			activeLayout.ShowJoystick(true);
			activeLayout.CalculateJoystickRadius();
			// force is needed because isShowing has not changed. Without it, Show would return
			// early and the newly activated layout would keep whatever visibility it had.
			Show( isShowing, true );
		}
	
		// Use this for initialization
		void OnEnable()
		{
			// Runs before Start, so the UI camera and a cleared InputState are in place before any
			// layout or state exists.
			m_uiCamera = GetComponentInChildren<UICamera>();
			ResetInput();
		}
		
		void Start()
		{
			// Layouts are gathered with includeInactive, so layouts disabled by an earlier switch
			// are still found.
			m_layouts = GetComponentsInChildren<VirtualGamepadLayout>(true);
			isShowing = false;
		
			// Saved preferences are applied directly through UpdateLayout and
			// UpdateJoystickSensitivity rather than through the notifier, because this instance
			// subscribes to the notifier only afterwards.
			GameSettingsService s = Game.Acquire<GameSettingsService>();
			layoutPref = s.GamepadLayout;
			UpdateLayout( layoutPref );
			
			sensitivityPref = s.JoystickSensitivity;
			UpdateJoystickSensitivity( sensitivityPref );
			
			SubscribeToSystemNotifications();
			SubscribeToGameEvents();
			// The first state is entered after the layout exists, because
			// WaitForPlayerInputState.OnEnter uses activeLayout.
			ChangeState (new WaitForPlayerInputState( this ) );
			
			// Bound to the joystick of the active layout; a layout change moves it to the new one.
			activeLayout.joystick.JoystickMagnetizationEvent += OnJoystickMagnetizationEvent;
		}
		
		/// <summary>
		/// Unsubscribes from the joystick of whichever layout is active now. The LayoutChange
		/// handling keeps the subscription on that joystick.
		/// </summary>
		void OnDestroy()
		{
			UnsubscribeFromSystemNotifications();
			UnsubscribeFromGameEvents();
			activeLayout.joystick.JoystickMagnetizationEvent -= OnJoystickMagnetizationEvent;
		}
		
		/// <summary>
		/// Passes magnetization events from the active joystick to the state. Only DefaultState
		/// acts on them.
		/// </summary>
		public void OnJoystickMagnetizationEvent( VirtualJoystick.JoystickMagnetizationArgs args )
		{
			state.OnJoystickMagnetizationEvent( args );
		}
		
		/// <summary>
		/// Registers with SystemNotifier so that OnSystemNotification receives layout, sensitivity
		/// and visibility-related notifications. Registration is skipped when no notifier exists.
		/// </summary>
		private void SubscribeToSystemNotifications()
		{
		    if ( SystemNotifier.Instance == null )
		    {
		        if ( Logging.logWarnings )
		        {
		        }
		        return;
		    }
		    
		    SystemNotifier.Instance.Subscribe( this );
		}
		
		private void UnsubscribeFromSystemNotifications()
		{
		    if ( SystemNotifier.Instance == null )
		    {
		        if ( Logging.logWarnings )
		        {
		        }
		        return;
		    }
		    
		    SystemNotifier.Instance.Unsubscribe( this );
		}
		
		/// <summary>
		/// Each handler is registered here and removed with the same delegate and event pair in
		/// UnsubscribeFromGameEvents. OnActivePlayerToggled is registered for both the Girl and the
		/// Companion active-player events. A handler added here without a matching removal would
		/// stay registered after OnDestroy.
		/// </summary>
		private void SubscribeToGameEvents()
		{
		    if ( GameEventManager.Instance == null )
		    {
		        if ( Logging.logWarnings )
		        {
		        }
		        return;
		    }
		    
		    GameEventManager.Instance.Subscribe( OnSceneLoadCommence,
		        GameEvent.SceneLoadCommence );
		    GameEventManager.Instance.Subscribe( OnGameEvent,
		        GameEvent.GamestateChange );
		    GameEventManager.Instance.Subscribe( OnGamePause,
		        GameEvent.GamePause );
		    GameEventManager.Instance.Subscribe( OnGameResume,
		        GameEvent.GameResume );
		    GameEventManager.Instance.Subscribe( OnWaitForPlayerInput,
		        GameEvent.WaitForPlayerInput );
		    GameEventManager.Instance.Subscribe( OnWaitForControllerInputUpdated,
		        GameEvent.WaitForControllerInputUpdated );
		    GameEventManager.Instance.Subscribe( OnInputActionPromptFlagsUpdated,
		        GameEvent.InputActionPromptFlagsUpdated );
		    GameEventManager.Instance.Subscribe( OnPlayerCanBolaUpdated,
		        GameEvent.ActorCanBolaUpdated );
		    GameEventManager.Instance.Subscribe( OnActivePlayerToggled,
		        GameEvent.GirlIsActivePlayer );
		    GameEventManager.Instance.Subscribe( OnActivePlayerToggled,
		        GameEvent.CompanionIsActivePlayer );
		    GameEventManager.Instance.Subscribe( OnActorInteractiveObjectsUpdated,
		        GameEvent.ActorInteractiveObjectsUpdated );
		    GameEventManager.Instance.Subscribe( OnBolaFired,
							GameEvent.BolaAttack );
		    GameEventManager.Instance.Subscribe( OnPlayerCanBraceUpdated,
		        GameEvent.ActorCanBraceUpdated );
		    GameEventManager.Instance.Subscribe( OnPlayerCanInteractUpdated,
		        GameEvent.ActorCanInteractUpdated );
		    GameEventManager.Instance.Subscribe( OnPlayerCanSwitchUpdated,
		        GameEvent.ActorCanSwitchUpdated );
		    GameEventManager.Instance.Subscribe( OnZoneReady,
		        GameEvent.ZoneReady );
		    GameEventManager.Instance.Subscribe( OnForceShowDpad,
		        GameEvent.ForceShowVirtualDpad );
		}
		
		private void UnsubscribeFromGameEvents()
		{
		    if ( GameEventManager.Instance == null )
		    {
		        if ( Logging.logWarnings )
		        {
		        }
		        return;
		    }
		    
		    GameEventManager.Instance.Unsubscribe( OnSceneLoadCommence,
		        GameEvent.SceneLoadCommence );
		    GameEventManager.Instance.Unsubscribe( OnGameEvent,
		        GameEvent.GamestateChange );
		    GameEventManager.Instance.Unsubscribe( OnGamePause,
		        GameEvent.GamePause );
		    GameEventManager.Instance.Unsubscribe( OnGameResume,
		        GameEvent.GameResume );
		    GameEventManager.Instance.Unsubscribe( OnWaitForPlayerInput,
		        GameEvent.WaitForPlayerInput );
		    GameEventManager.Instance.Unsubscribe( OnWaitForControllerInputUpdated,
		        GameEvent.WaitForControllerInputUpdated );
		    GameEventManager.Instance.Unsubscribe( OnInputActionPromptFlagsUpdated,
		        GameEvent.InputActionPromptFlagsUpdated );
		    GameEventManager.Instance.Unsubscribe( OnPlayerCanBolaUpdated,
		        GameEvent.ActorCanBolaUpdated );
		    GameEventManager.Instance.Unsubscribe( OnActivePlayerToggled,
		        GameEvent.GirlIsActivePlayer );
		    GameEventManager.Instance.Unsubscribe( OnActivePlayerToggled,
		        GameEvent.CompanionIsActivePlayer );
		    GameEventManager.Instance.Unsubscribe( OnActorInteractiveObjectsUpdated,
		        GameEvent.ActorInteractiveObjectsUpdated );
		    GameEventManager.Instance.Unsubscribe( OnBolaFired,
							GameEvent.BolaAttack );
		    GameEventManager.Instance.Unsubscribe( OnPlayerCanBraceUpdated,
		        GameEvent.ActorCanBraceUpdated );
		    GameEventManager.Instance.Unsubscribe( OnPlayerCanInteractUpdated,
		        GameEvent.ActorCanInteractUpdated );
		    GameEventManager.Instance.Unsubscribe( OnPlayerCanSwitchUpdated,
		        GameEvent.ActorCanSwitchUpdated );
		    GameEventManager.Instance.Unsubscribe( OnZoneReady,
		        GameEvent.ZoneReady );
		    GameEventManager.Instance.Unsubscribe( OnForceShowDpad,
		        GameEvent.ForceShowVirtualDpad );
		}
		
		
		/// <summary>
		/// Changes the joystick's visibility on the layout only when the mode actually changes.
		/// isUsingJoystick starts false, so the first call with true shows the joystick.
		/// </summary>
		void UseJoystick(bool useJoystick)
		{
			if ( isUsingJoystick == useJoystick ) return;
			isUsingJoystick = useJoystick;
			
			activeLayout.ShowJoystick( useJoystick );
		}
		
		/// <summary>
		/// ProcessJoystickInput uses this to choose between passing analog direction values and
		/// snapping to one of four dpad directions.
		/// </summary>
		bool isUsingJoystick { get; set; }
		
		// Update is called once per frame
		void Update()
		{
			// Visibility is evaluated at most once per frame, before the state runs, however many
			// events asked for it.
			if ( updateVisiblity )
			{
				DoUpdateVisibility();
				updateVisiblity = false;
			}
			
			// Expired clicks are cleared before state.OnUpdate runs.
			UpdatePressAndReleaseActions();
			state.OnUpdate();
		}
		
		/// <summary>
		/// A slot stamped on frame F by VirtualClick is cleared by the gamepad's Update on the
		/// first frame where frameCount &gt;= F+1. For example, a slot stamped at frame 100 is
		/// cleared at frame 101, its action is released, and the slot becomes -1.
		/// </summary>
		void UpdatePressAndReleaseActions()
		{
			for ( int i = 0; i < m_pressAndReleaseActions.Length; i++ )
			{
				if ( m_pressAndReleaseActions[i] <= 0 )
					continue;
				
				// add a frame cause why not?
				if ( m_pressAndReleaseActions[i] + 1 <= Time.frameCount )
				{
					// this press and release command is complete
					m_pressAndReleaseActions[i] = -1;
					InputState.ClearAction( (InputAction.Action)i );
				}
			}
		}
		
		/// <summary>
		/// Clears every action in the shared InputState and the bola flags. State.OnShow calls it
		/// on hide so that no button stays held while the pad is invisible.
		/// </summary>
		void ResetInput()
		{
			InputState.Reset();
			ClearBolaInput();
		}
		
		void ClearBolaInput()
		{
			bolaTgtScreenPos = Vector2.zero;
			bolaAim = false;
			bolaRelease = false;
		}
		
		/// <summary>
		/// The gamepad's last requested visibility. ShowComponents sets it to true even when only
		/// some components are shown.
		/// </summary>
		bool isShowing { get; set; }
		
		InputCmd inputStateBuffer
		{
			get
			{
				return m_inputStateBuffer;
			}
		}
		
		UIManager uiManager
		{
			// Fetched on first use and cached. Game.AcquireComponent is called again on each
			// access while the result stays null.
			get
			{
				if ( m_uiManager == null ) m_uiManager = Game.AcquireComponent<UIManager>();
				return m_uiManager;
			}
		}
		
		/// <summary>
		/// Without force, asking for the current visibility does nothing, so state.OnShow runs only
		/// on real changes. The state is told after the layout, and its OnShow may change the state
		/// itself; for example, DefaultState switches to WaitForPlayerInputState on hide.
		/// </summary>
		void Show(bool show, bool force = false)
		{
			if ( show == isShowing && !force ) return;
			isShowing = show;
			activeLayout.Show(isShowing, false);
			
			if ( state == null ) return;
				
			state.OnShow( isShowing );
		}

		/// <summary>
		/// When all three flags agree, this becomes a plain Show, which also notifies the state.
		/// Mixed flags set each part separately and mark the gamepad as showing without calling
		/// state.OnShow. For example, (true, false, false), used in bola mode, shows only the dpad.
		/// </summary>
		void ShowComponents(bool dpad, bool actionButtons, bool pause, bool force = false)
		{
			if ( dpad == actionButtons && actionButtons == pause )
			{
				Show( dpad, force );
				return;
			}
			
			isShowing = true;
			activeLayout.ShowDPad(dpad, force);
			activeLayout.ShowActionButtons(actionButtons, force);
			activeLayout.ShowPause( pause, force );
		}
		
		State state { get; set; }
		
		/// <summary>
		/// The old state's OnExit runs before the new state is assigned, and OnEnter runs after it,
		/// so OnEnter sees itself as owner.state. A handler that calls ChangeState replaces the
		/// state it is running on, which is why BolaStateBase checks isActiveState after calling
		/// its subclass hooks.
		/// </summary>
		void ChangeState( State newState )
		{
			if ( state != null )
			{
				state.OnExit();
				state = null;
			}
			
			state = newState;
			if ( state != null )
			{
				state.OnEnter();
			}
		}
		
		/// <summary>
		/// Sets the action to 1 and stamps the current frame, so UpdatePressAndReleaseActions
		/// clears it one frame later. A single tap thus becomes a press followed by a release.
		/// </summary>
		public void VirtualClick( InputAction.Action a )
		{
			// $HACK: We currently don't have a way to repoll joystick input.  Instead
			//	fake a joystick press register on the next stack tick.
			m_pressAndReleaseActions[(int)a] = Time.frameCount;
			InputState.SetAction(a, 1f);
		}
		
		/// <summary>
		/// Only marks visibility for evaluation in the next Update. An inactive object's Update
		/// would never run, so an inactive gamepad is first activated with its UIRect alpha set to
		/// 0.
		/// </summary>
		private void UpdateVisibility()
		{
			updateVisiblity = true;
			
			if ( !gameObject.activeSelf )
			{
				// $HACK because SetActive won't draw 1 frame after it's set. whatevs.
				gameObject.SetActive(true);
				GetComponent<UIRect>().alpha = 0;
			}
		}
		
		/// <summary>
		/// Bola button callbacks go to the state. Only DefaultState reacts to a press, and it
		/// starts bola activation.
		/// </summary>
		public void OnButtonBolaPress()
		{
			state.OnBolaButtonPress();
		}
		
		public void OnButtonBolaRelease()
		{
			state.OnBolaButtonRelease();
		}
		
		/// <summary>
		/// Takes the position from UICamera.lastEventPosition, the position of the UI event that
		/// triggered this callback.
		/// </summary>
		public void OnScreenPress ()
		{
			if ( disableScreenTap ) return;
			OnScreenPressAt( UICamera.lastEventPosition );
		}
		
		void OnScreenPressAt( Vector2 pos )
		{
			// The null-state check lets touches that arrive before Start creates the first state
			// pass without effect.
			if ( state == null )
			{
				return;
			}
			
			state.OnScreenPress( pos );
		}
			
		public void OnScreenDrag ()
		{
			if ( disableScreenTap ) return;
			OnScreenDragAt( UICamera.lastEventPosition );
		}
		
		void OnScreenDragAt( Vector2 pos )
		{
			if ( state == null )
			{
				return;
			}
			
			state.OnScreenDrag( pos );
		}
			
		public void OnScreenRelease ()
		{
			if ( disableScreenTap ) return;
			OnScreenReleaseAt( UICamera.lastEventPosition );
		}
		
		void OnScreenReleaseAt( Vector2 pos)
		{
			if ( state == null )
			{
				return;
			}
			
			state.OnScreenRelease( pos );
		}
			
		/// <summary>
		/// Pause skips the state entirely, so it works in every state, including the bola states
		/// that swallow the other buttons.
		/// </summary>
		public void OnPausePress () {
			InputState.SetAction(InputAction.Action.Pause, 1f);
		}
		public void OnPauseRelease () {
			InputState.ClearAction(InputAction.Action.Pause);
		}
		
		/// <summary>
		/// Button callbacks go through the state so that the bola states can swallow them. The base
		/// State maps A to Jump, B to Special, Y to Toggle, and X to both Interact and SwimBoost.
		/// </summary>
		public void OnButtonAPress () {
			state.OnButtonAPress();
		}
		public void OnButtonARelease () {
			state.OnButtonARelease();
		}
		
		public void OnButtonBPress () {
			state.OnButtonBPress();
		}
		public void OnButtonBRelease () {
			state.OnButtonBRelease();
		}
		
		public void OnButtonYPress () {
			state.OnButtonYPress();
		}
		public void OnButtonYRelease () {
			state.OnButtonYRelease();
		}
		
		public void OnButtonXPress () {
			state.OnButtonXPress();
		}
		public void OnButtonXRelease () {
			state.OnButtonXRelease();
		}
		
		/// <summary>
		/// Dpad callbacks are forwarded the same way. In the base State, L and R write Horizontal
		/// as -1 and 1, and U and D write Vertical as 1 and -1.
		/// </summary>
		public void OnDpadLPress () {
			state.OnDpadLPress();
		}
		public void OnDpadLRelease () {
			state.OnDpadLRelease();
		}
		
		public void OnDpadRPress () {
			state.OnDpadRPress();
		}
		public void OnDpadRRelease () {
			state.OnDpadRRelease();
		}
		
		public void OnDpadUPress () {
			state.OnDpadUPress();
		}
		public void OnDpadURelease () {
			state.OnDpadURelease();
		}
		
		public void OnDpadDPress () {
			state.OnDpadDPress();
		}
		public void OnDpadDRelease () {
			state.OnDpadDRelease();
		}

		/// <summary>
		/// Ends dpad lingering after the state has processed the press.
		/// </summary>
		public void OnJoystickPress()
		{
			state.OnJoystickPress();
			activeLayout.EndDpadLingering();
		}
		
		public void OnJoystickRelease()
		{
			state.OnJoystickRelease();
		}
		
		public void OnJoystickDrag()
		{
			state.OnJoystickDrag();
		}
		
		/// <summary>
		/// Pause and resume only request a visibility check. DoUpdateVisibility makes the decision
		/// and hides the pad while the game is paused.
		/// </summary>
		void OnGamePause(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			UpdateVisibility();
		}
		
		void OnGameResume(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			UpdateVisibility();
		}
		
		/// <summary>
		/// The state reacts first: every state except WaitForPlayerInputState switches to
		/// WaitForPlayerInputState. The dpad is then hidden whatever the state.
		/// </summary>
		void OnSceneLoadCommence(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnSceneLoadCommence();
			activeLayout.ForceHideDpad();
		}
		
		/// <summary>
		/// A new zone starts with the dpad hidden at its reset position and the forced bola button
		/// cleared.
		/// </summary>
		void OnZoneReady(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			activeLayout.ForceHideDpad();
			activeLayout.ResetDPadPosition ();
			forceShowBolaButton = false;
		}

		/// <summary>
		/// Shows the dpad only when the master input device is this virtual gamepad, so a physical
		/// controller does not get an on-screen dpad.
		/// </summary>
		void OnForceShowDpad(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			var device = Game.Acquire<InputSystem>().InputInterface.GetMasterInputDevice();
			if( device != null && device is VirtualGamepadInputDevice)
				state.ManuallyShowDpad();
		}
		
		void OnGameEvent(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			UpdateVisibility();
		}
		
		/// <summary>
		/// Each WaitForPlayerInput event starts a fresh WaitForPlayerInputState, even if one is
		/// already active, so OnExit and OnEnter run again.
		/// </summary>
		void OnWaitForPlayerInput(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			ChangeState(new WaitForPlayerInputState( this ));
		}
		
		void OnWaitForControllerInputUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnWaitForControllerInputUpdated();
		}
		
		void OnInputActionPromptFlagsUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.UpdateInputActionPrompts();
		}
		
		void OnPlayerCanBolaUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnPlayerCanBolaUpdated();
		}
		
		void OnPlayerCanBraceUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnPlayerCanBraceUpdated();
		}
		
		void OnPlayerCanInteractUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnPlayerCanInteractUpdated();
		}
		
		void OnPlayerCanSwitchUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnPlayerCanSwitchUpdated();
		}
		
		void OnActivePlayerToggled(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnActivePlayerToggled();
		}
		
		void OnActorInteractiveObjectsUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnActorInteractiveObjectsUpdated();
		}
		
		void OnBolaFired(GameEvent evt, GameObject instigator, GameEventArgs args)
		{
			state.OnBolaFired();
		}
		
		/// <summary>
		/// For LayoutChange, the magnetization subscription is removed from the old layout's
		/// joystick before UpdateLayout replaces activeLayout, then added to the new one.
		/// Sensitivity and action visibilities are then reapplied with force, because the new
		/// layout has not received them yet. The other listed notifications only request a
		/// visibility check, and any other value is ignored.
		/// </summary>
		public void OnSystemNotification( uint notification, uint subnotification, EventArgs args )
		{
		    switch ( notification )
		    {
		    	case ((uint)SystemNotification.LayoutChange):
		            activeLayout.joystick.JoystickMagnetizationEvent -= OnJoystickMagnetizationEvent;
		            UpdateLayout(lastLayoutRequested);
		            UpdateJoystickSensitivity(sensitivityPref);
		            activeLayout.joystick.JoystickMagnetizationEvent += OnJoystickMagnetizationEvent;
		            UpdateInputActionVisibilities(true);
		        break;
		    	case ((uint)SystemNotification.SensitivityChange):
		            // SetJoystickSensitivity has already stored this value in sensitivityPref, so
		            // only the joystick needs updating.
		            UpdateJoystickSensitivity(lastSensitivityRequested);
		        break;
		        case ((uint)SystemNotification.PlayerEnabled):
		            UpdateVisibility();
		        break;
		        case ((uint)SystemNotification.PlayerDisabled):
		            UpdateVisibility();
		        break;
		        case ((uint)SystemNotification.InteractivityChanged):
		            UpdateVisibility();
		        break;
		        case ((uint)SystemNotification.ObjectiveSuccess):
		            UpdateVisibility();
		        break;
		        case ((uint)SystemNotification.ObjectiveFailure):
		            UpdateVisibility();
		        break;
		        case ((uint)SystemNotification.TaskSuccess):
		            UpdateVisibility();
		        break;
		    }
		}

		/// <summary>
		/// UpdateVisibility sets this flag, and Update clears it after running DoUpdateVisibility.
		/// </summary>
		bool updateVisiblity { get; set; }

		/// <summary>
		/// Checks the hide conditions in priority order and stops at the first match: default zone,
		/// ignored player input, then waiting for controller input, which shows the pad if there is
		/// no master device or it is the virtual gamepad. Next come a paused game (unless
		/// UIManager.HackPausedAFewFramesToFixAI is set) and a scrimshaw zone. Otherwise the pad
		/// shows only when the master device is a VirtualGamepadInputDevice; a null device fails
		/// the is check and hides it.
		/// </summary>
		void DoUpdateVisibility()
		{
			InputDevice device = Game.Acquire<InputSystem>().InputInterface.GetMasterInputDevice();
			
			if ( ZoneManager.Instance.InDefaultZone )
			{
				Show(false);
				return;
			}
			
			if ( InputSystem.IsPlayerInputIgnored() )
			{
				Show( false );
				return;
			}
			
			if ( uiManager.isWaitingForControllerInput )
			{
				Show(device == null || device is VirtualGamepadInputDevice);
				return;
			}
			
			if ( GameObjectSingleton<GamestateManager>.Instance.IsGamePaused() && !UIManager.HackPausedAFewFramesToFixAI )
			{
				Show( false );
				return;
			}
			
			if ( ZoneManager.Instance.ActiveZoneObject.IsScrimshaw )
			{
				Show( false );
				return;
			}

			Show( device is VirtualGamepadInputDevice );
		}
		
		void UpdateInputActionPrompts()
		{
			// Passes the UIManager's current prompt flags to the layout.
			activeLayout.OnPromptForActions(uiManager.inputActionPromptFlags);
		}
		
		/// <summary>
		/// The last flags sent to the layout. It starts at 0 and is compared with each new result
		/// so that unchanged updates can be skipped.
		/// </summary>
		int inputActionVisibilityFlags { get; set; }
		/// <summary>
		/// Starts from -1, with every bit set, and each helper updates the flags for its own
		/// actions through InputAction.Set. Without force, nothing happens while the pad is hidden
		/// or when the flags equal the last ones sent.
		/// </summary>
		void UpdateInputActionVisibilities( bool force = false )
		{
			if ( !isShowing && !force ) return;
			
			int flags = -1;
			flags = UpdateBolaActionVisibility( flags );
			flags = UpdateBraceActionVisibility( flags );
			flags = UpdateInteractActionVisibility( flags );
			flags = UpdateSwitchActionVisibility( flags );
			
			if ( inputActionVisibilityFlags == flags && !force ) return;
			
			inputActionVisibilityFlags = flags;
			activeLayout.OnActionVisibilitiesUpdated( flags );
		}
		
		/// <summary>
		/// The bola is represented by the Horizontal2 and Vertical2 actions. It is visible only
		/// when the Girl is active or the button is forced, her player object exists, and her
		/// GirlAnimController reports CanBola while not swimming; every other path hides it.
		/// </summary>
		int UpdateBolaActionVisibility( int flags )
		{
			if (activePlayerIsGirlOrForceShowBola)
			{
				var player = GameObjectSingleton<GamestateManager>.Instance.GetPlayer(ActorType.Girl);
				if ( player == null )
				{
					return SetBolaActionVisiblity( flags, false );
				}
				
				GirlAnimController gac = player.GetComponent<GirlAnimController>();
				if ( gac != null && gac.CanBola && !gac.IsSwimming )
				{	
					return SetBolaActionVisiblity( flags, true );
				}
			}
			
			SaveLoadManager mgr = Game.AcquireComponent<SaveLoadManager>();
			return SetBolaActionVisiblity( flags, false );
		}
		
		/// <summary>
		/// Brace is the Special action. It follows the active player's CharacterAnimBase.AllowBrace
		/// and is hidden when there is no active player or no anim component.
		/// </summary>
		int UpdateBraceActionVisibility( int flags )
		{
			var player = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
			if ( player == null )
			{
				return SetBraceActionVisiblity( flags, false );
			}
			
			CharacterAnimBase charAnim = player.GetComponent<CharacterAnimBase>();
			if ( charAnim == null )
			{
				return SetBraceActionVisiblity( flags, false );
			}

			return SetBraceActionVisiblity( flags, charAnim.AllowBrace );
		}
		
		/// <summary>
		/// Interact follows the active player's AllowInteraction and is hidden when there is no
		/// active player or no anim component.
		/// </summary>
		int UpdateInteractActionVisibility( int flags )
		{
			var player = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
			if ( player == null )
			{
				return SetInteractActionVisiblity( flags, false );
			}
			
			CharacterAnimBase charAnim = player.GetComponent<CharacterAnimBase>();
			if ( charAnim == null )
			{
				return SetInteractActionVisiblity( flags, false );
			}

			return SetInteractActionVisiblity( flags, charAnim.AllowInteraction );
		}
		
		/// <summary>
		/// The Toggle action is hidden when there is no active player or no anim component. It is
		/// also hidden when the player is an automaton that cannot switch in that form, or when
		/// GamestateManager prohibits switching. The local bool is true in exactly those blocking
		/// cases and is negated to get the visibility.
		/// </summary>
		int UpdateSwitchActionVisibility( int flags )
		{
			var player = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
			if ( player == null )
			{
				return SetSwitchActionVisiblity( flags, false);
			}
			
			CharacterAnimBase charAnim = player.GetComponent<CharacterAnimBase>();
			if ( charAnim == null )
			{
				return SetSwitchActionVisiblity( flags, false );
			}

			// also check for player current disabled state
			bool allowedSwitchFromPlayerState = (PlayerManager.PlayerIsAutomaton() && !PlayerManager.PlayerCanSwitchInAutomaton())
				|| GameObjectSingleton<GamestateManager>.Instance.ProhibitPlayerSwitching;

			return SetSwitchActionVisiblity( flags, !allowedSwitchFromPlayerState );
		}
		
		/// <summary>
		/// Both second-stick axes share one visibility.
		/// </summary>
		int SetBolaActionVisiblity( int flags, bool visible )
		{
			flags = InputAction.Set(InputAction.Action.Horizontal2, flags, visible);
			flags = InputAction.Set(InputAction.Action.Vertical2, flags, visible);
			return flags;
		}
		
		int SetBraceActionVisiblity( int flags, bool visible )
		{
			return InputAction.Set(InputAction.Action.Special, flags, visible);
		}
		
		int SetInteractActionVisiblity( int flags, bool visible )
		{
			return InputAction.Set(InputAction.Action.Interact, flags, visible);
		}
		
		int SetSwitchActionVisiblity( int flags, bool visible )
		{
			return InputAction.Set(InputAction.Action.Toggle, flags, visible);
		}

		/// <summary>
		/// Reparents the widget under the UI camera and keeps its world position, which is what the
		/// true argument does. If no camera has been found yet, only the warning is produced.
		/// </summary>
		public static void HackFixClickability( UIWidget w )
		{
			if ( Logging.logWarnings )
			{
				Debug.LogWarning("HackFixClickability for '" + w.name + "' fix this");
			}
			
			if ( m_uiCamera != null ) w.transform.SetParent(m_uiCamera.transform, true);
		}

		//! State Abstraction
		private class State
		{
			/// <summary>
			/// Base state. Buttons and dpad write straight into InputState, joystick movement
			/// becomes Horizontal and Vertical input, screen touches do nothing, and availability
			/// events refresh action visibilities. Subclasses override only what differs.
			/// </summary>
			public State( VirtualGamepad owner )
			{
				this.owner = owner;
			}

			/// <summary>
			/// False once a handler has replaced this state through ChangeState, which lets the
			/// code after such a call stop.
			/// </summary>
			protected bool isActiveState { get { return owner.state == this; } }

			protected VirtualGamepad owner { get; set; }

			public virtual void OnEnter()
			{
				// The default entry only requests a visibility check.
				owner.UpdateVisibility();
			}

			public virtual void OnUpdate(){}

			public virtual void OnExit(){}

			/// <summary>
			/// Not virtual, so the dpad appears on ForceShowVirtualDpad in every state, including
			/// the bola states that ignore OnShow.
			/// </summary>
			public void ManuallyShowDpad()
			{
				owner.activeLayout.ShowDPad( true );
			}
			
			/// <summary>
			/// On show, visibilities and prompts are refreshed, because they are skipped while
			/// hidden. On hide, all input and bola flags are cleared so nothing stays held.
			/// </summary>
			public virtual void OnShow(bool show)
			{
				
				if ( show )
				{
					owner.UpdateInputActionVisibilities();
					owner.UpdateInputActionPrompts();
				}
				else
				{
					owner.ResetInput();
				}
				
			}

			/// <summary>
			/// Switches to WaitingForControllerInputState when the UI starts waiting for controller
			/// input. That state switches back when the waiting stops.
			/// </summary>
			public virtual void OnWaitForControllerInputUpdated()
			{
				
				if ( owner.uiManager.isWaitingForControllerInput )
				{
					owner.ChangeState(new WaitingForControllerInputState(owner));
				}
			}
			
			/// <summary>
			/// Each availability change just recomputes visibilities, which does nothing while the
			/// pad is hidden.
			/// </summary>
			public virtual void OnPlayerCanBolaUpdated(){ owner.UpdateInputActionVisibilities(); }
			public virtual void OnPlayerCanBraceUpdated(){ owner.UpdateInputActionVisibilities(); }
			public virtual void OnPlayerCanInteractUpdated(){ owner.UpdateInputActionVisibilities(); }
			public virtual void OnPlayerCanSwitchUpdated(){ owner.UpdateInputActionVisibilities(); }
			public virtual void OnActivePlayerToggled(){ owner.UpdateInputActionVisibilities(); }
			public virtual void OnActorInteractiveObjectsUpdated(){ owner.UpdateInputActionVisibilities(); }

			public virtual void OnBolaFired(){}
			public virtual void OnSceneLoadCommence(){ owner.ChangeState( new WaitForPlayerInputState( owner ) ); }


			public virtual void OnBolaButtonPress(){}
			public virtual void OnBolaButtonRelease(){}

			public virtual void OnScreenPress( Vector2 pos )
			{
			}
			
			public virtual void OnScreenDrag( Vector2 pos )
			{
			}
			
			public virtual void OnScreenRelease( Vector2 pos )
			{
			}
			
			
			
			public virtual void OnButtonAPress (){
				VirtualGamepad.InputState.SetAction(InputAction.Action.Jump, 1f);
			}
			
			public virtual void OnButtonARelease () {
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Jump);
			}

			public virtual void OnButtonBPress() {
				VirtualGamepad.InputState.SetAction(InputAction.Action.Special, 1f);
			}

			public virtual void OnButtonBRelease () {
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Special);
			}

			public virtual void OnButtonYPress () {
				VirtualGamepad.InputState.SetAction(InputAction.Action.Toggle, 1f);
			}

			public virtual void OnButtonYRelease () {
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Toggle);
			}

			public virtual void OnButtonXPress () {
				VirtualGamepad.InputState.SetAction(InputAction.Action.Interact, 1f);
				VirtualGamepad.InputState.SetAction(InputAction.Action.SwimBoost, 1f);
			}

			public virtual void OnButtonXRelease () {
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Interact);
				VirtualGamepad.InputState.ClearAction(InputAction.Action.SwimBoost);
			}

			public virtual void OnDpadLPress () {
				VirtualGamepad.InputState.SetAction(InputAction.Action.Horizontal, -1f);
			}

			/// <summary>
			/// Releasing left clears Horizontal only if it still holds -1, so if right was pressed
			/// before left was released, the right value is kept.
			/// </summary>
			public virtual void OnDpadLRelease () {
				VirtualGamepad.InputState.ClearActionIfMatchesValue(InputAction.Action.Horizontal, -1f);
			}

			public virtual void OnDpadRPress () {
				VirtualGamepad.InputState.SetAction(InputAction.Action.Horizontal, 1f);
			}

			public virtual void OnDpadRRelease () {
				VirtualGamepad.InputState.ClearActionIfMatchesValue(InputAction.Action.Horizontal, 1f);
			}

			public virtual void OnDpadUPress () {
				VirtualGamepad.InputState.SetAction(InputAction.Action.Vertical, 1f);
			}

			public virtual void OnDpadURelease () {
				VirtualGamepad.InputState.ClearActionIfMatchesValue(InputAction.Action.Vertical, 1f);
			}

			public virtual void OnDpadDPress () {
				VirtualGamepad.InputState.SetAction(InputAction.Action.Vertical, -1f);
			}

			public virtual void OnDpadDRelease () {
				VirtualGamepad.InputState.ClearActionIfMatchesValue(InputAction.Action.Vertical, -1f);
			}

			public virtual void OnJoystickMagnetizationEvent( VirtualJoystick.JoystickMagnetizationArgs args )
			{
				
			}
			
			/// <summary>
			/// Resets magnetization before reading the direction for this press.
			/// </summary>
			public virtual void OnJoystickPress()
			{
				owner.activeLayout.joystick.ResetMagnetization();
				ProcessJoystickInput();
			}
			
			/// <summary>
			/// Clears the dpad highlight, both axes and the magnetization, then hides the dpad.
			/// </summary>
			public virtual void OnJoystickRelease()
			{
				owner.activeLayout.DisplayOneDPadButtonPressed(InputAction.Action.None);
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Horizontal);
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Vertical);
				owner.activeLayout.joystick.ResetMagnetization();
				owner.activeLayout.ShowDPad(false);
			}
			
			public virtual void OnJoystickDrag()
			{
				ProcessJoystickInput();
			}

			/// <summary>
			/// Compares the position, as a fraction of the screen, with the layout's limits. For
			/// example, on a 1000x600 screen, (300, 200) gives 0.3 and about 0.33, and is allowed
			/// only if both are below m_dpadAllowableX and m_dpadAllowableY. With Unity's
			/// bottom-left screen origin, this bounds a lower-left region.
			/// </summary>
			protected bool LocationIsJoypadAllowed( Vector2 pos )
			{
				// Simply bounds check against the "safe zone" values
				float xPercent = pos.x / Screen.width;
				float yPercent = pos.y / Screen.height;
				return xPercent < owner.activeLayout.m_dpadAllowableX && yPercent < owner.activeLayout.m_dpadAllowableY;
			}

			protected void MoveDpad( Vector2 offset )
			{
				// navigation code expects percentages.
				// convert pixels to percentages and send them along.
				var layout = owner.activeLayout;
				// For example, an offset of (50, -30) on a 1000x600 screen moves the dpad by
				// (0.05, -0.05).
				layout.MoveDPadPosition( offset.x / Screen.width, offset.y / Screen.height );
			}

			/// <summary>
			/// Used when a press lands while the dpad is lingering. It returns false outside the
			/// allowed area, and the caller then leaves lingering on. Otherwise it refreshes the
			/// joystick direction, moves the dpad by the reported offset if a reposition is
			/// requested, refreshes the direction again after the move, and feeds it into input.
			/// </summary>
			public bool MoveLingeringDpad()
			{
				Vector2 v = Vector2.zero;
				Vector2 dir = Vector2.zero;
				Vector2 offset = Vector2.zero;
				bool reposition = false;
				
				if ( !LocationIsJoypadAllowed( UICamera.lastEventPosition ) )
				{
					// do not move the *lingering* dpad to this location -- let reverted back to the original lingering position
					return false;
				}

				owner.activeLayout.joystick.ForceUpdateDirection();
				owner.activeLayout.joystick.GetDirection( ref dir, ref v, ref reposition, ref offset );
				
				if ( reposition )
				{
					MoveDpad( offset );
					owner.activeLayout.joystick.ForceUpdateDirection();
				}
				ProcessJoystickInput();
				return true;
			}
			
			/// <summary>
			/// Does nothing when GetDirection returns false. Otherwise it highlights the nearest
			/// dpad button and moves the dpad by the reported offset unless DpadRepositioned is
			/// already set. It then writes either the raw direction or a snapped value.
			/// </summary>
			protected void ProcessJoystickInput()
			{
				Vector2 v = Vector2.zero;
				Vector2 dir = Vector2.zero;
				Vector2 offset = Vector2.zero;
				bool reposition = false;
				
				if ( !owner.activeLayout.joystick.GetDirection(ref dir, ref v, ref reposition, ref offset) )
				{
					return;
				}
				
				InputAction.Action action = ClosestDPadActionForDirection(dir);
				
				owner.activeLayout.DisplayOneDPadButtonPressed( action );
				
				if ( !owner.activeLayout.DpadRepositioned && reposition )
				{
					MoveDpad( offset );
				}

				if ( owner.isUsingJoystick )
				{
					VirtualGamepad.InputState.SetAction(InputAction.Action.Horizontal, dir.x);
					VirtualGamepad.InputState.SetAction(InputAction.Action.Vertical, dir.y);
				}
				else
				{
						
					// Digital mode sets one axis to ±1 and clears the other, so diagonal values
					// never reach InputState on this path.
					switch ( action )
					{
					case InputAction.Action.Left:
						VirtualGamepad.InputState.SetAction(InputAction.Action.Horizontal, -1f);
						VirtualGamepad.InputState.ClearAction(InputAction.Action.Vertical);
						break;
					
					case InputAction.Action.Right:
						VirtualGamepad.InputState.SetAction(InputAction.Action.Horizontal, 1f);
						VirtualGamepad.InputState.ClearAction(InputAction.Action.Vertical);
						break;
						
					case InputAction.Action.Up:
						VirtualGamepad.InputState.ClearAction(InputAction.Action.Horizontal);
						VirtualGamepad.InputState.SetAction(InputAction.Action.Vertical, 1f);
						break;
						
					case InputAction.Action.Down:
						VirtualGamepad.InputState.ClearAction(InputAction.Action.Horizontal);
						VirtualGamepad.InputState.SetAction(InputAction.Action.Vertical, -1f);
						break;
						
					default:
						VirtualGamepad.InputState.ClearAction(InputAction.Action.Horizontal);
						VirtualGamepad.InputState.ClearAction(InputAction.Action.Vertical);
						break;
					}
				}
				
			}
			
			/// <summary>
			/// Normalizes the vector, then tests x before y against a 0.5 threshold, so horizontal
			/// wins on diagonals: (1, 1) normalizes to about (0.707, 0.707) and gives Right. A
			/// nonzero unit vector always has one component of magnitude at least 0.707, so only a
			/// zero vector, which normalizes to zero, returns None.
			/// </summary>
			protected InputAction.Action ClosestDPadActionForDirection( Vector2 d )
			{
				d = d.normalized;
				
				if (d.x >= .5f)
					return InputAction.Action.Right;
				if (d.x <= -.5f)
					return InputAction.Action.Left;
				if (d.y >= .5f)
					return InputAction.Action.Up;
				if (d.y <= -.5f)
					return InputAction.Action.Down;
				
				return InputAction.Action.None;
			}
			
			public virtual void UpdateInputActionPrompts()
			{
				owner.UpdateInputActionPrompts();
			}
			
			protected void CancelBola()
			{
				owner.ChangeState(new DefaultState( owner ) );
			}
			
			/// <summary>
			/// Sets the static bolaAim flag. The bola states call this on every update while
			/// aiming, so the flag stays set.
			/// </summary>
			protected void SetBolaInputActive()
			{
				bolaAim = true;
			}
		}
		
		/// <summary>
		/// Normal play. A touch in the allowed area places the dpad there and drives the joystick,
		/// a release hides it, and the bola button can start bola mode.
		/// </summary>
		private class DefaultState : State
		{
			public DefaultState( VirtualGamepad owner ) : base( owner ) { }
			
			public override void OnEnter()
			{
				// Unlike the base entry, this also hides the dpad, so it does not carry over from
				// the previous state.
				owner.UpdateVisibility();
				owner.activeLayout.ForceHideDpad();
			}
			
			public override void OnUpdate()
			{
				base.OnUpdate();
				UpdateIsUsingJoystick();
				UpdateIsMagnetizingJoystick();
				
				// Both axes are cleared every frame while the dpad is hidden or lingering, so
				// values left from an earlier drag do not reach the game.
				if (!owner.activeLayout.dpad.isShowing || owner.activeLayout.IsDpadLingering)
				{
					VirtualGamepad.InputState.ClearAction(InputAction.Action.Horizontal);
					VirtualGamepad.InputState.ClearAction(InputAction.Action.Vertical);
				}
			}

			public override void OnJoystickMagnetizationEvent( VirtualJoystick.JoystickMagnetizationArgs args )
			{
				// Magnetization directions become axis input only while the dpad is shown and not
				// lingering, which is the opposite of the condition under which OnUpdate clears
				// the axes.
				if ( owner.activeLayout.dpad.isShowing && !owner.activeLayout.IsDpadLingering )
				{
					VirtualGamepad.InputState.SetAction(InputAction.Action.Horizontal, args.m_direction.x );
					VirtualGamepad.InputState.SetAction(InputAction.Action.Vertical, args.m_direction.y );
				}
			}
			
			/// <summary>
			/// Horizontal magnetization is turned off for the FoxBoy character and while the player
			/// is swimming or on a rope, and turned on otherwise. A missing manager, player or anim
			/// component leaves it unchanged.
			/// </summary>
			void UpdateIsMagnetizingJoystick()
			{
				if ( GameObjectSingleton<GamestateManager>.Instance == null ) return;
			
				var player = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
				if ( player == null ) return;
			
				var animBase = player.GetComponent<CharacterAnimBase>();
				if ( animBase == null ) return;
				
				if ( animBase is FoxBoyAnimController ) 
				{
					owner.activeLayout.joystick.HorizontalMagnetization = false;
					return;
				}
				
				if ( animBase.IsSwimming || animBase.IsOnRope )
				{
					owner.activeLayout.joystick.HorizontalMagnetization = false;
					return;
				}
				
				owner.activeLayout.joystick.HorizontalMagnetization = true;
				
			}
			
			void UpdateIsUsingJoystick()
			{
				// With m_useJoystickAlways at its initial true, this selects analog input every
				// frame. The checks below run only when the flag is false; they select analog for
				// FoxBoy or while swimming, and leave the mode unchanged otherwise.
				if ( owner.m_useJoystickAlways )
				{
					owner.UseJoystick(true);
					return;
				}
				
				
				if ( GameObjectSingleton<GamestateManager>.Instance == null ) return;
			
				var player = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
				if ( player == null ) return;
			
				var animBase = player.GetComponent<CharacterAnimBase>();
				if ( animBase == null ) return;
				
				if ( animBase is FoxBoyAnimController ) 
				{
					owner.UseJoystick(true);
					return;
				}
				
				if ( animBase.IsSwimming )
				{
					owner.UseJoystick(true);
					return;
				}
				
			}
			
			public override void OnScreenPress ( Vector2 pos )
			{
				base.OnScreenPress( pos );

				// A lingering dpad moves only if the touch is in the allowed area; otherwise the
				// press is dropped and the dpad keeps lingering. A dpad that is not lingering is
				// placed at the touch.
				if ( owner.activeLayout.IsDpadLingering )
				{
					if ( !MoveLingeringDpad() )
					{
						return;
					}
				}
				else
				{
					PlaceDpadAtLocation(pos);
				}
						
				owner.activeLayout.EndDpadLingering();
			}
			
			/// <summary>
			/// Ignored during multi-touch and outside the allowed area. The position is set as
			/// screen fractions; for example, (250, 150) on 1000x600 gives (0.25, 0.25). The dpad
			/// is then marked as repositioned, so ProcessJoystickInput does not move it while the
			/// flag is set, and the joystick is fake-pressed so the drags that follow register.
			/// </summary>
			void PlaceDpadAtLocation( Vector2 pos )
			{
				if ( UICamera.activeTouches.Count > 1 )
					return;
				
				if (!LocationIsJoypadAllowed( pos) )
				{
					return;
				}	

				owner.activeLayout.ShowDPad(true);
				if ( !owner.activeLayout.IsDpadLingering )
				{	
					owner.activeLayout.SetDPadPosition( pos.x / Screen.width, pos.y / Screen.height );
					owner.activeLayout.DpadRepositioned = true;
					owner.activeLayout.CalculateJoystickRadius();
					owner.activeLayout.joystick.FakePress();
				}
			}
			
			public override void OnScreenDrag ( Vector2 pos )
			{
				
				base.OnScreenDrag( pos );
				
				// Passes drags to the joystick, which was fake-pressed when the dpad was placed.
				owner.activeLayout.joystick.FakeDrag( pos );
			}
			
			/// <summary>
			/// If the dpad is hidden, not lingering, and the joystick's last press position is
			/// allowed, the dpad is shown and placed there. If it is still hidden and the spot is
			/// not allowed, the drag is treated as a release. Otherwise lingering ends and the base
			/// handler turns the drag into input.
			/// </summary>
			public override void OnJoystickDrag()
			{
				Vector2 pos = owner.activeLayout.joystick.screenPosLastPressed;
				
				bool locationAllowed = LocationIsJoypadAllowed( pos);
				
				if ( !owner.activeLayout.dpad.isShowing && !owner.activeLayout.IsDpadLingering && locationAllowed)
				{	
					owner.activeLayout.ShowDPad(true);
					owner.activeLayout.SetDPadPosition( pos.x / Screen.width, pos.y / Screen.height );
					owner.activeLayout.joystick.FakePress();
				}
				
				if ( !owner.activeLayout.dpad.isShowing && !locationAllowed )
				{
					OnJoystickRelease();
					return;
				}
				
				owner.activeLayout.EndDpadLingering();
				base.OnJoystickDrag ();
			}
			
			public override void OnScreenRelease( Vector2 pos )
			{
				base.OnScreenRelease( pos );
				
				// Releasing anywhere on the screen ends joystick input if the dpad is showing.
				if ( owner.activeLayout.dpad.isShowing )
				{
					OnJoystickRelease();
				}
			}
			
			public override void OnShow(bool show)
			{
				
				// Hiding drops back to WaitForPlayerInputState. The base call still runs
				// afterwards and clears the input.
				if ( !show )
				{
					owner.ChangeState(new WaitForPlayerInputState( owner ) );
				}

				base.OnShow(show);
			}
			
			
			public override void OnBolaButtonPress()
			{
				// Enters bola activation only when the Girl is active or the button is forced, and
				// her controller reports both CanBola and ValidBolaAnimState.
				if (!owner.activePlayerIsGirlOrForceShowBola) return;
				
				var player = GameObjectSingleton<GamestateManager>.Instance.GetPlayer(ActorType.Girl);
				GirlAnimController gac = player.GetComponent<GirlAnimController>();
				if ( gac == null || !gac.CanBola || !gac.ValidBolaAnimState) return;
				
				owner.ChangeState(new BolaActivationState(owner));
			}
		}
		
		/// <summary>
		/// Idle state. It requests a visibility check on every update, hands over to DefaultState
		/// once the pad is shown, and treats taps as UI confirms.
		/// </summary>
		private class WaitForPlayerInputState : State
		{	
			public WaitForPlayerInputState( VirtualGamepad owner ) : base( owner ) { }
			
			public override void OnEnter()
			{
				// Hides the dpad and the whole pad. Show(false) reaches this state's OnShow only
				// if the pad was showing.
				owner.activeLayout.ForceHideDpad();
				owner.Show( false );
			}
			
			public override void OnUpdate()
			{
				// Requests visibility every frame, so the pad appears as soon as
				// DoUpdateVisibility allows it.
				owner.UpdateVisibility();
			}
			
			public override void OnShow(bool show)
			{
				// Showing switches to DefaultState first, and the base OnShow then refreshes
				// visibilities and prompts.
				if ( show )
				{
					owner.ChangeState(new DefaultState( owner ) );
				}
				
				base.OnShow(show);
			}
			
			/// <summary>
			/// This is already the state a scene load leads to, so the base switch is skipped.
			/// </summary>
			public override void OnSceneLoadCommence(){}
			
			public override void OnScreenPress ( Vector2 pos )
			{
				// A tap clicks Special when a menu panel or the cinematic skip prompt is showing.
				// Otherwise it presses and releases UI_ENTER and clicks Jump, and VirtualClick
				// makes each click a one-frame press.
				if (MenuPanel.IsShowingAnyPanel())
				{
					owner.VirtualClick(InputAction.Action.Special);
					return;
				}
				
				UIManager uiManager = Game.AcquireComponent<UIManager>();
				if ( uiManager != null && uiManager.IsShowingCinematicSkip() )
				{
					owner.VirtualClick(InputAction.Action.Special);
					return;
				}
				
				VirtualInput.PressAndRelease("UI_ENTER");
				owner.VirtualClick(InputAction.Action.Jump);
			}
		}
		
		/// <summary>
		/// Entered from the base OnWaitForControllerInputUpdated. It returns to DefaultState once
		/// UIManager stops waiting for controller input.
		/// </summary>
		private class WaitingForControllerInputState : State
		{
			public WaitingForControllerInputState( VirtualGamepad owner ) : base( owner ) { }
			
			public override void OnEnter()
			{
				owner.UpdateVisibility();
			}
			
			public override void OnWaitForControllerInputUpdated()
			{
				if ( !owner.uiManager.isWaitingForControllerInput )
				{
					owner.ChangeState(new DefaultState( owner ));
				}
			}
		}

		/// <summary>
		/// Shared bola behaviour. Face buttons and dpad presses are swallowed, dpad releases only
		/// update the buffered input, OnShow is ignored, and visibility is handled by
		/// HideButShowDPadIfActive. OnEnter and OnUpdate are sealed, so subclasses use the
		/// OnEnterBolaState and OnUpdateBolaState hooks.
		/// </summary>
		private abstract class BolaStateBase : State
		{
			public BolaStateBase( VirtualGamepad owner ) : base( owner ) { }
			
			/// <summary>
			/// Restores the buffered axes into InputState and forces the pad to show; this state
			/// ignores OnShow, so only the layout changes. It then switches to DefaultState, whose
			/// OnEnter hides the dpad and requests a visibility check.
			/// </summary>
			protected void ExitBolaState()
			{
				RestoreDpadStateFromBuffer();
				owner.Show(true, true);
				owner.ChangeState( new DefaultState( owner ) );
			}
			
			public override void OnShow(bool show)
			{
				// in the bola states, ignore all attempts to show/hide the dpad
			}

			/// <summary>
			/// After the hook runs, this stops if the hook changed the state. Otherwise it hides
			/// everything except the dpad, which stays visible if a buffered direction is held.
			/// </summary>
			public sealed override void OnEnter()
			{
				OnEnterBolaState();
				
				if (!isActiveState) return;
				
				HideButShowDPadIfActive();
			}

			protected virtual void OnEnterBolaState(){}
			/// <summary>
			/// Visibility is re-evaluated after a dpad release or while the dpad is shown, so the
			/// dpad hides once its last buffered direction is released.
			/// </summary>
			public sealed override void OnUpdate()
			{
				OnUpdateBolaState();
				
				if (!isActiveState) return;
				
				if (updateVisibility || owner.activeLayout.dpad.isShowing)
				{
					HideButShowDPadIfActive();
					updateVisibility = false;
				}
			}

			protected virtual void OnUpdateBolaState(){}

			public sealed override void OnDpadRRelease () {
				OnDpadReleased(InputAction.Action.Horizontal, 1f);
			}

			public sealed override void OnDpadLRelease () {
				OnDpadReleased(InputAction.Action.Horizontal, -1f);
			}

			public sealed override void OnDpadURelease () {
				OnDpadReleased(InputAction.Action.Vertical, 1f);
			}

			public sealed override void OnDpadDRelease () {
				OnDpadReleased(InputAction.Action.Vertical, -1f);
			}

			/// <summary>
			/// Releases are applied to the buffer rather than InputState, because the held
			/// directions were moved into the buffer on entry.
			/// </summary>
			void OnDpadReleased(InputAction.Action a, float releasedValue)
			{	
				inputStateBuffer.ClearActionIfMatchesValue(a, releasedValue);
				updateVisibility = true;
			}

			public sealed override void OnDpadLPress () {
				// nada
			}

			public sealed override void OnDpadRPress () {
				// nada
			}

			public sealed override void OnDpadUPress () {
				// nada
			}

			public sealed override void OnDpadDPress () {
				// nada
			}

			public sealed override void OnButtonAPress () {
				// nada
			}
			public sealed override void OnButtonARelease () {
				// nada
			}

			public sealed override void OnButtonBPress() {
				// nada
			}
			public sealed override void OnButtonBRelease () {
				// nada
			}

			public sealed override void OnButtonXPress () {
				// nada
			}
			public sealed override void OnButtonXRelease () {
				// nada
			}

			public sealed override void OnButtonYPress () {
				// nada
			}

			public sealed override void OnButtonYRelease () {
				// nada
			}

			/// <summary>
			/// A per-state flag, separate from the owner's updateVisiblity.
			/// </summary>
			bool updateVisibility { get; set; }
			
			/// <summary>
			/// Resets the owner's buffer, copies Horizontal and Vertical into it and clears them in
			/// InputState. Those axes then stay out of the game until RestoreDpadStateFromBuffer
			/// copies them back.
			/// </summary>
			protected void MoveDpadStateToBuffer()
			{
				InputCmd inputBuf = inputStateBuffer;
				
				inputBuf.Reset();
				inputBuf.CopyAction(VirtualGamepad.InputState, InputAction.Action.Horizontal);
				inputBuf.CopyAction(VirtualGamepad.InputState, InputAction.Action.Vertical);
				
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Horizontal);
				VirtualGamepad.InputState.ClearAction(InputAction.Action.Vertical);
			}
			
			protected void RestoreDpadStateFromBuffer()
			{
				InputCmd inputBuf = inputStateBuffer;
				
				VirtualGamepad.InputState.CopyAction(inputBuf, InputAction.Action.Horizontal);
				VirtualGamepad.InputState.CopyAction(inputBuf, InputAction.Action.Vertical);
			}
			
			InputCmd inputStateBuffer
			{
				get
				{
					return owner.inputStateBuffer;
				}
			}
			
			/// <summary>
			/// True if either buffered axis is set. When no touches are on the screen it clears
			/// both axes first, so reading this getter can change the buffer.
			/// </summary>
			bool anyDpadButtonPressed
			{
				get
				{
					InputCmd inputBuf = inputStateBuffer;
					if ( Input.touchCount == 0 )
					{
						// $HACK: work around a bug where the release callback is not invoked.  Just clear the
						//	virtual dpad inputs when there are no active touchpoints.
						inputBuf.ClearAction(InputAction.Action.Horizontal);
						inputBuf.ClearAction(InputAction.Action.Vertical);
					}
					return inputBuf.IsActionSet(InputAction.Action.Horizontal) || inputBuf.IsActionSet(InputAction.Action.Vertical);
				}
			}
			
			/// <summary>
			/// While a direction is held, ShowComponents(true, false, false) shows only the dpad;
			/// otherwise the whole pad is hidden.
			/// </summary>
			protected void HideButShowDPadIfActive()
			{
				// bola mode -- only show the dpad when one of the virtual dpad buttons
				//	are active.  We will still be allowed to RELEASE the dpad if a
				//	key has been pressed though.
				if (!anyDpadButtonPressed)
				{
					owner.Show(false);
				}
				else
				{
					owner.ShowComponents(true, false, false);
				}
				
			}
		}

		/// <summary>
		/// Waits up to one second for the Girl's controller to enter BolaAimMode, keeping bolaAim
		/// set in the meantime. It leaves bola mode if the Girl stops being active, can no longer
		/// bola, or the time runs out.
		/// </summary>
		private class BolaActivationState : BolaStateBase
		{
			public BolaActivationState( VirtualGamepad gs ) : base( gs ) { }
			
			protected override void OnEnterBolaState()
			{
				// move the dpad out of the normal input stream so we can pan the camera
				//	while in bola mode
				MoveDpadStateToBuffer();
				
				// don't allow the player to auto-cancel.  We will cancel after this
				//	timeout if we don't click during it.
				activationTimeout = 1.0f;
			}
			
			protected override void OnUpdateBolaState()
			{
				if (!owner.activePlayerIsGirlOrForceShowBola)
				{
					ExitBolaState ();
					return;
				}
				
				var player = GameObjectSingleton<GamestateManager>.Instance.GetPlayer(ActorType.Girl);
				GirlAnimController gac = player.GetComponent<GirlAnimController>();
				if ( gac == null || !gac.CanBola)
				{
					ExitBolaState ();
					return;
				}
				
				// For example, at 60 fps about 0.0167 s is subtracted per frame, so the timeout
				// expires after roughly 60 frames.
				activationTimeout -= Time.deltaTime;
				
				if ( activationTimeout <= 0.0f )
				{
					ExitBolaState ();
					return;
				}
				
				SetBolaInputActive();
				
				// BolaAimMode moves on to waiting for a target; otherwise the check is repeated on
				// the next update.
				if (gac.BolaAimMode)
				{
					owner.ChangeState(new BolaWaitingForTargetState( owner ));
				}
				else
				{
					// still no go- probably don't have a target yet
				}
			}
			
			/// <summary>
			/// Clears the bola flags on leaving, including on the move to
			/// BolaWaitingForTargetState, whose OnEnterBolaState sets bolaAim again straight after.
			/// </summary>
			public override void OnExit()
			{
				owner.ClearBolaInput();
			}
			
			float activationTimeout { get; set; }
		}

		/// <summary>
		/// Keeps bolaAim set while the controller stays in aim mode, and the next screen press
		/// becomes the throw target. Unlike the other bola states, this one has no timeout.
		/// </summary>
		private class BolaWaitingForTargetState : BolaStateBase
		{
			public BolaWaitingForTargetState( VirtualGamepad gs ) : base( gs )
			{
			}
			
			protected override void OnEnterBolaState()
			{
				SetBolaInputActive();
			}
			
			protected override void OnUpdateBolaState()
			{
				if (!owner.activePlayerIsGirlOrForceShowBola)
				{
					ExitBolaState ();
					return;
				}
				
				var player = GameObjectSingleton<GamestateManager>.Instance.GetPlayer(ActorType.Girl);
				GirlAnimController gac = player.GetComponent<GirlAnimController>();
				if ( gac == null )
				{
					ExitBolaState ();
					return;
				}
				
				if (!gac.BolaAimMode)
				{
					// bola mode cancelled by the system?
					ExitBolaState ();
					return;
				}
				
				SetBolaInputActive();
			}
			
			public override void OnExit()
			{
				owner.ClearBolaInput();
			}
			
			// Prevent press-release repeat during this state.
			public override void OnScreenDrag( Vector2 pos )
			{
				// nada
			}
			
			public override void OnScreenRelease( Vector2 pos )
			{
				// nada
			}
			
			public override void OnScreenPress ( Vector2 pos )
			{
				// The press position becomes the bola target, which BolaThrowingState keeps
				// publishing.
				owner.ChangeState( new BolaThrowingState( owner, pos ) );
			}
		}

		/// <summary>
		/// Keeps bolaRelease and the target position set for up to one second, until either
		/// OnBolaFired (from the BolaAttack event) or the timeout calls ExitBolaState.
		/// </summary>
		private class BolaThrowingState : BolaStateBase
		{
			public BolaThrowingState( VirtualGamepad gs, Vector2 screenPos ) : base( gs )
			{
				this.screenPos = screenPos;
			}
			
			Vector2 screenPos { get; set; }
			
			protected override void OnEnterBolaState()
			{
				// Sets the throw flags at once on entry rather than waiting for the first update.
				timeoutTimer = 1.0f;
				SetBolaInputToThrow();
			}
			
			public override void OnExit()
			{
				// Clears bolaRelease and the target on exit so they do not stay set into
				// DefaultState.
				owner.ClearBolaInput();
			}
			
			protected override void OnUpdateBolaState()
			{
				timeoutTimer -= Time.deltaTime;
				if ( timeoutTimer <= 0.0f )
				{
					ExitBolaState();
					return;
				}
				
				SetBolaInputToThrow();
			}
			
			public override void OnBolaFired()
			{
				ExitBolaState();
			}
			
			/// <summary>
			/// bolaAim, the target and bolaRelease are always written together.
			/// </summary>
			void SetBolaInputToThrow()
			{
				SetBolaInputActive();
				bolaTgtScreenPos = screenPos;
				bolaRelease = true;
			}
			
			float timeoutTimer { get; set; }
		}
	}
}
