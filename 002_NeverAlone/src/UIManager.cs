/*
 * Drives the game's overlay UI: the loading screen, the insight prompts, the pause and insights
 * menus, the co-op popup, tooltips, credits, the profile-loading indicator and the save icon.
 * Scene-load events set the flow. Commence shows the loading screen, complete freezes time in
 * PauseLoading and waits for input, and zone-ready hides the screen and resumes. LateUpdate polls
 * input each frame for popups, tutorial pauses and the pause toggle, then closes menus once the
 * game is no longer paused. Shared flags such as m_pauseMenuShowing, m_insightsShowing and
 * m_loadingPaused coordinate these paths, and menu pages are pushed onto m_uiStack.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NeverAlone.CharacterChange;
using NeverAlone.Mobile;
using NeverAlone.UI;

/// <summary>
/// Start subscribes it to SystemNotifier and OnDestroy unsubscribes it; OnSystemNotification
/// handles region, framerate, performance and player notifications.
/// </summary>
public class UIManager : MonoBehaviour, ISystemNotifyReceiver
{
	public UIWidget m_insightIcon = null;
	public UILabel m_insightIconTitle = null;
	public UILabel m_insightIconGlyphText = null;
	public UITexture m_insightIconGlyphBkgd = null;

	public TweenAlpha m_insightTooltip = null;
	public UITexture m_insightTexture = null;
	public UILabel m_insightAction = null;
	public UILabel m_insightLoadingText = null;

	public UILabel m_insightNewText = null;
	public UILabel m_insightNewGlyphText = null;
	public UITexture m_insightNewGlyphBkgd = null;

	/// <summary>
	/// Set true by ShowInsightIcon and back to false by the icon's one-shot tween callback; while
	/// false, InsightTest ignores insight input outside the loading screen.
	/// </summary>
	bool m_insightIconShowing = false;

	public VideoPlayback m_inightVideo = null;

	public TweenAlpha m_background = null;

	public TweenAlpha m_tooltip = null;
	public UILabel m_tooltipTextMouseKey = null;
	public UILabel m_tooltipTextGamepad = null;
	public UILabel m_tooltipBtnCText = null;
	public UILabel m_tooltipBtnLText = null;
	public UILabel m_tooltipBtnRText = null;
	public UITexture m_tooltipBtnC = null;
	public UITexture m_tooltipBtnL = null;
	public UITexture m_tooltipBtnR = null;
	/// <summary>
	/// Tracks whether a tooltip is up, so that opening the pause menu can fade it out and
	/// HidePauseMenu can fade it back in.
	/// </summary>
	bool m_tooltipIsDisplaying = false;

    public UILabel m_subtitle = null;

	public MenuPanel m_defaultTitleMenuPrefab = null;
	public MenuPanel m_defaultDemoTitleMenuPrefab = null;
	public MenuPanel m_defaultPlayer2MenuPrefab = null;
	public Transform m_pauseMenuPrefab = null;
	public Transform m_insightsMenuPrefab = null;
	public MenuPanel m_creditsMenuPrefab = null;
    public ErrorUIPage m_promptSocialLoginPagePrefab = null;
    public ErrorUIPage m_controllerDisconnectedPagePrefab = null;
    public ConfirmDenyUIPage m_confirmQuitPagePrefab = null;
    /// <summary>
    /// While this reference is non-null, LateUpdate ignores Pause presses from both devices.
    /// </summary>
    private ConfirmDenyUIPage m_confirmQuitInstance = null;

    public MIVIRO.UI.UIStack m_uiStack = null;

    public bool InsightsMenuShowing
    {
        get { return m_insightsShowing; }
    }
    public bool CreditsShowing
    {
        get { return m_creditsShowing; }
    }

	public CinematicSkipButton CinematicSkipButton
    {
		get { return m_cinematicSkipButton; }
	}
    public float CinematicSkipShowTime
    {
        get
        {
			// Real time since ShowCinematicSkip started the timer, or 0 once HideCinematicSkip has
			// stopped it.
			return m_cinematicTimer.IsTiming()? m_cinematicTimer.GetElapsed() : 0.0f;
        }
    }

	bool m_pauseMenuShowing = false;

    public bool DisplayPauseMenu
    {
        get { return m_displayPauseMenu; }
        set { m_displayPauseMenu = value; }
    }

	public Transform m_root = null;
	public Transform m_canvasRoot = null;
	public UITexture m_savingIcon = null;
	public UIWidget m_showDeviceInit = null;

	public UIWidget m_loadingScreen = null;
	public UIWidget m_loadingInsight = null;
	public UIWidget m_loadingNoInsight = null;
	public UILabel  m_loadingQuoteNoInsight = null;
	public UILabel m_loadingQuoteInsight = null;
	public UILabel m_loadingAttr = null;
	public UILabel m_loadingCaption = null;
	public UITexture m_loadingImage = null;
	[SerializeField]
	private LoadingUIPage m_loadingUIPagePrefab = null;

	public TweenAlpha m_coopPopup = null;
	public UITexture m_coopGlyphBkgd = null;
	public UILabel m_coopGlyphText = null;
	bool m_coopPopupIsShowing = false;

	float m_prevTimescale = 0.0f;

	/// <summary>
	/// loadingContinueKey chooses between these two localization keys depending on whether an
	/// external controller is in use.
	/// </summary>
	public string m_loadingTextController = "UI.PressAToContinue";
	public string m_loadingTextTouch = "UI.Mobile.TapToContinue";

	/// <summary>
	/// Need to preload these name and glyph for performance reasons.
	/// </summary>
	public UIFont m_fontSubtitle = null;
	public UIFont m_fontUILarge = null;
	public UIFont m_fontUISmall = null;
	public Font m_fontTtfSubtitle = null;
	public Font m_fontTtfUI = null;

	public float m_loadTime = 5.0f;
	/// <summary>
	/// Started by ShowInputInitalization; LateUpdate stops it once m_initDelay seconds have run.
	/// </summary>
	Timer m_delayTimer = new TimerReal();
	public float m_initDelay = 5.0f;

	/// <summary>
	/// Runs from ToggleLoadScreen(true, level) until PauseLoading stops it; IsLoading is true while
	/// it runs or while loading is paused.
	/// </summary>
	Timer m_loadTimer = new TimerReal();
	public float m_loadDotsPulseTime = 0.8f;
	Timer m_loadDotsTimer = new TimerReal();
	int m_loadDots = 0;

	bool m_loadScreenDisplayed = false;
	/// <summary>
	/// Written by PauseLoading; when false, ShowInsights refuses to open on the paused loading
	/// screen.
	/// </summary>
	bool m_allowInsightsOnLoad = true;

	/// <summary>
	/// OnGamePaused opens no pause menu until this is true; ShowInputInitalization sets it on every
	/// path except the delayed show.
	/// </summary>
	bool m_inputInit = false;

	VideoPlayback m_currVideo = null;

	public GameObject m_avProWindowsMediaSettings = null;
	public GameObject m_avProQuicktimeSettings = null;

	private readonly List<Camera> m_cameras = new List<Camera>();

	bool m_insightsShowing = false;

	private CharacterAnimBase[] m_disabledAnimCtrls;

	public UILabel m_watermark = null;

	bool m_creditsShowing = false;
	GameObject m_creditsMenuInstance = null;
	public GameObject m_creditsContainer = null;

	/// <summary>
	/// Tooltip alpha saved by HideInsightComponents and restored by ShowInsightComponents.
	/// </summary>
	float m_tooltipAlpha = 0.0f;

    [SerializeField]
    private CinematicSkipButton m_cinematicSkipButton = null;
	public float m_cinematicFadeout = 2.5f;
    Timer m_cinematicTimer = new TimerReal();

    public UILabel m_playerSignIn = null;
    public UILabel m_player1Name = null;
    public UIWidget m_players = null;
    bool m_playerSigninShowing = false;

	/// <summary>
	/// Console triggers are polled each frame by InsightTest and LateUpdate; each action resets its
	/// variable to 0 after running, so setting one to a positive value fires that action once.
	/// </summary>
	ConsoleVariable m_unlockAllInsights = null;
	ConsoleVariable m_resetAllInsights = null;
	ConsoleVariable m_unlockAllChapters = null;
	ConsoleVariable m_resetAllChapters = null;
	ConsoleVariable m_clearAllSavedData = null;
	ConsoleVariable m_showWatermark = null;
	ConsoleVariable m_watermarkOverrideText = null;
	ConsoleVariable m_profileLoadStart = null;
	ConsoleVariable m_profileLoadEnd = null;
	ConsoleVariable m_refreshCurrentMenu = null;
	ConsoleVariable m_useAltControls = null;
	ConsoleVariable m_forceInsightSubtitlesOn = null;

	#region Initialization UI
	/// <summary>
	/// Makes the loading screen fully opaque, moves the subtitle anchors inward on screens narrower
	/// than 16:9, and registers most of the console variables before any Start runs.
	/// </summary>
	void Awake()
	{

		m_loadingScreen.alpha = 1.0f;

		//	Resizes Widgets for iPad based off of Screen Size
		float imageAspect = (3.0f / 2.0f * 3.0f / 8.0f);
		float inputWidth = Screen.width * imageAspect;
		float inputHeight = Screen.height / imageAspect;
		// The fraction of screen height left over after that image. At 2048x1536, inputWidth is
		// 1152 and 1152/1536 = 0.75, so the adjustment is 0.25. At 1920x1080 it is exactly 0.
		float iPadAdjustment = (1.0f - (inputWidth / Screen.height));

		// Screens at 16:9 or wider give a value of 0 or less, which leaves the subtitle anchors
		// untouched.
		if(iPadAdjustment > 0.0f)
		{
			float fixFor43 = (Screen.height * iPadAdjustment) / 2.0f;

			// At 2048x1536, fixFor43 is 1536*0.25/2 = 192, so both anchors get an absolute offset
			// of 96 after integer division.
			m_subtitle.bottomAnchor.absolute = ((int)fixFor43) / 2;
			m_subtitle.topAnchor.absolute = ((int)fixFor43) / 2;
		}

		m_unlockAllInsights = new ConsoleVariable("insightsunlock", 0);
		m_resetAllInsights = new ConsoleVariable("insightsreset", 0);
		m_unlockAllChapters = new ConsoleVariable("chaptersunlock", 0);
		m_resetAllChapters = new ConsoleVariable("chaptersreset", 0);
		m_clearAllSavedData = new ConsoleVariable("clearallsavedData", 0);
		m_watermarkOverrideText = new ConsoleVariable("watermarkoverridetext", string.Empty);
		m_showWatermark = new ConsoleVariable("showwaterwark", 1);
		m_profileLoadStart = new ConsoleVariable("profileloadstart", 0);
		m_profileLoadEnd = new ConsoleVariable("profileloadend", 0);
		m_refreshCurrentMenu = new ConsoleVariable("refreshcurrentmenu", 0);
		m_forceInsightSubtitlesOn = new ConsoleVariable("forceInsightSubtitlesOn", 0);
	}
	#endregion

	/// <summary>
	/// Hooks into SystemNotifier, applies the alternate control mapping, loads default language
	/// settings, gives DialogManager the subtitle label, then creates the touch gamepad.
	/// </summary>
	void Start()
	{
		SystemNotifier.Instance.Subscribe(this);
		m_useAltControls = new ConsoleVariable("useAltControls", 0, VarFlag.Public);
		// The flag is static, so only the first UIManager in the process applies the alt-control
		// console value and loads the default language settings.
		if (!m_defaultLanguageSettingsLoaded)
		{
			PlatformUtils.UseAltMap = m_useAltControls.Integer > 0;
			InputSystemBase.UseAltControlMapping = m_useAltControls.Integer > 0;
			LanguageSettings.LoadDefault(this);
			m_defaultLanguageSettingsLoaded = true;
		}

		DialogManager dialogManager = Game.Acquire<DialogManager>();
		if (dialogManager != null)
		{
			dialogManager.SubtitleLabel = m_subtitle;
		}

		if(m_player1Name != null)
		{
			// The cast with as yields null if the resource is missing or is not a UIFont, and that
			// null is then assigned to the label.
			UIFont myFont = Resources.Load("Fonts/Lampion35ptFont") as UIFont;
			m_player1Name.bitmapFont = myFont;
		}

        StartTouch();
	}

    private VirtualGamepad virtualGamepad {get; set;}

    /// <summary>
    /// Instantiates the device-specific virtual gamepad prefab and parents it under the Game
    /// object, keeping its world transform.
    /// </summary>
    void StartTouch()
    {
        VirtualGamepad virtualGamepadPrefab = NeverAlone.QualityManager.LoadDeviceSpecificResource<VirtualGamepad>(true);
        virtualGamepad = Instantiate(virtualGamepadPrefab) as VirtualGamepad;
        virtualGamepad.transform.SetParent(Game.Instance.transform, true);
    }

	/// <summary>
	/// Every subscription here has a matching Unsubscribe in OnDisable, so a disabled UIManager
	/// reacts to none of these events.
	/// </summary>
	void OnEnable()
	{
        GameEventManager.Instance.Subscribe(OnSceneLoadCommence, GameEvent.SceneLoadCommence);
        GameEventManager.Instance.Subscribe(OnSceneLoadProgress, GameEvent.SceneLoadProgress);
        GameEventManager.Instance.Subscribe(OnSceneLoadComplete, GameEvent.SceneLoadComplete);
        GameEventManager.Instance.Subscribe(OnZoneReady, GameEvent.ZoneReady);
        GameEventManager.Instance.Subscribe(OnPauseCloseApproved, GameEvent.PauseMenuCloseApproved);
        GameEventManager.Instance.Subscribe(OnGamePaused, GameEvent.GamePause);
        GameEventManager.Instance.Subscribe(OnPromptSocialLogin, GameEvent.PromptAchievementsServiceLogin);
        GameEventManager.Instance.Subscribe(OnDeviceBatteryLow, GameEvent.DeviceBatteryLow);
	}

	void OnDisable()
	{
        GameEventManager.Instance.Unsubscribe(OnSceneLoadCommence, GameEvent.SceneLoadCommence);
        GameEventManager.Instance.Unsubscribe(OnSceneLoadProgress, GameEvent.SceneLoadProgress);
        GameEventManager.Instance.Unsubscribe(OnSceneLoadComplete, GameEvent.SceneLoadComplete);
        GameEventManager.Instance.Unsubscribe(OnZoneReady, GameEvent.ZoneReady);
        GameEventManager.Instance.Unsubscribe(OnPauseCloseApproved, GameEvent.PauseMenuCloseApproved);
        GameEventManager.Instance.Unsubscribe(OnGamePaused, GameEvent.GamePause);
        GameEventManager.Instance.Unsubscribe(OnPromptSocialLogin, GameEvent.PromptAchievementsServiceLogin);
        GameEventManager.Instance.Unsubscribe(OnDeviceBatteryLow, GameEvent.DeviceBatteryLow);
	}

	void OnDestroy()
	{
		// Stops the audio fade coroutines started by the scene-load handlers before unsubscribing
		// from system notifications.
		StopAllCoroutines();
		SystemNotifier.Instance.Unsubscribe(this);
	}

	/// <summary>
	/// Waits until the end of the frame, then unlocks the given insight through SaveLoadManager; an
	/// empty id ends the coroutine without unlocking anything.
	/// </summary>
	private IEnumerator EditorLoadingScreen(string insightId)
	{
		yield return new WaitForEndOfFrame();

		// No InsightTestArea found, don't display insight.
		if (string.IsNullOrEmpty(insightId))
		{
			yield break;
		}

		SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
		slm.InsightUnlocked(insightId, true, false);
	}

    /// <summary>
    /// Fades in the "watch insight" icon with a localized title and the right input glyph. With
    /// showCallToAction it also shows the thumbnail tooltip and freezes scaled time until
    /// LateUpdate sees a dismiss press. With onLoading it does nothing at all.
    /// </summary>
    public void ShowInsightIcon(string insightId, bool showCallToAction=false, bool onLoading=false)
	{
        if(onLoading)
        {
            return;
        }
	
		SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
		Insight.InsightEntry insightEntry = slm.GetInsight(insightId);
	
		UIWidget icon = m_insightIcon;
	
		//Update Icon Glyph
        InputDevice p1InputDevice = InputSystem.MasterInputDevice;
        // Only a mouse-and-keyboard master device shows the key-glyph background, with the bound
        // key's friendly name replacing the platform glyph text.
        bool isMouseAndKeyboard = (p1InputDevice != null && (p1InputDevice is MouseAndKeyboardInputDevice));
		m_insightIconGlyphBkgd.gameObject.SetActive(isMouseAndKeyboard);
		m_insightIconGlyphText.text = PlatformUtils.PlatformizeString("xb1-SPECIAL", false);
		if(isMouseAndKeyboard)
		{
			KeyCode primaryKeyCode = p1InputDevice.FindPrimaryKeyCode(InputAction.Action.Insight);
			m_insightIconGlyphText.text = KeyCodeUtils.GetKeyFriendlyName(primaryKeyCode, true);
		}

        //Set Icon Text
		UILabel title = icon.GetComponentInChildren<UILabel>();
		MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
        string observeStr = localization.GetString("UI.Watch");
		observeStr = PlatformUtils.PlatformizeString(observeStr, false);
		string insightStr = localization.GetString(insightEntry.m_title);
		// Produces the localized watch string, a space and the upper-cased title in quotes. For
		// example, "Watch" and "Drum" give Watch "DRUM".
		title.text = observeStr + " \"" + insightStr.ToUpper() + "\"";
		
		m_insightIconShowing = true;
		
		//Tween On And OnComplete Set false flag
		TweenAlpha alpha = icon.GetComponent<TweenAlpha>();
		// Resetting before playing restarts the fade from zero even if a previous fade is still
		// running.
		alpha.ResetToBeginning();
		alpha.PlayForward();
		EventDelegate onComplete = new EventDelegate(OnInsightIconTweenFinished);
		// One-shot, so the callback is removed after it fires and repeated calls don't stack
		// callbacks on the tween.
		onComplete.oneShot = true;
		alpha.AddOnFinished(onComplete);

		if(showCallToAction)
		{
			PlatformUtils.PlatformLocalize(m_insightAction, false);
			m_insightTooltip.ResetToBeginning();
			m_insightTooltip.PlayForward();

			// For a thumbnail entry "X" this loads "Thumbnails/X_Unlocked_Thumbnail" from
			// Resources.
			string thumbStr = "Thumbnails/" + insightEntry.m_thumbnail + "_Unlocked_Thumbnail";
			Texture thumbnail = Resources.Load(thumbStr) as Texture;
			m_insightTexture.mainTexture = thumbnail;

			// Scaled time stays at zero until LateUpdate's call-to-action handling sets it back to
			// 1.
			Time.timeScale = 0.0f;
			m_insightCallToActionShowing = true;
		}
	}

	public void OnInsightIconTweenFinished()
	{
		m_insightIconShowing = false;
	}

	/// <summary>
	/// Fades the insight half of the loading screen out; ShowNextLoadingQuote then swaps in the
	/// second-page content and fades it back in.
	/// </summary>
	public void ShowNextLoadingQuoteStart()
	{
		TweenAlpha alpha = m_loadingInsight.GetComponent<TweenAlpha>();
		alpha.PlayReverse();
	}

	/// <summary>
	/// Unlocks a fixed insight id, then shows the insight layout with fixed localization keys and
	/// the Minnie thumbnail.
	/// </summary>
	public void ShowNextLoadingQuote()
	{
		SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
		slm.InsightUnlocked("1", false, true);
		UpdateInsightsViewed();
		
		m_loadingInsight.alpha = 1.0f;
		m_loadingNoInsight.alpha = 0.0f;
	
		LocalizeUpperCase quote = m_loadingQuoteInsight.GetComponent<LocalizeUpperCase>();
		quote.Localize("LoadingScreen.Second.Description.01", string.Empty);
		
		LocalizeUpperCase attr =  m_loadingCaption.GetComponent<LocalizeUpperCase>();
		attr.Localize("LoadingScreen.Second.Description.02", string.Empty);
		
		string image = "Thumbnails/Minnie";
		Texture thumbnail = Resources.Load(image) as Texture; 
		m_loadingImage.mainTexture = thumbnail;
		
		TweenAlpha alpha = m_loadingInsight.GetComponent<TweenAlpha>();
		alpha.PlayForward();
	}

	public void HideInsightIcon()
	{
	}

	/// <summary>
	/// Shows the co-op prompt with a Toggle glyph suited to the master device, pauses the game and
	/// raises the Toggle input prompt; LateUpdate dismisses it on the matching input.
	/// </summary>
	public void ShowCoopPopup()
	{
        UILabel[] popupLabels = m_coopPopup.GetComponentsInChildren<UILabel>();
        foreach(UILabel label in popupLabels)
        {
	        PlatformUtils.PlatformLocalize(label, false);
        }

		m_coopPopup.PlayForward();
		m_coopPopupIsShowing = true;

		InputDevice p1InputDevice = InputSystem.MasterInputDevice;
		bool isMouseAndKeyboard = (p1InputDevice != null && (p1InputDevice is MouseAndKeyboardInputDevice));
		
		m_coopGlyphBkgd.gameObject.SetActive(isMouseAndKeyboard);
		if(isMouseAndKeyboard)
		{
			KeyCode primaryKeyCode = p1InputDevice.FindPrimaryKeyCode(InputAction.Action.Toggle);
			m_coopGlyphText.text = KeyCodeUtils.GetKeyFriendlyName(primaryKeyCode, true);
		}
		else
		{
			m_coopGlyphText.text = PlatformUtils.PlatformizeString("xb1-Y", false);
		}

		GameObjectSingleton<GamestateManager>.Instance.SetPaused(true);

		SetWaitingForControllerInput(true);
		SetInputActionPrompt(InputAction.Action.Toggle);
	}

	/// <summary>
	/// Bitmask of input actions currently prompted on screen, built with InputAction.Set and
	/// cleared with InputAction.Clear.
	/// </summary>
	public int inputActionPromptFlags { get; private set; }
	void SetInputActionPrompt(InputAction.Action a)
	{
		SetInputActionPromptFlags(InputAction.Set(a, inputActionPromptFlags));
	}

	/// <summary>
	/// The equality check means InputActionPromptFlagsUpdated fires only when the mask actually
	/// changes.
	/// </summary>
	void SetInputActionPromptFlags(int promptFlags)
	{
		if (inputActionPromptFlags == promptFlags)
		{
			return;
		}
		inputActionPromptFlags = promptFlags;
		GameEventManager.Instance.FireEvent(GameEvent.InputActionPromptFlagsUpdated, gameObject, null);
	}
	/// <summary>
	/// Fires the update event only when the action's bit was set before.
	/// </summary>
	void ClearInputActionPrompt(InputAction.Action a)
	{
		if (!InputAction.IsSet(a, inputActionPromptFlags))
		{
			return;
		}
		inputActionPromptFlags = InputAction.Clear(a, inputActionPromptFlags);
		GameEventManager.Instance.FireEvent(GameEvent.InputActionPromptFlagsUpdated, gameObject, null);
	}
	/// <summary>
	/// A mask that is already 0 fires no event.
	/// </summary>
	void ClearAllInputActionPrompts()
	{
		if (inputActionPromptFlags == 0)
		{
			return;
		}
		inputActionPromptFlags = 0;
		GameEventManager.Instance.FireEvent(GameEvent.InputActionPromptFlagsUpdated, gameObject, null);
	}

	/// <summary>
	/// Each change fires WaitForControllerInputUpdated; setting the same value again does nothing.
	/// </summary>
	public bool isWaitingForControllerInput { get; private set; }
	void SetWaitingForControllerInput(bool waiting)
	{
		if (waiting == isWaitingForControllerInput)
		{
			return;
		}
		isWaitingForControllerInput = waiting;
		GameEventManager.Instance.FireEvent(GameEvent.WaitForControllerInputUpdated, gameObject, null);
	}

	/// <summary>
	/// Pauses or resumes the game for a tutorial step. LateUpdate releases the pause only for
	/// Horizontal (press or hold) and Jump (press); with any other action the pause lasts until
	/// this is called with false.
	/// </summary>
	public void PauseForTutorial(bool pause, InputAction.Action action = InputAction.Action.None)
	{
		m_tutorialPaused = pause;
		m_tutorialInputAction = action;
		GameObjectSingleton<GamestateManager>.Instance.SetPaused(pause);
        SetWaitingForControllerInput(pause);
	}

	/// <summary>
	/// Undoes ShowCoopPopup: unpauses, fades the popup out, stops waiting for input and clears the
	/// Toggle prompt.
	/// </summary>
	public void HideCoopPopup()
	{
		GameObjectSingleton<GamestateManager>.Instance.SetPaused(false);
		m_coopPopup.PlayReverse();
		m_coopPopupIsShowing = false;

		SetWaitingForControllerInput(false);
		ClearInputActionPrompt(InputAction.Action.Toggle);
	}

	public bool IsLoading
	{
		get { return m_loadTimer.IsTiming() || m_loadingPaused; }
	}
	public bool IsPauseMenuShowing
	{
		get { return m_pauseMenuShowing; }
	}

	/// <summary>
	/// Builds a fresh pause menu. It clears m_root's children, instantiates the prefab under the
	/// canvas, pushes it on the UI stack, hides the tooltip and pauses game audio. It returns early
	/// while the static AI flag is set, and opens insights instead when the testing setting asks
	/// for that.
	/// </summary>
	public void ShowPauseMenu()
	{
        if(HackPausedAFewFramesToFixAI)
        {
            return;
        }

		if (BELVONIATestingSettings.ShowInsightsOnPause())
        {
			ShowInsights(true);
			return;
		}

		m_pauseMenuShowing = true;

		// Destroys one child per original child count, always taking index 0.
		int childCount = m_root.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			Transform p1Root = m_root.GetChild(0);
			NGUITools.Destroy(p1Root.gameObject);
		}

		Insight.LoadInsightList();
		
		Transform temp = (Transform)Instantiate(m_pauseMenuPrefab);
		temp.SetParent(m_canvasRoot, false);

		UIPageBehavior pauseMenu = temp.GetComponent<UIPageBehavior>();
		if(pauseMenu == null)
		{
			// A prefab without UIPageBehavior throws rather than push a page the stack cannot
			// drive.
			throw new InvalidOperationException("Pause menu prefab is missing a UIPageBehavior");
		}
		m_uiStack.Push(pauseMenu);
		
		if(m_tooltipIsDisplaying)
			m_tooltip.PlayReverse();

		SetGameAudioPaused(true);
		// SetMenuAudioPaused acts only when passed true, so this call leaves menu audio unchanged.
		SetMenuAudioPaused(false);
	}

	public void SetupLoggedInPlayers()
	{
	}
	
	/// <summary>
	/// The show argument is not read; demo builds hide the players widget, and other builds do
	/// nothing here.
	/// </summary>
	public void ToggleLoggedInPlayers(bool show)
	{
        // This function currently does 2 things. Show the player count on the title page (P31-1942)
        // And showing player names if the title page player count is showing (P31-1087,1911,106,16)
        // Since we are currently removing the title page UI, we removed the player names if the player
        // count is showing, since player count is not currently showing. If this changes the line below should be removed.
		if (MIVIRO.Build.DemoBuild)
		{
			m_players.alpha = 0.0f;
			return;
		}
	}

	/// <summary>
	/// Unpauses and hides the menus, then marks this frame so LateUpdate does not treat the same
	/// Pause press as a request to reopen the menu.
	/// </summary>
	public void Unpause()
	{
		GameObjectSingleton<GamestateManager>.Instance.SetPaused(false);

		HidePauseMenu();
        m_unpausedThisFrame = true;
	}
	
	/// <summary>
	/// Hides every MenuPanel under m_root, fades the background out, restores the tooltip, resumes
	/// game audio and clears both pause flags. It ends with UnloadUnusedAssets and a forced garbage
	/// collection, which makes each call expensive.
	/// </summary>
	public void HidePauseMenu()
	{
        MenuPanel[] panels = m_root.GetComponentsInChildren<MenuPanel>();
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].Hide(true);
        }

		m_insightsShowing = false;

		m_background.PlayReverse();
		
		ToggleLoggedInPlayers(false);
		
		if(m_tooltipIsDisplaying)
			m_tooltip.PlayForward();
			
		SetGameAudioPaused(false);
			
		m_pauseMenuShowing = false;
		m_displayPauseMenu = false;

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	
	private void PulseGlow()
	{
	}

	/// <summary>
	/// Runs each LateUpdate. It first applies the insight, chapter and save-data console triggers,
	/// then decides whether an input should open the insights menu. The input check is skipped on
	/// scenes with index 0 or below and while another overlay holds the screen.
	/// </summary>
	private void InsightTest()
	{
		SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();

		if (m_resetAllInsights.Integer > 0)
		{
			slm.ResetInsights();
			m_resetAllInsights.Set(0);
		}
		if (m_unlockAllInsights.Integer > 0)
		{
			slm.UnlockAllInsights();
			m_unlockAllInsights.Set(0);
		}

		if (m_resetAllChapters.Integer > 0)
		{
			slm.ResetChapters();
			m_resetAllChapters.Set(0);
		}
		if (m_unlockAllChapters.Integer > 0)
		{
			slm.UnlockAllChapters();
			m_unlockAllChapters.Set(0);
		}

		if (m_clearAllSavedData.Integer > 0)
		{
			slm.ResetAllSavedData();
			m_clearAllSavedData.Set(0);
		}

		if (ZoneManager.Instance.CurrentScene <= 0 && ZoneManager.Instance.UpcomingScene <= 0)
		{
			return;
		}

		if (m_pauseMenuShowing || m_coopPopupIsShowing || m_tutorialPaused)
		{
			return;
		}

		InputDevice activeDevice = InputSystem.MasterInputDevice;
		InputDevice inactiveDevice = InputSystem.SecondaryInputDevice;

		// Picks whose input counts. If the game is unpaused, or player 1 paused it, the master
		// device is read; if player 2 paused it, the secondary device is read.
		bool p1 = GameObjectSingleton<GamestateManager>.Instance.Player1Paused || !GameObjectSingleton<GamestateManager>.Instance.IsGamePaused();

        // On the loading screen, Insight or Interact opens insights. In play, opening needs the
        // icon to be showing and then accepts UINextTab or Insight from player 1, or Insight from
        // player 2. A gamestate view request also opens it in both cases.
        if (IsLoading)
		{
			if ((p1 && activeDevice != null && activeDevice.GetActionDown(InputAction.Action.Insight)) ||
				(!p1 && inactiveDevice != null && inactiveDevice.GetActionDown(InputAction.Action.Insight)) ||
				(p1 && activeDevice != null && activeDevice.GetActionDown(InputAction.Action.Interact)) ||
				(!p1 && inactiveDevice != null && inactiveDevice.GetActionDown(InputAction.Action.Interact)) || 

                (GamestateManager.HasInstance() && GamestateManager.Instance.GetAndResetIsViewRequested()))
			{
				ShowInsights(p1);
			}
		}
		else
		{
			if (!m_insightIconShowing)
			{
				return;
			}

			if ((p1 && activeDevice != null && (activeDevice.GetActionDown(InputAction.Action.UINextTab) || activeDevice.GetActionDown(InputAction.Action.Insight))) ||
				(!p1 && inactiveDevice != null && inactiveDevice.GetActionDown(InputAction.Action.Insight)) ||
				(GamestateManager.HasInstance() && GamestateManager.Instance.GetAndResetIsViewRequested()))
			{
				ShowInsights(p1);
			}
		}
	}

	/// <summary>
	/// Opens insights either as a standalone page on a paused loading screen or as the pause menu
	/// switched to its Insights tab during play; both paths pause game audio.
	/// </summary>
	public void ShowInsights(bool p1)
	{
		if (m_insightsShowing)
		{
			return;
		}

		m_insightsShowing = true;
		if (IsLoading)
		{
			// Inside the loading branch, this returns while the load timer is still running, so
			// insights open only after PauseLoading has run.
			if (IsLoading && !m_loadingPaused)
			{
				return;
			}

			if (m_loadingPaused && false == m_allowInsightsOnLoad)
			{
				return;
			}

			// Records which player opened the menu so CheckPauseMenu can match later close
			// requests to that player.
			GameObjectSingleton<GamestateManager>.Instance.Player1Paused = p1;
			if(!m_loadingPaused)
			{
				GameObjectSingleton<GamestateManager>.Instance.SetPaused(true);
			}

			Insight.LoadInsightList();

			Transform temp = (Transform)Instantiate(m_insightsMenuPrefab);
			temp.SetParent(m_canvasRoot, false);

			UIPageBehavior menu = temp.GetComponent<UIPageBehavior>();
			if (menu) { m_uiStack.Push(menu); }
			else
			{
				throw new InvalidOperationException("Cultural insights prefab is missing a UIPageBehavior");
			}

			if (m_creditsMenuInstance != null)
			{
				// Credits stay alive under the insights page but are made invisible;
				// HideInsightMenu restores their alpha.
				m_creditsMenuInstance.GetComponent<UIWidget>().alpha = 0.0f;
			}
		}
		else
		{
			m_pauseMenuShowing = true;
			
			int childCount = m_root.childCount;
			for (int i = 0; i < childCount; ++i)
			{
				Transform p1Root = m_root.GetChild(0);
				NGUITools.Destroy(p1Root.gameObject);
			}

			Insight.LoadInsightList();

			Transform temp = (Transform)Instantiate(m_pauseMenuPrefab);
			temp.SetParent(m_canvasRoot, false);

			UIPageBehavior pauseMenu = temp.GetComponent<UIPageBehavior>();
			if (pauseMenu == null)
			{
				throw new InvalidOperationException("Pause menu prefab is missing a UIPageBehavior");
			}
			m_uiStack.Push(pauseMenu);
			
			// Show insights.
			ToolbarBehavior toolbar = pauseMenu.GetComponentInChildren<ToolbarBehavior>();
			if(toolbar)
			{
				toolbar.SetTabActive(ToolbarTabBehavior.TabType.Insights);
			}
			
			if(m_tooltipIsDisplaying)
            {
				m_tooltip.PlayReverse();
            }

			GameObjectSingleton<GamestateManager>.Instance.SetPaused(true);
		}
		
		SetGameAudioPaused(true);
		SetMenuAudioPaused(false);
	}

	/// <summary>
	/// Clears the insights flag and shows credits again. Audio switches back from menu to game only
	/// if loading is not paused.
	/// </summary>
	public void HideInsightMenu()
	{
		m_insightsShowing = false;

		if (m_creditsMenuInstance != null)
		{
			m_creditsMenuInstance.GetComponent<UIWidget>().alpha = 1.0f;
		}

		if (!m_loadingPaused)
		{
			SetGameAudioPaused(false);
			SetMenuAudioPaused(true);
		}
	}

	/// <summary>
	/// Creates the credits page under its container and returns its MenuPanel, or returns null if
	/// credits are already up. It closes itself through HideCredits when the credits label tween
	/// finishes.
	/// </summary>
	public MenuPanel ShowCredits()
	{
		if (m_creditsShowing)
		{
			return null;
		}

		m_creditsMenuInstance = NGUITools.AddChild(m_creditsContainer.gameObject, m_creditsMenuPrefab.gameObject);

		MenuPanel p1 = m_creditsMenuInstance.GetComponent<MenuPanel>();
		p1.m_insightMenu = true;

		m_creditsShowing = true;

		p1.ResetInitShow();

		UIWidget w = p1.GetComponent<UIWidget>();
		// Full-screen credits anchor three levels up the hierarchy; others anchor to their direct
		// parent.
		AnchorToParent(w, p1.m_fullScreen ? 3 : 1);
		w.ResetAndUpdateAnchors();

		CreditsMenu credits = m_creditsMenuInstance.GetComponent<CreditsMenu>();
		UITweener tween = credits.m_creditsLabel.GetComponent<UITweener>();
		tween.AddOnFinished(HideCredits);

		return p1;
	}

	/// <summary>
	/// Detaches and destroys the credits instance. The field is not reassigned, so later checks
	/// rely on Unity's overloaded null comparison once destruction completes.
	/// </summary>
	public void HideCredits()
	{
		if (m_creditsMenuInstance != null)
		{
			m_creditsMenuInstance.transform.parent = null;
			NGUITools.Destroy(m_creditsMenuInstance.gameObject);
			m_creditsShowing = false;
		}
	}
	/// <summary>
	/// Handles the Android back button when the game is not loading. In the default zone it opens
	/// the pause menu, closes credits, or pops a page and closes the menu once one page or fewer is
	/// left. Elsewhere it closes credits or pops pages, unpausing when the stack empties. With no
	/// pages open it opens the pause menu during play, except in scrimshaw zones.
	/// </summary>
	void Update()
	{
		GamestateManager gamestateManager = Game.AcquireComponent<GamestateManager>();

		// AUGH! Another hack check
		if (BELVONIAAndroidInputSystem.CheckForBackButtonDownGlobal() && gamestateManager != null && !gamestateManager.IsGameLoading())
		{
			if (ZoneManager.Instance.InDefaultZone)
			{
				if (!m_pauseMenuShowing)
				{
					ShowPauseMenu();
					GameObjectSingleton<GamestateManager>.Instance.SetPaused(true);
				}
				else if(m_creditsMenuInstance != null)
				{
					HideCredits();
				}
                else
                {
                    m_uiStack.Pop();
                    if(m_uiStack.Count <= 1)
                    {
                        HidePauseMenu();
                    }
                }
			}
			else if(m_uiStack.Count > 0)
			{
				if(m_uiStack.Peek() is CreditsUIPage)
				{
					HideCredits();
				}
				else
				{
					m_uiStack.Pop();
					if (m_pauseMenuShowing && m_uiStack.Count == 0)
					{
						Unpause();
					}
				}
			}
			// Special case ignore for scrimshaw, bad IUIPage message to P1 and video player freezes
			else if(!ZoneManager.Instance.ActiveZoneObject.IsScrimshaw)
			{
				if(GamestateManager.Instance.GetGamestate() == GamestateManager.Gamestate.Playing)
				{
					ShowPauseMenu();
					GameObjectSingleton<GamestateManager>.Instance.SetPaused(true);
				}
			}
		}
	}

	/// <summary>
	/// Pushes a confirm/deny page whose confirm event quits the application.
	/// </summary>
	public void ShowQuitPopup()
	{
        m_confirmQuitInstance = UnityEngine.Object.Instantiate(m_confirmQuitPagePrefab) as ConfirmDenyUIPage;
        m_confirmQuitInstance.transform.SetParent(m_canvasRoot, false);
        m_confirmQuitInstance.OnConfirmEvent.AddListener(Quit);
        m_uiStack.Push(m_confirmQuitInstance, MIVIRO.UI.UIStack.TransitionType.Intro);
	}

    private void Quit()
    {
        Application.Quit();
    }
	
	/// <summary>
	/// Per-frame driver, and the order of its steps matters. Console triggers run first. A visible
	/// profile-loading screen then returns early and blocks all other input handling. After that
	/// come the popups, tutorial, call-to-action, InsightTest, the timers and the pause toggle,
	/// then closing menus on unpause.
	/// </summary>
	public void LateUpdate()
	{
		if (m_profileLoadStart.Integer > 0)
		{
			ShowProfileLoadingScreen();
			m_profileLoadStart.Set(0);
		}
		if (m_profileLoadEnd.Integer > 0)
		{
			HideProfileLoadingScreen();
			m_profileLoadEnd.Set(0);
		}
		if (m_refreshCurrentMenu.Integer > 0)
		{
			RefreshCurrentMenu();
			m_refreshCurrentMenu.Set(0);
		}

		if (m_forceInsightSubtitlesOn.Integer > 0)
			VideoSettings.ForceInsightSubtitles = true;
		else
			VideoSettings.ForceInsightSubtitles = false;

		if(m_isProfileLoadShowing)
		{
			UpdateProfileLoadingScreen();
			// Restarts the dot timer every m_profileDotTime seconds (0.3 by default) while the
			// profile screen is up.
			if(m_profileDotsTimer.IsRunElapsed(m_profileDotTime))
			{
				UILabel label = m_profileLoading.GetComponentInChildren<UILabel>();
				MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
				string accessingProfile = localization.GetString("Console.AccessingProfile");

				m_profileDotsTimer.StartTiming();
			}

			return;
		}

		InputDevice device1 = InputSystem.MasterInputDevice;
		InputDevice device2 = InputSystem.SecondaryInputDevice;

		if (m_coopPopupIsShowing)
		{
			// Jump, Special, Interact or Toggle from player 2 closes the popup. Toggle from player
			// 1 switches the active player when both players exist, then closes it.
			if( (device2 != null) &&
				(device2.GetActionDown(InputAction.Action.Jump) || device2.GetActionDown(InputAction.Action.Special) || device2.GetActionDown(InputAction.Action.Interact) || device2.GetActionDown(InputAction.Action.Toggle) ) )
			{
				HideCoopPopup();
			}
			else if (device1 != null && device1.GetActionDown(InputAction.Action.Toggle))
			{
				GameObject p1 = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
				GameObject p2 = GameObjectSingleton<GamestateManager>.Instance.GetInactivePlayer();
				if (p1 != null && p2 != null)
				{
					GameObjectSingleton<GamestateManager>.Instance.ToggleActivePlayer(false);
				}

				HideCoopPopup();
			}
		}

		if (m_tutorialPaused)
		{
			switch (m_tutorialInputAction)
			{
				case(InputAction.Action.Horizontal):
					// Horizontal accepts a press or a hold; Jump below needs a fresh press.
					if (device1.GetActionDown(m_tutorialInputAction) || device1.GetActionHeld(m_tutorialInputAction))
					{
						PauseForTutorial(false);
					}
					break;
				case(InputAction.Action.Jump):
					if (device1.GetActionDown(m_tutorialInputAction))
					{
						PauseForTutorial(false);
					}
					break;
			}
		}

		/// Insight Hack.
		if (m_insightCallToActionShowing)
		{
			// Enter or Jump dismisses the call-to-action and restores time to 1; the Insight check
			// below does the same.
			if (InputSystem.GetButtonDown("UI_ENTER") ||
				(device1 != null && device1.GetActionDown(InputAction.Action.Jump)))
			{
				m_insightTooltip.PlayReverse();
				m_insightCallToActionShowing = false;
				Time.timeScale = 1.0f;
			}
			if ((device1 != null && device1.GetActionDown(InputAction.Action.Insight)) ||
                (GamestateManager.HasInstance() && GamestateManager.Instance.GetAndResetIsViewRequested()))
			{
				m_insightTooltip.PlayReverse();
				m_insightCallToActionShowing = false;
				Time.timeScale = 1.0f;
			}
		}
		PulseGlow();
		InsightTest();


		GamestateManager gsm = Game.AcquireComponent<GamestateManager>();
		// When the init delay elapses the timer is only stopped here; nothing else is triggered.
		if (m_delayTimer.IsTiming() && m_delayTimer.IsRunElapsed(m_initDelay))
        {
			m_delayTimer.StopTiming();
        }
		
		// The cinematic skip button hides itself m_cinematicFadeout seconds (2.5 by default) after
		// ShowCinematicSkip.
		if (m_cinematicTimer.IsTiming() && m_cinematicTimer.IsRunElapsed(m_cinematicFadeout))
        {
			HideCinematicSkip();
        }

		bool pauseP1 = (null != device1 ? device1.GetActionDown(InputAction.Action.Pause) : false);
		bool pauseP2 = (null != device2 ? device2.GetActionDown(InputAction.Action.Pause) : false);
		// A Pause press from either device flips the requested menu state and lets CheckPauseMenu
		// apply it. Presses are ignored while the quit dialog exists, in the frame Unpause ran,
		// and in scrimshaw zones.
		if(m_confirmQuitInstance == null && (pauseP1 || pauseP2))
        {
            if (!m_unpausedThisFrame)
            {
                //This probably breaks things if the pause key is bound to something controversial.
                if (!ZoneManager.Instance.ActiveZoneObject.IsScrimshaw)
                {
                    m_displayPauseMenu = !m_displayPauseMenu;
                    CheckPauseMenu(pauseP1);
                }
            }
        }

		// If something else unpaused the game, any pause or insights menu still open is closed
		// here and player input is restored, unless loading is paused.
		if (gsm == null || !gsm.IsGamePaused())
        {
			if (!m_loadingPaused)
			{
				if (m_pauseMenuShowing)
				{
					HidePauseMenu();
					InputSystem.SetPlayerInputIgnoredPaused(false);
					m_pauseMenuShowing = false;
				}

				if (m_insightsShowing)
				{
					HideInsightMenu();
					InputSystem.SetPlayerInputIgnoredPaused(false);
					m_insightsShowing = false;
				}
			}
        }

        // Cleared last, so the flag set by Unpause guards only one pass of the pause handling.
        m_unpausedThisFrame = false;
	}

    /// <summary>
    /// Applies m_displayPauseMenu. An open request during play pauses the game for the given
    /// player. A close request needs the game paused by that same player and UICanPause to be true;
    /// it then asks listeners to approve via PauseMenuCloseRequest, or unpauses at once when a
    /// confirm dialog was active.
    /// </summary>
    public void CheckPauseMenu(bool player1 = true)
    {
        if (m_displayPauseMenu && GamestateManager.Instance.GetGamestate() == GamestateManager.Gamestate.Playing)
        {
            GameObjectSingleton<GamestateManager>.Instance.SetPaused(true, player1);
        }
        else if (!m_displayPauseMenu
                && GamestateManager.Instance.GetGamestate() == GamestateManager.Gamestate.Paused
                && player1 == GamestateManager.Instance.Player1Paused
                && UICanPause)
        {
            if (!s_confirmActive)
            {
                GameEventManager.Instance.FireEvent(GameEvent.PauseMenuCloseRequest, gameObject, new GameEventArgs());
            }
            else
            {
                s_confirmActive = false;
                GameObjectSingleton<GamestateManager>.Instance.SetPaused(false);
            }
        }
    }
    /// <summary>
    /// Answers the close request. A required confirmation opens the panel's confirm dialog with the
    /// configured prefab and texts; otherwise the game unpauses and the confirm flag clears.
    /// </summary>
    private void OnPauseCloseApproved(GameEvent gameEvent, GameObject sender, GameEventArgs args)
    {
        PauseRequestArgs pra = args as PauseRequestArgs;
        if (args == null) return;

        if (pra.m_confirmRequired)
        {
            pra.m_panel.Confirm(m_confirmPrefab, m_confirmText, m_confirmText2);
        }
        else
        {
            GameObjectSingleton<GamestateManager>.Instance.SetPaused(false);
            s_confirmActive = false;
        }
    }

	/// <summary>
	/// Shows the hard or soft save icon, restarts its fade and spins it 0 to 180 degrees in a loop.
	/// Nothing happens in capture mode or when no icon is assigned.
	/// </summary>
	public void OnSave(bool hard)
	{
		if (m_savingIcon != null && !GamestateManager.Instance.CaptureMode)
		{
		   	m_savingIcon.mainTexture = hard ? m_hardSaveIcon : m_softSaveIcon;

			if(m_savingIcon == null)
			{
				return;
			}

			TweenAlpha tween = m_savingIcon.GetComponent<TweenAlpha>();
			if(tween != null)
			{
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		
			TweenRotation tweenr = m_savingIcon.GetComponent<TweenRotation>();
			if(tweenr != null)
			{
				tweenr.style = UITweener.Style.Loop;
				tweenr.ResetToBeginning();
				tweenr.PlayForward();
				tweenr.to = new Vector3(0.0f, 0.0f, 180.0f);
				tweenr.from = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Localizes the device-init text for gamepad or keyboard and fades it with the shared
	/// background. Hiding keeps the background while the game is paused, since the pause menu uses
	/// it too.
	/// </summary>
	public void DisplayInputInit(bool show, bool showBackground = true)
	{
		if(m_showDeviceInit != null)
	    {
	        UILabel text = m_showDeviceInit.GetComponentInChildren<UILabel>();
	        SetFont(text);
            bool gamepad = InputSystem.IsGamepadConnected();
            PlatformUtils.PlatformLocalize(text, gamepad);

	        TweenAlpha backalpha = m_showDeviceInit.GetComponent<TweenAlpha>();
	        TweenAlpha alpha = m_background.GetComponent<TweenAlpha>();
	        if(show)
	        {
	            alpha.PlayForward();
	            backalpha.PlayForward();
	        }
	        else
	        {
	            backalpha.PlayReverse();
				if(!GamestateManager.Instance.IsGamePaused())
					alpha.PlayReverse();
	        }
	    }
	}

	/// <summary>
	/// Demo builds and already-open menu panels only mark input init as done. Showing starts the
	/// delay timer; the delay value is updated even if the timer is already running. Hiding stops
	/// the timer, hides the prompt and marks init done.
	/// </summary>
	public void ShowInputInitalization(bool show, float delay = 0)
	{
		if(MIVIRO.Build.DemoBuild)
		{
			// Never show this crap in the demo build,
			// cause we ain't got no Sign-in UI!
			m_inputInit = true;
			return;
		}

        if(show)
	    {
			if(MenuPanel.IsShowingAnyPanel())
			{
				m_inputInit = true;
				return;
			}

			m_initDelay = delay;
			if (!m_delayTimer.IsTiming())
			{
				m_delayTimer.StartTiming();
			}
	    }
	    else
	    {
	        m_delayTimer.StopTiming();
	        DisplayInputInit(false);
	        m_inputInit = true;
	    }
	}

	public void ToggleLoadScreen(bool show, int levelToLoad = -1, string insightId = "")
	{
        // Every UI page is popped first, on both the show and hide paths.
        m_uiStack.PopAll();

		if (show)
		{
			// Show does nothing more unless levelToLoad is 0 or greater; the default of -1 only
			// pops the pages.
			bool updateTip = levelToLoad > -1;

			// We want to show the loading screen.
			if (updateTip)
			{
				// Set the timer to run for a fixed amount of time.
				m_loadDotsTimer.StartTiming();
				m_loadTimer.StartTiming();

				// Clearing the localize key as well as the text keeps UILocalize from writing the
				// old subtitle back.
				UILocalize localize = m_subtitle.GetComponent<UILocalize>();
				if (localize != null)
				{
					localize.key = string.Empty;
				}
				m_subtitle.text = string.Empty;

				m_loadingScreen.gameObject.SetActive(true);

				TweenAlpha alpha = m_loadingScreen.GetComponent<TweenAlpha>();
				alpha.PlayForward();
				
				SetLoadingQuote(levelToLoad);

				LoadingUIPage loadingMenu = UnityEngine.Object.Instantiate(m_loadingUIPagePrefab) as LoadingUIPage;
				loadingMenu.transform.SetParent(m_canvasRoot, false);
				m_uiStack.Push(loadingMenu);

				// Player input stays ignored until the load screen is hidden or a later step
				// re-enables it.
				InputSystem.SetPlayerInputIgnoredPaused(true);
				m_loadScreenDisplayed = true;
			}
		}
		else
		{
			// We wish to hide the loading screen.
			TweenAlpha alpha = m_loadingScreen.GetComponent<TweenAlpha>();
			alpha.PlayReverse();
			InputSystem.SetPlayerInputIgnoredPaused(false);
			m_loadScreenDisplayed = false;
		}
	}

	public bool LoadScreenDisplayed 
	{
		get { return m_loadScreenDisplayed; }
	}

	/// <summary>
	/// Returns a localization key, not display text: the controller key when an external game
	/// controller is used, otherwise the touch key.
	/// </summary>
	string loadingContinueKey
	{
		get
		{
			return VirtualGamepadInputSystem.isUsingExternalGameController ? m_loadingTextController : m_loadingTextTouch;
		}
	}

	/// <summary>
	/// Runs when a scene finishes loading. It unpauses the game state but freezes scaled time,
	/// ignores player input, closes menus and stops the load timers, so IsLoading stays true only
	/// through m_loadingPaused. It then unlocks the first level's insight whose index matches
	/// zoneLoading, or, when zoneLoading is 0 or below, the one matching the active zone ID.
	/// </summary>
	private void PauseLoading(int zoneLoading)
	{
		GameObjectSingleton<GamestateManager>.Instance.SetPaused(false);

		InputSystem.SetPlayerInputIgnoredPaused(true);
		m_loadingPaused = true;

		HidePauseMenu();
		m_pauseMenuShowing = false;
		MenuPanel.ClearMenuStack();

		Time.timeScale = 0.0f;

		m_loadTimer.StopTiming();
		m_loadDotsTimer.StopTiming();

		if(MIVIRO.Build.DemoBuild)
		{
			// Don't allow Insights on load during the demo! Shouldn't be able to unlock the insights,
			// And also they rely on Steam, which we can't get into in the demo yet.
			m_allowInsightsOnLoad = false;
		}
		else
		{
			m_allowInsightsOnLoad = true;

			GameEventManager.Instance.FireEvent(GameEvent.WaitForPlayerInput, gameObject);
		}
		

		ZoneManager zm = Game.Acquire<ZoneManager>();
		List<ZoneManager.SceneEntry> levels = zm.Levels;
		
		string insightId = string.Empty;
		// With no match, insightId stays empty and is passed to InsightUnlocked as it is.
		for (int i = 0; i < levels.Count; ++i)
		{
			ZoneManager.SceneEntry entry = levels[i];

			if (zoneLoading > 0)
			{
				if (entry.m_index == zoneLoading)
				{
					insightId = entry.m_insightId;
					break;
				}
			}
			else if (zm.ActiveZoneObject != null && entry.id == zm.ActiveZoneObject.ZoneID)
			{
				insightId = entry.m_insightId;
				break;
			}

		}
		
		SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
		slm.InsightUnlocked(insightId, true, false);
	}
	
	public void UpdateInsightsViewed()
	{
	}

	/// <summary>
	/// Fills the loading screen for the level whose m_index equals levelToLoad. An index of 0 or
	/// below, or no match, returns and leaves the previous content. Levels without an insight, and
	/// all demo builds, get the quote-only layout; the others get the quote, caption and insight
	/// thumbnail.
	/// </summary>
	private void SetLoadingQuote(int levelToLoad)
	{
		SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
		if (slm == null)
		{
			return;
		}

		// A fixed insight id is unlocked before the level lookup, even when no level matches
		// afterwards.
		slm.InsightUnlocked("2", false, true);
		UpdateInsightsViewed();

		ZoneManager.SceneEntry sceneEntry = null;
		List<ZoneManager.SceneEntry> levels = ZoneManager.Instance.Levels;
		for (int i = 0; i < levels.Count; ++i)
		{
			ZoneManager.SceneEntry entry = levels[i];
			if (levelToLoad > 0 && entry.m_index == levelToLoad)
			{
				sceneEntry = entry;
				break;
			}
		}

		if (sceneEntry == null)
		{
			return;
		}

		if (string.IsNullOrEmpty(sceneEntry.m_insightId) || MIVIRO.Build.DemoBuild)
		{
			m_loadingInsight.alpha = 0.0f;
			m_loadingNoInsight.alpha = 1.0f;

			LocalizeUpperCase quote = m_loadingQuoteNoInsight.GetComponent<LocalizeUpperCase>();
			quote.Localize(sceneEntry.m_loadingKey, string.Empty);

			LocalizeUpperCase attr = m_loadingAttr.GetComponent<LocalizeUpperCase>();
			attr.Localize(sceneEntry.m_attrKey, string.Empty);
		}
		else
		{
			m_loadingInsight.alpha = 1.0f;
			m_loadingNoInsight.alpha = 0.0f;

			LocalizeUpperCase quote = m_loadingQuoteInsight.GetComponent<LocalizeUpperCase>();
			quote.Localize(sceneEntry.m_loadingKey, string.Empty);

			LocalizeUpperCase caption = m_loadingCaption.GetComponent<LocalizeUpperCase>();
			caption.Localize(sceneEntry.m_attrKey, string.Empty);

			Insight.InsightEntry ie = slm.GetInsight(sceneEntry.m_insightId);
			// An unknown insight id leaves the previous thumbnail and image visibility unchanged.
			if (ie != null)
			{
				string image = "Thumbnails/" + ie.m_thumbnail + "_Unlocked_Thumbnail";
				Texture thumbnail = Resources.Load(image) as Texture;
				m_loadingImage.mainTexture = thumbnail;
				m_loadingImage.gameObject.SetActive(true);
			}
		}
	}

	#region Event Handlers
	void OnSceneLoadCommence(GameEvent gameEvent, GameObject sender, GameEventArgs args)
	{
		// A direct cast, so args that are not a ZoneEventArgs throw InvalidCastException.
		ZoneEventArgs zea = (ZoneEventArgs)args;
		ToggleLoadScreen(true, zea.ZoneID);

		DialogManager dialogManager = Game.Acquire<DialogManager>();
		dialogManager.Stop();

		// Stopping all coroutines first keeps earlier audio fades from running against the new
		// ones.
		StopAllCoroutines();
		StartCoroutine(MIVIRO.AudioControllerUtility.FadeDuckingRoutine("Master/Game", 1.0f, 1.0f));
		StartCoroutine(MIVIRO.AudioControllerUtility.FadeDuckingRoutine("Master/Title", 1.0f, 1.0f));
	}

	void OnSceneLoadProgress(GameEvent gameEvent, GameObject sender, GameEventArgs args)
	{
	}

	/// <summary>
	/// Freezes on the loaded scene through PauseLoading before the game's validity check runs.
	/// </summary>
	void OnSceneLoadComplete(GameEvent gameEvent, GameObject sender, GameEventArgs args)
	{
		ZoneEventArgs zea = (ZoneEventArgs)args;
		PauseLoading(zea.ZoneID);

		Game.CheckValidGame();
	}

	/// <summary>
	/// Opens the pause menu only when no other overlay or tutorial pause is active and input init
	/// is done.
	/// </summary>
	void OnGamePaused(GameEvent gameEvent, GameObject sender, GameEventArgs args)
	{
		if (m_insightsShowing || m_pauseMenuShowing || m_insightsShowing || m_coopPopupIsShowing || m_tutorialPaused || !m_inputInit)
		{
			return;
		}

		ShowPauseMenu();
	}

    /// <summary>
    /// Pushes the social-login prompt page onto the UI stack with the intro transition.
    /// </summary>
    void OnPromptSocialLogin(GameEvent gameEvent, GameObject sender, GameEventArgs args)
    {
        ErrorUIPage prompt = UnityEngine.Object.Instantiate(m_promptSocialLoginPagePrefab) as ErrorUIPage;
        prompt.transform.SetParent(m_canvasRoot, false);
        m_uiStack.Push(prompt, MIVIRO.UI.UIStack.TransitionType.Intro);
    }

    void OnDeviceBatteryLow(GameEvent gameEvent, GameObject sender, GameEventArgs args)
    {
        GameObjectSingleton<GamestateManager>.Instance.SetPaused(true);
    }

	/// <summary>
	/// Ends the load. It clears loading pause, restores time, closes credits and the loading
	/// screen, and reverses the audio fades, using 0.0 where commence used 1.0. If
	/// ForceUserToMainMenu deferred a request, it loads build index 1.
	/// </summary>
	void OnZoneReady(GameEvent gameEvent, GameObject sender, GameEventArgs args)
    {
		m_loadingPaused = false;
     	Time.timeScale = 1.0f;
     	
     	HideCredits();
     	
     	ToggleLoadScreen(false);

		StopAllCoroutines();
		StartCoroutine(MIVIRO.AudioControllerUtility.FadeDuckingRoutine("Master/Game", 0.0f, 1.0f));
		StartCoroutine(MIVIRO.AudioControllerUtility.FadeDuckingRoutine("Master/Title", 0.0f, 1.0f));
     	
		if (m_loadRequestCanceled)
		{
			m_loadRequestCanceled = false;
			Application.LoadLevel(1);
		}
    }
    #endregion

    #region Misc
	bool m_loadingPaused = false;
	bool m_loadRequestCanceled = false;

	bool m_unpausedThisFrame = false;

	/// <summary>
	/// Static, so it is shared by all instances for the life of the process.
	/// </summary>
	static bool m_defaultLanguageSettingsLoaded = false;

	#region Insight Gallery
	
	public UITexture m_simpleBlack = null;
	
	
	/// <summary>
	/// Both properties report m_insightComponentsHidden, which HideInsightComponents sets and
	/// ShowInsightComponents clears.
	/// </summary>
	public bool InsightPlaying
	{
		get { return m_insightComponentsHidden; }
	}
	
	public bool InsightsShowing
	{
		get { return m_insightComponentsHidden; }
	}

	#region PerformanceHandling
	private bool m_performanceWarning = false;
	public bool PerformanceWarning
	{
		get { return m_performanceWarning; }
		set { m_performanceWarning = value; }
	}

    public static float TopRelativeAnchor
    {
        get { return 0.9f; }
    }
    public static float StandardDimValue
    {
        get { return 0.85f; }
    }
    public static float ExtraDimValue
    {
        get { return 0.975f; }
    }

    public Transform CanvasRoot
    {
        get { return m_canvasRoot; }
    }
	#endregion

	public Texture m_softSaveIcon;
	public Texture m_hardSaveIcon;

    public UIWidget m_profileLoading = null;

    public AnimationCurve m_sliderToMouseSensitivity;
    #endregion

	bool m_tutorialPaused = false;
	InputAction.Action m_tutorialInputAction;

    /// <summary>
    /// False while any overlay is active: hidden insight components, co-op popup, tutorial pause,
    /// an error dialog, the insight call-to-action or profile loading.
    /// </summary>
    public bool UICanPause
    {
        get { return !m_insightComponentsHidden && !m_coopPopupIsShowing && !m_tutorialPaused && !ErrorHandler.IsShowing && !m_insightCallToActionShowing && !m_isProfileLoadShowing; }
    }
    /// <summary>
    /// Shows the skip button and starts the timer that LateUpdate uses to hide it after
    /// m_cinematicFadeout seconds.
    /// </summary>
    public void ShowCinematicSkip()
    {
        m_cinematicSkipButton.Show();
        m_cinematicTimer.StartTiming();
    }

    public void HideCinematicSkip()
    {
        m_cinematicSkipButton.Hide();
        m_cinematicTimer.StopTiming();
    }
    /// <summary>
    /// The button counts as showing only while its timer runs and neither the pause menu nor
    /// insights is open.
    /// </summary>
    public bool IsShowingCinematicSkip()
    {
        return m_cinematicTimer.IsTiming() && !m_pauseMenuShowing && !m_insightsShowing;
    }

	/// <summary>
	/// Returns true when the caller may go to the menu now. During a scene load, or while loading
	/// is paused, it returns false and flags the request so OnZoneReady loads build index 1
	/// afterwards.
	/// </summary>
	public bool ForceUserToMainMenu()
	{
		if (ZoneManager.Instance.UpcomingScene > 0 || m_loadingPaused)
		{
			m_loadRequestCanceled = true;
			return false;
		}
		return true;
	}

    #region Profile Handling

    /// <summary>
    /// Idempotent: a second call while the screen is visible does nothing. Fades the screen in,
    /// starts the dot timer and ignores player input.
    /// </summary>
    public void ShowProfileLoadingScreen()
    {
		if (m_isProfileLoadShowing)
		{
			return;
		}

        ((UnityEngine.Component)m_profileLoading).GetComponent<TweenAlpha>().PlayForward();
        m_profileDotsTimer.StartTiming();
        m_isProfileLoadShowing = true;
		InputSystem.SetPlayerInputIgnoredPaused(true);
    }

	/// <summary>
	/// Called from LateUpdate while the screen is visible. It does nothing until a hide has been
	/// requested and m_hideProfileLoadingTime has passed; then it fades out, and it restores player
	/// input only if the game isn't paused.
	/// </summary>
	public void UpdateProfileLoadingScreen()
	{
		if (!m_hideProfileLoadingTimer.IsTiming() ||
			!m_hideProfileLoadingTimer.HasElapsed(m_hideProfileLoadingTime))
		{
			return;
		}

		m_hideProfileLoadingTimer.StopTiming();
		((UnityEngine.Component)m_profileLoading).GetComponent<TweenAlpha>().PlayReverse();
		m_profileDotsTimer.StopTiming();
		m_isProfileLoadShowing = false;

		if (!GameObjectSingleton<GamestateManager>.Instance.IsGamePaused())
		{
			InputSystem.SetPlayerInputIgnoredPaused(false);
		}
	}

    /// <summary>
    /// Only starts the hide timer; the screen actually closes in UpdateProfileLoadingScreen.
    /// </summary>
    public void HideProfileLoadingScreen()
    {
		m_hideProfileLoadingTimer.StartTiming();
    }

    TimerReal m_hideProfileLoadingTimer = new TimerReal();
	float m_hideProfileLoadingTime = 1.0f; // this value is so we can show a loading icon for a minimum amount of time.

    Timer m_profileDotsTimer = new Timer();
    float m_profileDotTime = 0.3f;
    int m_profileDotsCount = 1;

	bool m_isProfileLoadShowing = false;

    public bool IsAccessingProfile
    {
        get { return m_isProfileLoadShowing; }
    }
    #endregion

    #region Aux Functions
	public void RefreshCurrentMenu()
	{
		MenuPanel.RefreshCurrentMenu();
	}

	public bool UseAltControlMapping()
	{
		return m_useAltControls.Integer > 0;
	}

	/// <summary>
	/// Pauses or resumes the Master/Game audio category.
	/// </summary>
	static void SetGameAudioPaused(bool pause)
	{
        if(pause)
        {
	        AudioController.PauseCategory("Master/Game");
        }
        else
        {
	        AudioController.UnpauseCategory("Master/Game");
        }
	}
	
	/// <summary>
	/// Stops the Master/Menu category when passed true; false does nothing.
	/// </summary>
	static void SetMenuAudioPaused(bool pause)
	{
		if(pause)
			AudioController.StopCategory("Master/Menu");
	}
	
	bool m_insightComponentsHidden = false;
	bool m_insightCallToActionShowing = false;
	bool m_displayPauseMenu = false;


	/// <summary>
	/// Blacks out the screen with the plain black texture, hides the tooltip after saving its
	/// alpha, clears both subtitle labels and hides the loading screen.
	/// </summary>
	public void HideInsightComponents()
	{
		m_simpleBlack.alpha = 1.0f;
		m_insightComponentsHidden = true;
		m_tooltipAlpha = m_tooltip.GetComponent<UIWidget>().alpha;
		m_tooltip.GetComponent<UIWidget>().alpha = 0.0f;
		m_subtitle.text = string.Empty;
        var dialog = Game.Acquire<DialogManager>();
        if (dialog.SubtitleLabel != null)
        {
            dialog.SubtitleLabel.text = string.Empty;
        }
		m_loadingScreen.alpha = 0.0f;
	}
	
	/// <summary>
	/// Reverses HideInsightComponents. It fades the black texture, restores the tooltip alpha and
	/// shows the loading screen again only while loading is paused.
	/// </summary>
	public void ShowInsightComponents()
	{
		m_insightComponentsHidden = false;
		m_simpleBlack.GetComponent<TweenAlpha>().ResetToBeginning();
		m_simpleBlack.GetComponent<TweenAlpha>().PlayForward();
		
		m_tooltip.GetComponent<UIWidget>().alpha = m_tooltipAlpha;
		m_subtitle.text = string.Empty;
        var dialog = Game.Acquire<DialogManager>();
        if (dialog.SubtitleLabel != null)
        {
            dialog.SubtitleLabel.text = string.Empty;
        }

		
		if (m_loadingPaused)
		{
			m_loadingScreen.alpha = 1.0f;
		}

        UpdateInsightsViewed();
	}
	
	/// <summary>
	/// Assigns a font from UIManager's preloaded set. A label without FontSettings gets the large
	/// bitmap font. Otherwise the settings choose between bitmap (large, small or subtitle) and
	/// TrueType (subtitle or UI), and the other font slot is cleared.
	/// </summary>
	public static void SetFont(UILabel l)
	{
		UIManager manager = Game.AcquireComponent<UIManager>();
		FontSettings settings = l.GetComponent<FontSettings>();
		
        if(settings == null)
        {
			// Just fine.
			l.bitmapFont = manager.m_fontUILarge;
			return;
        }

		if(!settings.m_truetype)
		{
			l.trueTypeFont = null;

			if (settings.m_type == FontSettings.FontType.UILarge)
			{
				l.bitmapFont = manager.m_fontUILarge;
			}
			else
            {
                if (settings.m_type == FontSettings.FontType.UISmall)
                {
                    l.bitmapFont = manager.m_fontUISmall;
                }
                else
                {
                    l.bitmapFont = manager.m_fontSubtitle;
                }
            }
		}
		else
		{
			l.bitmapFont = null;
			// TrueType labels get a horizontal spacing of 1.
			l.spacingX = 1;

            if (settings.m_type == FontSettings.FontType.Subtitle)
            {
                l.trueTypeFont = manager.m_fontTtfSubtitle;
            }
            else
            {
                l.trueTypeFont = manager.m_fontTtfUI;
            }
		}
	}

	public void LocalizeLabels()
	{
        UILabel[] labels = transform.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; ++i)
        {
            PlatformUtils.PlatformLocalize(labels[i], false);
        }
	}
	
	/// <summary>
	/// Adds a video player under m_root, stretches it over its parent and starts the insight's
	/// movie on it; ShowPauseMenu later destroys all of m_root's children, this player included.
	/// </summary>
	public void PlayVideo(Insight insight)
	{
		UnityEngine.GameObject o = NGUITools.AddChild(m_root.gameObject, m_inightVideo.gameObject);
		UIWidget video = o.GetComponent<UIWidget>();
		AnchorToParent(video);
		
		m_currVideo = o.GetComponent<VideoPlayback>();
		insight.StartMovie(m_currVideo);
	}
	
	/// <summary>
	/// Walks upTree parents up from the widget, anchors to that transform and sets relative anchors
	/// 0 and 1 so the widget fills it. For example, upTree 3 anchors to the great-grandparent. The
	/// widget needs at least upTree ancestors.
	/// </summary>
	public static void AnchorToParent(UIWidget w, int upTree = 1)
	{
		Transform result = w.transform;
		for (int i = 0; i < upTree; ++i)
		{
			result = result.parent;
		}
		
		w.SetAnchor(result);
		w.leftAnchor.relative = 0.0f;
		w.rightAnchor.relative = 1.0f;
		w.bottomAnchor.relative = 0.0f;
		w.topAnchor.relative = 1.0f;
	}
	
	
	public void ShowTooltip(string tooltip, InputDevice device, string buttonC = "", string buttonL = "", string buttonR = "", bool and = true)
	{

		if (GamestateManager.Instance.CaptureMode)
		{
			return;
		}
		
		if(m_tooltip == null)
			return;
			
		if(m_tooltipTextMouseKey == null || m_tooltipTextGamepad == null)
			return;
			
        // True only for mouse and keyboard; any other device, or a null device, takes the gamepad
        // path.
        bool mouseOrGamepad = (device != null && device is MouseAndKeyboardInputDevice);

	
        //Remainder are special strings (SUPA HACKS!)
        if (mouseOrGamepad)
        {
            // A center button wins. Otherwise both left and right buttons show with "&" or "/"
            // between them depending on and. With neither, no button glyphs are shown.
            if (buttonC.Length > 0)
            {
				m_tooltipBtnL.gameObject.SetActive(false);
				m_tooltipBtnR.gameObject.SetActive(false);
				m_tooltipBtnC.gameObject.SetActive(true);
				
				m_tooltipBtnLText.gameObject.SetActive(false);
				m_tooltipBtnRText.gameObject.SetActive(false);
				m_tooltipBtnCText.gameObject.SetActive(true);

				m_tooltipBtnCText.text = buttonC;
            }
            else if (buttonL.Length > 0 && buttonR.Length > 0)
            {
				m_tooltipBtnL.gameObject.SetActive(true);
				m_tooltipBtnR.gameObject.SetActive(true);
				m_tooltipBtnC.gameObject.SetActive(false);
				
				m_tooltipBtnLText.gameObject.SetActive(true);
				m_tooltipBtnRText.gameObject.SetActive(true);
				m_tooltipBtnCText.gameObject.SetActive(true);

				m_tooltipBtnLText.text = buttonL;
				m_tooltipBtnRText.text = buttonR;
				m_tooltipBtnCText.text = (and ? "&" : "/");
            }
            else
            {
				m_tooltipBtnL.gameObject.SetActive(false);
				m_tooltipBtnR.gameObject.SetActive(false);
				m_tooltipBtnC.gameObject.SetActive(false);
				
				m_tooltipBtnLText.gameObject.SetActive(false);
				m_tooltipBtnRText.gameObject.SetActive(false);
				m_tooltipBtnCText.gameObject.SetActive(false);
            }
        }
        else
        {
			m_tooltipBtnL.gameObject.SetActive(false);
			m_tooltipBtnR.gameObject.SetActive(false);
			m_tooltipBtnC.gameObject.SetActive(false);
			
			m_tooltipBtnLText.gameObject.SetActive(false);
			m_tooltipBtnRText.gameObject.SetActive(false);
			m_tooltipBtnCText.gameObject.SetActive(false);
        }
		// Only one of the two text labels is active, chosen by device type.
		m_tooltipTextMouseKey.text = tooltip;
		m_tooltipTextMouseKey.gameObject.SetActive(mouseOrGamepad);
			
		m_tooltipTextGamepad.text = tooltip;
		m_tooltipTextGamepad.gameObject.SetActive(!mouseOrGamepad);
		
		m_tooltip.PlayForward();
		m_tooltipIsDisplaying = true;

		// The prompt mask is rebuilt from the actions named in the tooltip string.
		UpdateInputActionPromptsForTooltip(tooltip);
	}

    public void ForceShowVirtualGamepadDpad()
    {
        GameEventManager.Instance.FireEvent(GameEvent.ForceShowVirtualDpad, gameObject);
    }

    /// <summary>
    /// Enabling rebuilds prompts from the tooltip's actions; disabling clears all prompts.
    /// </summary>
    public void HiliteVirtualGamepadButton(string tooltip, bool enable)
    {
        if (enable)
        {
            UpdateInputActionPromptsForTooltip(tooltip);
        }
        else
        {
            ClearAllInputActionPrompts();
        }
    }

    /// <summary>
    /// An empty tooltip clears all prompts. Otherwise each action PlatformUtils finds in the string
    /// sets its bit, and the event fires only when the new mask differs.
    /// </summary>
    void UpdateInputActionPromptsForTooltip(string tooltip)
	{
		if (string.IsNullOrEmpty(tooltip))
		{
			ClearAllInputActionPrompts();
			return;
		}

		int promptFlags = 0;
		foreach (InputAction.Action a in PlatformUtils.GetInputActions(tooltip))
		{
			promptFlags = InputAction.Set(a, promptFlags);
		}

		if (promptFlags == inputActionPromptFlags)
		{
			return;
		}
		SetInputActionPromptFlags(promptFlags);
	}

	/// <summary>
	/// Fades the tooltip out and clears every input prompt; a missing tooltip widget skips both.
	/// </summary>
	public void HideTooltip()
	{
		if(m_tooltip == null)
			return;

		m_tooltip.PlayReverse();
		m_tooltipIsDisplaying = false;

		ClearAllInputActionPrompts();
	}
	#endregion

	public string m_confirmText;
	public string m_confirmText2;
	public static bool s_confirmActive = false;// bool to tell if the confirm menu is open
	/// <summary>
	/// While true, ShowPauseMenu returns without opening anything.
	/// </summary>
	public static bool HackPausedAFewFramesToFixAI = false;
	public static bool s_pauseClosePending = false;
	public GameObject m_confirmPrefab;
	
	/// <summary>
	/// REGION re-localizes every child label, inactive ones included. FRAMERATE pushes a
	/// title-screen or in-game framerate error. INADEQUATE_PERFORMANCE sets PerformanceWarning.
	/// PLAYERS pauses into the pause menu if needed and then always pushes the
	/// controller-disconnected page.
	/// </summary>
	public void OnSystemNotification(uint notification, uint subnotification, System.EventArgs args)
	{
		switch (notification)
		{
			case (uint)SystemNotification.REGION:
				MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
		
				UILabel[] labels = GetComponentsInChildren<UILabel>(true);
				for (int i = 0; i < labels.Length; ++i)
				{
                    FontSettings font = labels[i].GetComponent<FontSettings>();
					UILocalize localize = labels[i].GetComponent<UILocalize>();
                    PlatformUtils.PlatformLocalize(labels[i], false);
				}
				break;

			case (uint)SystemNotification.FRAMERATE:
				InadequateFramerateArgs ifa = args as InadequateFramerateArgs;
				// On the title screen the measured rate is stored on ErrorHandler before the error
				// is pushed.
				if (ifa.m_title)
				{
					ErrorHandler.Instance.TitleScreenFramerate = ifa.m_rate;
					ErrorHandler.Instance.PushError(ErrorHandler.ErrorDialogType.InadequateTitleFramerate);
				}
				else
				{
					ErrorHandler.Instance.PushError(ErrorHandler.ErrorDialogType.InadequateFramerate);
				}
				break;

			case (uint)SystemNotification.INADEQUATE_PERFORMANCE:
				m_performanceWarning = true;
				break;

          	case (uint)SystemNotification.PLAYERS:
				// AUGH! Another hack check
				GamestateManager gamestateManager2 = Game.AcquireComponent<GamestateManager>();
				// The pause menu opens only if it isn't already open and the game isn't loading;
				// the disconnected page is pushed in every case.
				if (!m_pauseMenuShowing && gamestateManager2 != null && !gamestateManager2.IsGameLoading())
				{
					ShowPauseMenu();
					GameObjectSingleton<GamestateManager>.Instance.SetPaused(true);
				}
                ErrorUIPage login = UnityEngine.Object.Instantiate(m_controllerDisconnectedPagePrefab) as ErrorUIPage;
                login.transform.SetParent(m_canvasRoot, false);
                m_uiStack.Push(login, MIVIRO.UI.UIStack.TransitionType.Intro);
				break;
		}
	}
    #endregion
}
