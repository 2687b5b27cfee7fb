/*
 * Runs a stack of NGUI menu panels. Each MenuPanel lists its items, moves a selection in response
 * to controller, keyboard or touch input, and runs the action tied to the chosen option. Panels
 * push and pop through one static stack shared by every instance: pushing hides the current panel
 * and creates the next as a sibling, and popping destroys the top panel and shows the one below
 * again. Confirmation prompts are extra panels that push their opener and route Ok, Cancel or
 * PopMenu back to it through ProcessConfirm, which applies or reverts settings. Insight videos
 * replace the panel while they play, and closing one records how much was viewed.
 */
using MIVIRO;
using NeverAlone;
using NeverAlone.Mobile;
using System;
using System.Collections.Generic;
using UnityEngine;
using MIVIRO.Input;

/// <summary>
/// A MonoBehaviour whose GameObject must carry a UITweener (Awake hooks its finish event). Hide,
/// Show, OnShowHideTransitionComplete and PushMenu also use a TweenAlpha and a UIWidget without
/// checking for null. SetupMenu and DoReset are virtual hooks for subclasses that build their own
/// items. Settings components on the same GameObject, such as VideoSettings and SoundSettings, are
/// looked up by type and driven from here.
/// </summary>
public class MenuPanel : MonoBehaviour
{
    // If the stack contains a null panel, we clear it out.  Ex. the user
    // opens the pause menu and hits Back to resume, the stack still contains
    // a reference to the now destroyed panel.  (Or could be implemented with
    // a custom stack class.)
    static System.Collections.Generic.Stack<MenuPanel> m_menuStack = new System.Collections.Generic.Stack<MenuPanel>();
    /// <summary>
    /// True from Confirm until ProcessConfirm. While it is set and a prompt exists,
    /// OnMenuItemSelected hands the chosen option to ProcessConfirm instead of running it. Being
    /// static, it tracks one prompt at a time.
    /// </summary>
    static bool m_processConfirm = false;

    public MenuOption[] m_menuOptions;
    public float m_cellHeight;
    public float m_overrideTopAnchor = -1f;

    /// <summary>
    /// Set by Show through SetCurrent(true); nothing in this class sets it back to null.
    /// </summary>
    static MenuPanel m_currentPanel;  // Allows static methods below to reference the current panel.
    /// <summary>
    /// The panel this one pushed most recently. PushMenu sets it, and RefreshCurrentMenu and
    /// CanProfileSignIn read it from the panel at the top of the stack.
    /// </summary>
    public MenuPanel m_onTop;
    public string m_title;
    public string m_titleKey;
    public string m_subtitle;
    public bool isTopPanel
    {
        get { return MenuPanel.IsTopPanel(this); }
    }
    /// <summary>
    /// A reference comparison with the panel that last called Show, so a panel beneath a pushed one
    /// reports false until it is shown again.
    /// </summary>
    public static bool IsTopPanel(MenuPanel p) { return p == m_currentPanel; }
    /// <summary>
    /// True only when the current panel carries a MainMenu component.
    /// </summary>
    public static bool IsInMainMenu() { return m_currentPanel != null && m_currentPanel.GetComponent<MainMenu>() != null; }

    /// <summary>
    /// Option data for each displayed item, index-aligned with m_insightItems when FindMenuItems or
    /// AddMenuItem fills both lists. OnMenuItemSelected and PushMenu read it at m_currButtonIndex.
    /// </summary>
    protected List<MenuOption> m_menuOptionsDisplayed = new List<MenuOption>();
    
    /// <summary>
    /// Container whose children are the menu items. Reset fills it from a child UIGrid when it is
    /// unset, and Init does nothing while it is null.
    /// </summary>
    public UnityEngine.Transform m_menu;
    public UILabel m_menuTitlePrefab;
    public UILabel m_menuSubtitlePrefab;
    public UILabel m_menuTitleInstance;
    public MenuButton m_menuButtonPrefab;

    public MenuSlider m_menuSliderPrefab;
    public MenuList m_menuListPrefab;

    public bool m_fullScreen;
    public bool m_wrap;
    public bool m_ignoreStack;
    
    /// <summary>
    /// -1 means nothing is selected yet. Update then replaces it with m_initialButtonSelection, and
    /// level loads set it back to -1 so the next visit starts from the initial item.
    /// </summary>
    private int m_currButtonIndex = -1;
    protected int m_topButtonLayer = 100;
    protected int m_confirmTopButtonLayer = 50000000;
    /// <summary>
    /// Cleared by Show and Hide, and set again when the show tween finishes or an insight is
    /// destroyed; Update ignores all input while it is false.
    /// </summary>
    private bool m_acceptInput = true;
    /// <summary>
    /// Button last activated through OnMenuItemSelected; CloseInsight stores the viewed amount on
    /// its unlocked insight.
    /// </summary>
    private MenuButton m_selectedButton;
    
    /// <summary>
    /// The single open confirmation prompt, shared by all panels. While it exists, Update on every
    /// other panel returns early; DestroyConfirm clears it.
    /// </summary>
    static GameObject m_confirmInstance;
    /// <summary>
    /// Item whose confirm prefab opened the prompt. On Ok or PopMenu, ProcessConfirm clears that
    /// item's m_confirmActionPrefab, so selecting the item again runs its action directly.
    /// </summary>
    static MenuPanelItem m_confirmWidget;

    /// <summary>
    /// Insight being played, set from LoadInsight until CloseInsight or DestroyInsight. While set,
    /// it stops OnShowHideTransitionComplete from deactivating the faded-out panel.
    /// </summary>
    private Insight m_currInsight;
    private VideoPlayback m_currVideo;

    /// <summary>
    /// Lets Update process input even while the game is not paused.
    /// </summary>
    public bool m_insightMenu;
    /// <summary>
    /// GameObjects of all displayed items in selection order, not only insights; every navigation
    /// index refers to this list.
    /// </summary>
    private List<GameObject> m_insightItems = new List<GameObject>();
    
    private TimerReal m_insightSpammer = new TimerReal();
    public float m_insightSpammerTime = 1.0f;
    public List<BELVONIALocalizeSingleLabel> singleLabels = new List<BELVONIALocalizeSingleLabel>();

    /// <summary>
    /// Started in LoadInsight. CloseInsight drops any non-forced close request until
    /// m_insightStartedCooldownTime has passed, so a cancel in the first second after opening a
    /// video is ignored.
    /// </summary>
    private TimerReal m_insightStartedCooldown = new TimerReal();
    private float m_insightStartedCooldownTime = 1.0f;

    /// <summary>
    /// Scene objects deactivated for a full-screen menu, kept statically so that
    /// ToggleHiddenGameObjects(true) can reactivate the same set.
    /// </summary>
    static private HideOnFullscreenMenu[] m_hiddenComponents;
    
    public delegate void MenuReadyHandler(MenuPanel p);
    /// <summary>
    /// Raised at the end of Init, after SetupMenu and SetFonts, with this panel as the argument.
    /// </summary>
    public MenuReadyHandler MenuReady;

    /// <summary>
    /// Static switch that makes Update on every panel return before reading any input.
    /// </summary>
    public static bool m_blockInputDueToError = false;
    /// <summary>
    /// Chooses between applying and reverting in ApplyOrResetSettings. ProcessConfirm sets it true
    /// only around its call on the Ok path.
    /// </summary>
    private bool m_applyChanges = false;
    /// <summary>
    /// Set by PushMenu when the option that pushed this panel has m_pushedMenuIsPlayer2.
    /// </summary>
    public bool m_isMenuPlayer2 = false;
    
    /// <summary>
    /// Action tied to each option. OnMenuItemSelected switches on it, and values without a case
    /// fall to its default branch. Ok, Cancel and PopMenu also drive ProcessConfirm when picked on
    /// a confirm prompt.
    /// </summary>
    public enum MenuOptionAction
    {
        NewGame,                // New game, the game creates the first slot
        ResumeLastSave,         // Load last save if it exists, otherwise same as NewGame
        ResetFromCheckpoint,
        Resume,
        LoadChapters,
        QuitToMenu,
        QuitAndExit,
        PushMenu,
        PopMenu,
        Ok,
        Cancel,
        Insight,
        ResetToDefault,
        LoadSavedGame,
        ClearSaves,
        LoadChapter,
        ResetInsights,
        UnlockInsights,
        ResetChapters,
        UnlockChapters,
        Nothing,
        DropPlayer2,
        AchievementInsights,
        AchievementChapters,
        TotalPlaytime,
        ShowHelp,
        ShowAchievements,
        ProfileSignIn,
        DeleteCorruptedData,
        ConfirmLanguage,
        ReinitializeControl,
        RebindKey,
        CancelRebind,
        StartGame,
    }
    
    public enum MenuOptionStyle
    {
        Button,
        Slider,
        List,
        ScrollList,
    }
    
    /// <summary>
    /// Serializable, so Unity can store and edit these options in the inspector, for example in a
    /// panel's m_menuOptions array.
    /// </summary>
    [System.Serializable]
    public class MenuOption
    {
        public MenuOptionAction m_type = MenuOptionAction.NewGame;                  // What this button will do when selected
        public MenuOptionStyle m_style = MenuOptionStyle.Button;
        public string m_name;
        public string m_nameKey;
        public string m_subtitle;
        public int m_levelIndex = 0;                                    // The index of the level this button will spawn (NewGame, LoadChapter)
        public MenuPanel m_pushMenu;
        public Insight m_insight;
        public GameObject m_confirmPrefab;
        public string m_confirmText;
        public string m_confirmText2;
        public bool m_ignoreConfirmIfNoSavegameExists;     // !Optimization to avoid an expensive check where possible by providing a bool
        private GameObject m_displayedObject;             // These are purely a display convenience until icons are done
        public MenuList.MenuListAction m_listType;
        public bool m_checkForNewInsights;
        public bool m_hideInScrimshaw;              // This is a temporary fix to avoid 2D/3D scrimshaw issues
        
        public bool m_enableIfSavegameExists;        
        public bool m_isCredits;
        public bool m_hideOnConsole = false;

        public bool m_hideOnPC = false;
        public bool m_hideOnMac = false;

        public bool m_onlyShowIn2PlayerMode = false;
        public bool m_onlyXboxOne = false;
        public bool m_hideOnPS4 = false;

        public bool m_hideOnIOS;
        public bool m_hideOnAndroid;

        public bool m_showOnPerformanceWarning = false;

        public bool m_disabledIfNoPlayer2 = false;

        /// <summary>
        /// When set, PushMenu marks the panel it opens as player 2's menu.
        /// </summary>
        public bool m_pushedMenuIsPlayer2 = false;

        /// <summary>
        /// True when any of m_hideOnConsole, m_hideOnAndroid or m_onlyXboxOne is set; the other
        /// platform flags play no part in the result.
        /// </summary>
        public bool hideOnActivePlatform
        {
            get {
                if (m_hideOnConsole) { return true; } 
                if (m_hideOnAndroid) { return true; }
                if (m_onlyXboxOne) { return true; }
                return false;
            }
        }
    }
    
    /// <summary>
    /// Destroys every child of m_menu and empties both item lists. The loop runs once per child
    /// counted at the start and always takes child 0; NGUI's Destroy detaches that child, which
    /// moves the next one to the front.
    /// </summary>
    protected void ClearMenuItems()
    {
        for(int i = m_menu.transform.childCount; i > 0; i--)
        {
           Transform t = m_menu.transform.GetChild(0);
            if (t != null && t.gameObject != null)
            {
                NGUITools.Destroy(t.gameObject);
            }
        }
        
        m_insightItems.Clear();
        m_menuOptionsDisplayed.Clear();
    }
    
    /// <summary>
    /// Applies the UI manager's font and platform localization to each UILabel under the panel,
    /// including labels of items built in SetupMenu, which is why Init calls this afterwards.
    /// Inactive labels are skipped because GetComponentsInChildren is called without
    /// includeInactive.
    /// </summary>
    protected virtual void SetFonts()
    {
        UILabel[] LabelItem = GetComponentsInChildren<UILabel>();

        foreach (UILabel l in LabelItem)
        {
            UIManager.SetFont(l);
            PlatformUtils.PlatformLocalize(l, false);
        }
    }
    
    /// <summary>
    /// Rebuilds the two parallel item lists from the children of m_menu that carry a MenuPanelItem,
    /// in hierarchy order, taking each option from its item. With reset set to false, the found
    /// items are appended, so entries already listed appear twice.
    /// </summary>
    protected void FindMenuItems(bool reset = true)
    {
        if(reset)
        {
            m_insightItems.Clear();
            m_menuOptionsDisplayed.Clear();
        }
        
        for (int i = 0; i < m_menu.transform.childCount; ++i)
        {
            Transform t = m_menu.GetChild(i);
            if(t == null) continue;
            MenuPanelItem item = t.GetComponent<MenuPanelItem>();
            if(item != null)
            {
                m_insightItems.Add(item.gameObject);
                m_menuOptionsDisplayed.Add(item.option);
            }
        }
    }
    
    // Called only once to set up the menu
    public virtual void SetupMenu(bool top)
    {
        // The base version only indexes the items already under m_menu.
        FindMenuItems();
    }
    
    // Allows resetting without needing to destroy components
    public void Init(bool top = false)
    {
        // Without an item container there is nothing to set up, and MenuReady is not raised.
        if(m_menu == null) return;

        // Order matters: items must exist before SetFonts walks the labels, and MenuReady
        // listeners then see a finished menu.
        SetupMenu(top);
        SetFonts();
        
        if (MenuReady != null)
        {
            MenuReady(this);
        }
 
        // Labels in singleLabels are re-localized as the last step, after the MenuReady handlers.
        RefreshSingleLabels();
    }

    private void RefreshSingleLabels()
    {
        for (int i = 0; i < singleLabels.Count; i++ )
        {
            singleLabels[i].UpdateLocalization();
        }
    }

    public T GetMenuOption<T>(int index)
        where T : Component
    {
        // Throws when index is outside m_insightItems; an item without the component yields null.
        var component = m_insightItems[index].GetComponent<T>();
        
        if (component == null)
        {
            return null;
        }
        
        return component;
    }
    
    public void ResetInitShow()
    {
        // Rebuilds the item lists, runs setup again, then fades in; PushMenu uses this on each
        // newly created panel.
        Reset();
        Init();
        Show();
    }
    
    public void Reset()
    {
        // A panel without an assigned container adopts the transform of the first UIGrid found
        // beneath it; when there is none, the reset stops here.
        if(m_menu == null)
        {
            var grid = GetComponentInChildren<UIGrid>();
            if(grid != null)
            {
                m_menu = grid.transform;
            }

            if(m_menu == null)
            {
                return;
            }
        }
        
        DoReset();
    }

    /// <summary>
    /// Hook for subclasses; the base version re-indexes the items under m_menu.
    /// </summary>
    protected virtual void DoReset()
    {
        if(m_menu == null) 
        {
            return;
        }

        FindMenuItems();
    }

    // A menu will be null in the stack if the user leaves that menu using a hotkey.
    // This can cause menu iteractions to go out of wack.  Check for null stack items.
    public static bool IsMenuStackInvalid()
    {
        // True when the top entry has been destroyed, since Unity's overloaded == makes a
        // destroyed panel compare equal to null.
        return m_menuStack.Count > 0 && m_menuStack.Peek() == null;
    }

    public static void ClearMenuStack()
    {
        m_menuStack.Clear();
    }

    private void Awake()
    {
        // The show fade and the hide fade share this one finish callback.
        EventDelegate.Add(GetComponent<UITweener>().onFinished, OnShowHideTransitionComplete);
    }

    private void Start()
    {
        // Subscribes in Start and unsubscribes in OnDestroy, so every living panel hears pause
        // close requests; OnPauseCloseRequest lets only the top panel answer.
        GameEventManager.Instance.Subscribe(OnPauseCloseRequest, GameEvent.PauseMenuCloseRequest);
    }

    private void OnDestroy()
    {
        GameEventManager.Instance.Unsubscribe(OnPauseCloseRequest, GameEvent.PauseMenuCloseRequest);
    }

    private void OnPauseCloseRequest(GameEvent gameEvent, GameObject sender, GameEventArgs args)
    {
        if (IsTopPanel(this))   // Only show confirm prompt if user has unsaved changes.
        {
            // Without a save game, the close is approved with no prompt.
            bool requestConfirm = false;

            // Check for unsaved changes.
            var slm = Game.AcquireComponent<SaveLoadManager>();
            if (slm != null && slm.HasSaveGame())
            {
                requestConfirm = UnsavedChanges();
            }

            // If menu is notified & passes args.RequestConfirm to UIManager.HidePauseMenu(), then we can return close approved.
            UIManager.s_pauseClosePending = requestConfirm;
            // Approval is fired even when a confirmation is needed; listeners read requestConfirm
            // from the PauseRequestArgs.
            GameEventManager.Instance.FireEvent(GameEvent.PauseMenuCloseApproved, this.gameObject, new PauseRequestArgs(this, requestConfirm));
        }
    }

    /// <summary>
    /// Per-frame input handling. A chain of early returns skips frames in which this panel must not
    /// react. The code then chooses which device to read, lets an open insight video take only
    /// cancel input, and otherwise runs at most one branch per frame, in the order down, up, left,
    /// right, enter, cancel, next page, previous page.
    /// </summary>
    void Update()
    {
        if (m_blockInputDueToError) { return; }
        var gsm = Game.AcquireComponent<GamestateManager>();
        // Menus act only while the game is paused, except panels flagged as insight menus.
        if((gsm == null || !gsm.IsGamePaused()) && !m_insightMenu)
        {
            return;
        }
        // There is nothing to navigate and no panel to go back to.
        if(m_menuOptionsDisplayed.Count == 0 && m_menuStack.Count == 0)
        {
            return;
        }
        var uiManager = Game.AcquireComponent<UIManager>();
        if(uiManager == null)
        {
            return;
        }
        if (uiManager.IsAccessingProfile)
        {
            return;
        }

        if(!m_acceptInput)
        {
            return;
        }

        if(m_confirmInstance != null)
        {
            // Handle confirms for the right menu.  
            MenuPanel mp = m_confirmInstance.GetComponentInChildren<MenuPanel>();
            // While a prompt is open, only the panel found inside it processes input, so the
            // opener beneath stays frozen.
            if (mp != this)
            {
                return;
            }
        }

        // First input frame after a reset or a level load: select the initial item.
        if(m_currButtonIndex < 0)
        {
            m_currButtonIndex = m_initialButtonSelection;
            UpdateButton();
        }
        
        InputDevice master = InputSystem.MasterInputDevice;
        InputDevice secondary = InputSystem.SecondaryInputDevice;

        // Player1Paused chooses the device that drives the menu: the master device when player 1
        // paused, the secondary one otherwise. mouseAndKeyboard is taken from this first choice
        // and is not recomputed if the checks below switch to the master device.
        bool singlePlayerMenu = GameObjectSingleton<GamestateManager>.Instance.Player1Paused;
        InputDevice singleDevice = (singlePlayerMenu) ? master : secondary;
        bool mouseAndKeyboard = singleDevice is MouseAndKeyboardInputDevice;

        // A two-player menu falls back to the master device when any of these holds: the session
        // has at most one user, player 2 has a DeviceID or ID of -1, the secondary device is
        // missing or disconnected, or Unity reports at most one joystick name. For example, a
        // second user whose pad reports disconnected makes the master device drive this menu.
        if (!singlePlayerMenu)
        {
            // Detect whether whether there's a sufficient number of inputdevices. Essentially ignore second
            // control if its disconnected in some way


            SessionManager sessionManager = Game.Acquire<SessionManager>();
            if(sessionManager.GetUserCount() <= 1)
            {
                singlePlayerMenu = true;
                // Disconnected
            }
            else
            {
                SessionUser player2 = sessionManager.GetUserAtIndex(1);
                if (player2.DeviceID == -1 || player2.ID == -1)
                {
                    singlePlayerMenu = true;
                    // Disconnected
                }

                if (secondary == null || !secondary.IsConnected())
                {
                    singlePlayerMenu = true;
                    // Disconnected
                }

                // Also lets use unityengine joystick names  directly as, NEVER, KNOWS.
                string[] joys = Input.GetJoystickNames();
                if (joys != null && joys.Length <= 1)
                {
                    singlePlayerMenu = true;
                    // Disconnected
                }
            }
        }
        
        // While an insight video is showing, only cancel, Special on the active device or a
        // pending back request is read, and it closes the video; all other input waits until the
        // video ends.
        if(m_currInsight != null && m_currVideo != null && m_currInsight.IsShowing)
        {
            if(InputSystem.GetButtonDown("CANCEL") || 
                (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.Special)) ||
                (!singlePlayerMenu && secondary != null && secondary.GetActionDown(InputAction.Action.Special)) || 
                (GameObjectSingleton<GamestateManager>.HasInstance() && GameObjectSingleton<GamestateManager>.Instance.GetAndResetIsBackRequested())
            )
            {
                // Close Insight
                CloseInsight();
            }
            
            return;
        }
        
        // Down is the UI_DOWN button, a vertical stick push snapped to -1 (not for mouse and
        // keyboard) or the Down action. Full-screen menus ignore it and move with left and right
        // instead.
        if(InputSystem.GetButtonDown("UI_DOWN")
            || (singlePlayerMenu && master != null && !mouseAndKeyboard && (master.GetActionDown(InputAction.Action.Vertical) 
                && master.GetSnappedActionValue(InputAction.Action.Vertical) == -1)) 
            || (!singlePlayerMenu && secondary != null && !mouseAndKeyboard && (secondary.GetActionDown(InputAction.Action.Vertical) 
                && secondary.GetSnappedActionValue(InputAction.Action.Vertical) == -1)) 
            || (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.Down)) 
            || (!singlePlayerMenu && secondary != null && secondary.GetActionDown(InputAction.Action.Down))
        )
        {
            if(!m_fullScreen)
            {
                IncrementSelection();
            }
        }
        else if(InputSystem.GetButtonDown("UI_UP")
            || (singlePlayerMenu && master != null && !mouseAndKeyboard && (master.GetActionDown(InputAction.Action.Vertical) 
                && master.GetSnappedActionValue(InputAction.Action.Vertical) == 1)) 
            || (!singlePlayerMenu && secondary != null && !mouseAndKeyboard && (secondary.GetActionDown(InputAction.Action.Vertical) 
                && secondary.GetSnappedActionValue(InputAction.Action.Vertical) == 1)) 
            || (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.Up))
            || (!singlePlayerMenu && secondary != null && secondary.GetActionDown(InputAction.Action.Up))
        )
        {
            if(!m_fullScreen)
            {
                DecrementSelection();
            }
        }
        else if(InputSystem.GetButtonDown("UI_LEFT")
            || (singlePlayerMenu && master != null && !mouseAndKeyboard && (master.GetActionDown(InputAction.Action.Horizontal) 
                && master.GetSnappedActionValue(InputAction.Action.Horizontal) == -1)) 
            || (!singlePlayerMenu && secondary != null && !mouseAndKeyboard && (secondary.GetActionDown(InputAction.Action.Horizontal) 
                && secondary.GetSnappedActionValue(InputAction.Action.Horizontal) == -1)) 
            || (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.Left))
            || (!singlePlayerMenu && secondary != null && secondary.GetActionDown(InputAction.Action.Left))
        )
        {
            // In full-screen menus, left and right step the selection; in other menus they adjust
            // the selected slider or list.
            if(m_fullScreen)
            {
                DecrementSelection();
            }
            else
            {
                LeftSelection();
            }
        }
        else if(InputSystem.GetButtonDown("UI_RIGHT")
            || (singlePlayerMenu && master != null && !mouseAndKeyboard && (master.GetActionDown(InputAction.Action.Horizontal) 
                && master.GetSnappedActionValue(InputAction.Action.Horizontal) == 1)) 
            || (!singlePlayerMenu && secondary != null && !mouseAndKeyboard && (secondary.GetActionDown(InputAction.Action.Horizontal) 
                && secondary.GetSnappedActionValue(InputAction.Action.Horizontal) == 1)) 
            || (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.Right))
            || (!singlePlayerMenu && secondary != null && secondary.GetActionDown(InputAction.Action.Right))
        )
        {
            if(m_fullScreen)
            {
                IncrementSelection();
            }
            else
            {
                RightSelection();
            }
        }
        else if(InputSystem.GetButtonDown("UI_ENTER") 
            || (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.Jump)) 
            || (!singlePlayerMenu && secondary != null && secondary.GetActionDown(InputAction.Action.Jump))
        )
        {
            // Enter is the UI_ENTER button or Jump on the active device.
            OnMenuItemSelected();
        }
        else if(InputSystem.GetButtonDown("CANCEL") 
            || (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.Special)) 
            || (!singlePlayerMenu && secondary != null && secondary.GetActionDown(InputAction.Action.Special)) 
            || (GameObjectSingleton<GamestateManager>.HasInstance() && GameObjectSingleton<GamestateManager>.Instance.GetAndResetIsBackRequested())
        )
        {
            // Cancel goes back through the stack when there is a stack; with an empty stack, it
            // closes the pause menu and unpauses the game.
            if(m_menuStack.Count > 0)
            {
                // This is handling the case where this panel has been deleted while its still in the stack
                var mp = m_menuStack.Peek();
                if(mp != null)
                {
                    // A pause menu below cancels any pending drop of player 2 before going back.
                    PauseMenu pm = mp.GetComponent<PauseMenu>();
                    if(pm != null)
                    {
                        pm.CancelDropPlayer2();
                    }
                }

                // Leaving credits shows the logged-in players again.
                if(uiManager.CreditsShowing)
                {
                    uiManager.ToggleLoggedInPlayers(true); 
                }

                // With m_returnIndex set, cancel acts like pressing the first PopMenu option, so
                // that option's confirm prompt and settings handling run; when there is none, item
                // 0 is activated instead. Example: options Volume, Music and Back (PopMenu) give
                // foundIndex 2.
                if (m_returnIndex > 0)
                {
                    int foundIndex=0;
                    for (int i = 0; i < m_menuOptionsDisplayed.Count; i++)
                    {
                        if (m_menuOptionsDisplayed[i].m_type==MenuOptionAction.PopMenu)
                        {
                            foundIndex = i;
                            break;
                        }
                    }

                    m_currButtonIndex = foundIndex;
                    OnMenuItemSelected();
                }
                else
                {
                    PopMenu();
                }
            }
            else
            {
                uiManager.HidePauseMenu();
                gsm.SetPaused(false, true);
            }
        }
        else if (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.NextSpawn))
        {
            // Page flips are read only from the master device, and only in single-player menus.
            if (m_fullScreen)
            {
                //Flip between screen pages
                m_currButtonIndex += 3;
                // Pages are three items wide, and the index clamps instead of wrapping: with 8
                // items, index 6 plus 3 gives 9, which is clamped to 7.
                if (m_currButtonIndex >= m_insightItems.Count)
                {
                    m_currButtonIndex = m_insightItems.Count - 1;
                }
                UpdateButton();
            }
        }
        else if (singlePlayerMenu && master != null && master.GetActionDown(InputAction.Action.PrevSpawn))
        {
            if (m_fullScreen)
            {
                //Flip between screen pages
                m_currButtonIndex -= 3;
                // Clamped at the first item: index 1 minus 3 gives -2, which becomes 0.
                if (m_currButtonIndex < 0)
                {
                    m_currButtonIndex = 0;
                }
                UpdateButton();
            }
        }
    }
    
    private void IncrementSelection()
    {
        if(m_insightItems.Count > 0)
        {
            int currIndex = m_currButtonIndex;
            // Without wrap, the index stops at the last item; with wrap, it returns to 0. With 4
            // items at index 3, wrap gives 0, while no wrap gives 3, which TryShiftSelectionTo
            // treats as no move.
            int nextIndex = m_wrap ? (currIndex + 1) % m_insightItems.Count : Mathf.Min(currIndex + 1, m_insightItems.Count - 1);

            TryShiftSelectionTo(nextIndex);
        }
    }
    
    private void DecrementSelection()
    {
        if(m_insightItems.Count > 0)
        {
            int currIndex = m_currButtonIndex;
            // Wrap-around decrement that stays non-negative even though C#'s % keeps the sign of
            // the left operand. (curr - 1) - (count - 1) equals curr - count, which lies between
            // -count and -1, so the remainder lies between -(count - 1) and 0. With 4 items, index
            // 0 gives 3 + (-4 % 4) = 3, and index 2 gives 3 + (-2) = 1.
            int nextIndex = m_wrap ? (m_insightItems.Count-1) + ((currIndex - 1) - (m_insightItems.Count - 1)) % m_insightItems.Count : 
                Mathf.Max(0, currIndex - 1);

            TryShiftSelectionTo(nextIndex);
        }
    }

    /// <summary>
    /// Moves the selection only to a different, in-range, active item, playing a flip sound in
    /// full-screen menus and a highlight sound otherwise. An inactive target stops the move instead
    /// of being skipped over, so the selection stays where it was.
    /// </summary>
    private void TryShiftSelectionTo(int newIndex)
    {
        if (newIndex == m_currButtonIndex)
            return;

        if (newIndex < 0 || newIndex >= m_insightItems.Count)
            return;

        if (!m_insightItems[newIndex].gameObject.activeSelf)
            return;

        AudioController.Play(m_fullScreen ? "SFX_Menu_Flip" : "SFX_Menu_Highlight");
        m_currButtonIndex = newIndex;
        UpdateButton();
    }

    /// <summary>
    /// Forwards a left press to the selected slider or list through SendMessage; plain buttons
    /// ignore it. m_currButtonIndex must already be a valid index into m_insightItems.
    /// </summary>
    private void LeftSelection()
    {
        // UI_LEFT/RIGHT on a menu slider would change the selection which is not what we want.  Instead we want it to directly move the slider
        GameObject itemToMove = m_insightItems[m_currButtonIndex];
        MenuSlider slider = itemToMove.GetComponent<MenuSlider>();
        MenuList list = itemToMove.GetComponent<MenuList>();
        if(slider != null || list != null)
        {
            itemToMove.SendMessage("LeftSelection");
        }
    }
    
    /// <summary>
    /// Same as LeftSelection, for a right press.
    /// </summary>
    private void RightSelection()
    {
        // UI_LEFT/RIGHT on a menu slider would change the selection which is not what we want.  Instead we want it to directly move the slider
        GameObject itemToMove = m_insightItems[m_currButtonIndex];
        MenuSlider slider = itemToMove.GetComponent<MenuSlider>();
        MenuList list = itemToMove.GetComponent<MenuList>();
        if(slider != null || list != null)
        {
            itemToMove.SendMessage("RightSelection");
        }
    }

    private bool isUsingTouchControls
    {
        get
        {
            // NOTE: If we fail to get the input device we're going to assume we're using it beacuse that is how 
            // it was actually used for over a month in release builds.  
            InputDevice inputInterfaceInputDevice = Game.Acquire<InputSystem>().InputInterface.GetMasterInputDevice();
            if (inputInterfaceInputDevice == null) return true;

            return inputInterfaceInputDevice is VirtualGamepadInputDevice;
        }
    }

    /// <summary>
    /// Applies the current selection: clears hover on every item, clamps an out-of-range index to
    /// 0, hands the item to NGUI as UICamera.selectedObject, and highlights it unless touch
    /// controls are in use.
    /// </summary>
    private void UpdateButton()
    {
        if (m_insightItems == null || m_insightItems.Count == 0 || m_menuOptionsDisplayed.Count == 0)
        { 
            return;
        }
        
        foreach(GameObject go in m_insightItems)
        {
            go.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
        }

        if (m_currButtonIndex < 0 || m_currButtonIndex >= m_insightItems.Count)
        {
            m_currButtonIndex = 0;
        }
        
        GameObject currMenuItem = m_insightItems[m_currButtonIndex];
        if(currMenuItem == null)
        {
            return;
        }
        
        UICamera.selectedObject = currMenuItem;
        if (!isUsingTouchControls)
            currMenuItem.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        
        // Scrolling menus with a UICenterOnChild center on the selection. A ChapterSelectMenu on
        // this panel then receives the selected button's m_menuData, so its items need a
        // MenuButton.
        UICenterOnChild center = m_menu.GetComponentInChildren<UICenterOnChild>();
        if(center != null)
        {
            center.CenterOn(currMenuItem.transform);
            
            ChapterSelectMenu chaptar = GetComponent<ChapterSelectMenu>();
            if (chaptar != null)
            {
                MenuButton mb = currMenuItem.GetComponent<MenuButton>();
                chaptar.UpdateInsight(mb.m_menuData);
            }
        }
    }
    
    
    /// <summary>
    /// Fades out and stops input. With destroy, DestroyMenu runs when the tween finishes; without
    /// it, the panel stays for a later Show, as PushMenu needs. OnShowHideTransitionComplete also
    /// runs when that tween finishes.
    /// </summary>
    public void Hide(bool destroy)
    {
        m_acceptInput = false;
        
        TweenAlpha alpha = GetComponent<TweenAlpha>();
        if(destroy)
        {
            EventDelegate.Add(alpha.onFinished, DestroyMenu);
        }
        alpha.PlayReverse();
        
        // Full-screen panels reactivate the scene objects recorded in m_hiddenComponents.
        if(m_fullScreen)
        {
            ToggleHiddenGameObjects(true);
        }
    }
    
    /// <summary>
    /// Removes the OnMenuItemSelected click listeners from the buttons, drops its own tween
    /// callback so it cannot fire a second time, and unparents the panel before destroying it.
    /// </summary>
    public void DestroyMenu()
    {
        UIButton[] ButtonItem = GetComponentsInChildren<UIButton>();
        
        foreach (UIButton b in ButtonItem)
        {
            EventDelegate.Remove(b.onClick, OnMenuItemSelected);
        }
        
        TweenAlpha alpha = GetComponent<TweenAlpha>();
        if(alpha != null)
        {
            EventDelegate.Remove(alpha.onFinished, DestroyMenu);
        }
        
        transform.parent = null;
        NGUITools.Destroy(gameObject);
    }
    
    private void OnShowHideTransitionComplete()
    {
        // The same tween finishes both showing and hiding. Alpha above one half means a show has
        // ended, and anything else means a hide has ended, unless the panel only faded out behind
        // an insight video (LoadInsight), which it still closes.
        if(this.GetComponent<UIWidget>().alpha > 0.5f)
        {
            AcceptInput(true);
            HackFixClickability();
        }
        else if(m_currInsight == null)
        {
            AcceptInput(false);
            Reset();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs VirtualGamepad's fix on this widget, then puts the panel back under its original parent
    /// while keeping its world position.
    /// </summary>
    private void HackFixClickability()
    {
        Transform startParent = transform.parent;
        VirtualGamepad.HackFixClickability(GetComponent<UIWidget>());
        transform.SetParent(startParent, true);
    }

    /// <summary>
    /// Marks this panel as current and starts the fade-in with input off; input returns when
    /// OnShowHideTransitionComplete sees the finished show.
    /// </summary>
    public void Show()
    {
        AcceptInput(false);
        SetCurrent(true);
        gameObject.SetActive(true);
        GetComponent<UITweener>().PlayForward();
    }
    
    /// <summary>
    /// Selects an item without activating it; an object that is not one of the items changes
    /// nothing.
    /// </summary>
    public void SelectMenuSlider(GameObject menuItem)
    {
        for(int i = 0; i < m_insightItems.Count; ++i)
        {
            if(menuItem == m_insightItems[i])
            {
                m_currButtonIndex = i;
                UpdateButton();
                break;
            }
        }
    }
    
    /// <summary>
    /// Selects the given item and activates it, as if Enter had been pressed.
    /// </summary>
    public void SelectMenuItem(GameObject menuItem)
    {
        for(int i = 0; i < m_insightItems.Count; ++i)
        {
            if(menuItem == m_insightItems[i])
            {
                m_currButtonIndex = i;
                OnMenuItemSelected();
                break;
            }
        }
    }
    
    /// <summary>
    /// Selects the given list item if it isn't already selected and reports whether the item
    /// belongs to this panel, so the Prev and Next variants act only on their own items.
    /// </summary>
    public bool SelectMenuList(GameObject menuItem)
    {
        for(int i = 0; i < m_insightItems.Count; ++i)
        {
            if(menuItem == m_insightItems[i])
            {
                if(m_currButtonIndex != i)
                {
                    m_currButtonIndex = i;
                    UpdateButton();
                }

                return true;
            }
        }

        return false;
    }

    public void SelectMenuListPrev(GameObject menuItem)
    {
        if (SelectMenuList(menuItem))
        {
            LeftSelection();
        }
    }

    public void SelectMenuListNext(GameObject menuItem)
    {
        if (SelectMenuList(menuItem))
        {
            RightSelection();
        }
    }

    /// <summary>
    /// Like SelectMenuSlider, then also sends OnHover true to the item and all its children,
    /// including under touch controls, where UpdateButton skips hover.
    /// </summary>
    public void UpdateActiveMenuItemTo(GameObject menuItem)
    {
        for(int i = 0; i < m_insightItems.Count; ++i)
        {
            if(menuItem == m_insightItems[i])
            {
                m_currButtonIndex = i;
                UpdateButton();
                menuItem.BroadcastMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                break;
            }
        }
    }
    
    /// <summary>
    /// Runs the action of the selected option. The checks go in this order: a valid index and a
    /// non-empty option list; sliders, which act only through left and right; missing managers;
    /// disabled buttons; a confirm prefab, which opens a prompt instead; a prompt awaiting an
    /// answer; lists; and finally the switch on the option type.
    /// </summary>
    private void OnMenuItemSelected()
    {
        if(m_currButtonIndex < 0 || m_currButtonIndex >= m_menu.transform.childCount)
        {
            return;
        }

        if (m_menuOptionsDisplayed.Count == 0)
        {
            return;
        }

        MenuOption mo = m_menuOptionsDisplayed[m_currButtonIndex];
        GameObject go = m_insightItems[m_currButtonIndex];
        MenuButton b = go.GetComponent<MenuButton>();
        MenuList list = go.GetComponent<MenuList>();
        MenuSlider slider = go.GetComponent<MenuSlider>();
        if(slider != null)
        {
            return;
        }
        
        // Recorded before the early returns below, so CloseInsight can later find the button that
        // opened an insight.
        m_selectedButton = b;

        GamestateManager gsm = Game.AcquireComponent<GamestateManager>();
        if(gsm == null)
        {
            return;
        }
        
        UIManager mgr = Game.AcquireComponent<UIManager>();
        if(mgr == null)
        {
            return;
        }

        SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();

        if (b != null)
        {
            if (b.m_disabled)
            {	
                return;
            }
        }
  
        MenuPanelItem mpHolder = go.GetComponent<MenuPanelItem>();
        if (mpHolder != null)
        {
            // Items with a confirm prefab open a prompt instead of acting.
            // m_ignoreConfirmIfNoSavegameExists skips the prompt when no save exists, and a
            // PopMenu item prompts only when UnsavedChanges reports changes.
            if (mpHolder.m_confirmActionPrefab != null)
            {
                // We have already spawned this menu, this is a bug workaround
                if (m_confirmInstance != null)
                {
                    return;
                }

                if (mo.m_ignoreConfirmIfNoSavegameExists && !slm.HasSaveGame())
                {
                
                }
                else
                {
                    if (mo.m_type == MenuOptionAction.PopMenu)
                    {
                        if (UnsavedChanges())
                        {
                            m_confirmWidget = mpHolder;
                            Confirm(mo.m_confirmPrefab, mo.m_confirmText, mo.m_confirmText2);
                            return;
                        }
                    }
                    else
                    {
                        m_confirmWidget = mpHolder;
                        Confirm(mo.m_confirmPrefab, mo.m_confirmText, mo.m_confirmText2);
                        return;
                    }
                }
            }
        }
        
        // Reached on the prompt panel itself, since only that panel reads input while the prompt
        // is open. The chosen Ok, Cancel or PopMenu option goes to ProcessConfirm instead of to
        // the switch below.
        if(m_confirmInstance != null && m_processConfirm)
        {
            ProcessConfirm(mo);
            return;
        }


        // Lists don't do anything when selected.  i.e. If they had a confirmActionPrefab it would be processed before this.  
        // List elements are handled locally.
        if(list != null)
        {
            HandleList(list);
            return;
        }

        // Selecting an option marked for the performance warning clears that warning.
        if (mo.m_showOnPerformanceWarning)
        {
            mgr.PerformanceWarning = false;
        }

        switch(mo.m_type)
        {
        case MenuOptionAction.Resume:
            mgr.Unpause();
            break;                
        case MenuOptionAction.QuitToMenu:
           
            // Demo builds also remove every session user except the master before returning to the
            // menu scene.
            if(Build.DemoBuild)
            {
                var sess = Game.Acquire<SessionManager>();
                if (sess!=null)
                    sess.RemoveAllUsersExceptMaster();
            }
            mgr.Unpause();
            ZoneManager.Instance.LoadScene(1, true, false);
            break;          
        case MenuOptionAction.QuitAndExit:
            mgr.Unpause();
            gsm.EndGameAndQuit();
            break;
        case MenuOptionAction.ResetFromCheckpoint:
            gsm.SetPaused(false, true);
            slm.SoftReset(PlayerResetType.DeathActive, CameraDeathMode.Nothing, CameraDeathEffect.None);
            GameEventManager.Instance.FireEvent(GameEvent.GameRestart);

            // Process VFX slower on restart, to avoid ending immediately.
            GameObjectSingleton<GamestateManager>.Instance.OverideDyingDuration = 0.5f;

            mgr.HideCredits();
            break;
        case MenuOptionAction.ResumeLastSave:
            // HardLoad(1) returning false means no load happened. The menu then starts a new game
            // with the first item whose MenuButton option is NewGame, and logs a warning if there
            // is no such item.
            if(slm.HardLoad(1))
            {
                gsm.SetPaused(false, true);
            }
            else
            {
                // Do New Game Instead
                foreach(var battar in m_insightItems)
                {
                    var mlist = battar.GetComponent<MenuButton>();
                    if (mlist != null && mlist.option.m_type == MenuOptionAction.NewGame)
                    {
                        StartNewGame(mlist);
	                    return;
					}
                }
                
                Debug.LogWarning("Failed to resume from save OR start new game");
            }
            break;
        case MenuOptionAction.LoadChapters:
        case MenuOptionAction.LoadChapter:
            gsm.SetPaused(false, true);
            // Set back to -1 so the menu starts from its initial item when it is shown again.
            m_currButtonIndex = -1;
            
            mgr.HidePauseMenu();
            
            InitLevelLoad();
            // The button's m_menuData is passed as the scene argument.
            ZoneManager.Instance.LoadScene(b.m_menuData);
            break;
        case MenuOptionAction.NewGame:
            StartNewGame(b);
            break;
        case MenuOptionAction.PushMenu:
            // The panel prefab to open comes from the button's m_menuObject.
            PushMenu(b.m_menuObject);
            break;
        case MenuOptionAction.PopMenu:
            PopMenu();
            break;
        case MenuOptionAction.Insight:
            OnInsightSelected(b);
            break;
        case MenuOptionAction.ResetInsights:
            // These maintenance actions change save data through the SaveLoadManager, then close
            // this panel.
            slm.ResetInsights();
            PopMenu();
            break;
        case MenuOptionAction.UnlockInsights:
            slm.UnlockAllInsights();
            PopMenu();
            break;
        case MenuOptionAction.ResetChapters:
            slm.ResetChapters();
            PopMenu();
            break;
        case MenuOptionAction.UnlockChapters:
            slm.UnlockAllChapters();
            PopMenu();
            break;
        case MenuOptionAction.ClearSaves:
            slm.ClearSavedGames();
            PopMenu();
            break;
        case MenuOptionAction.LoadSavedGame:
            InitLevelLoad();
            // m_menuData is the save slot that LoadSavedGames stored on the button.
            slm.HardLoad(b.m_menuData);
            break;
        case MenuOptionAction.ResetToDefault:
            HandleResetToDefault();
            break;
        case MenuOptionAction.ShowHelp:
            // ShowHelp fires the same ShowAchievements event as the case below.
            if(Logging.logDebug) Debug.Log("[" + Time.frameCount + "]" + GetType() + "::OnMenuItemSelected firing GameEvent SHOW ACHIEVEMENTS");
            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements, gameObject, null);
            break;
        case MenuOptionAction.ShowAchievements:
            if(Logging.logDebug) Debug.Log("[" + Time.frameCount + "]" + GetType() + "::OnMenuItemSelected firing GameEvent SHOW ACHIEVEMENTS");
            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements, gameObject, null);
            break;
        case MenuOptionAction.ConfirmLanguage:
            // The first MenuList under the panel supplies the chosen language to the
            // LanguageSettings on this GameObject, then the panel closes.
            MenuList menuList = GetComponentInChildren<MenuList>();
            LanguageSettings settings = GetComponent<LanguageSettings>();
            settings.ConfirmSelection(menuList);

            PopMenu();
            break;
        default:
            {
                // Types without a case: buttons with a CulturalInsightsMenuItem open their
                // insight, and any other button goes to OnMenuItemSelectedButton on this
                // GameObject's components. That SendMessage requires a receiver, so Unity logs an
                // error when no component defines the method.
                CulturalInsightsMenuItem cim = b.GetComponent<CulturalInsightsMenuItem>();
                if(cim != null)
                {
                    OnInsightSelected(b);
                }
                else
                {
                    SendMessage("OnMenuItemSelectedButton");
                }
            }
            break;
        }
    }
    
    /// <summary>
    /// Lets the button's CulturalInsightsMenuItem handle the click; buttons without one are
    /// ignored.
    /// </summary>
    private void OnInsightSelected(MenuButton mb)
    {
        CulturalInsightsMenuItem cim = mb.GetComponent<CulturalInsightsMenuItem>();
        if(cim == null)
        {
            return;
        }
        cim.OnMenuButtonClicked();
    }

    /// <summary>
    /// Unpauses, hides the pause menu and loads the first scene: preview builds load the zone with
    /// menu index 1, and other builds load the scene in the button's m_menuData. InitLevelLoad runs
    /// before the load in both cases.
    /// </summary>
    private void StartNewGame(MenuButton mb)
    {
        GameObjectSingleton<GamestateManager>.Instance.SetPaused(false, true);
        m_currButtonIndex = -1;

        Game.AcquireComponent<UIManager>().HidePauseMenu();

        if(Build.PreviewBuild)
        {
            InitLevelLoad();
            ZoneManager.Instance.LoadZoneByMenuIndex(1);
        }
        else
        {		
            InitLevelLoad();
            ZoneManager.Instance.LoadScene(mb.m_menuData);		
        }
    }

    /// <summary>
    /// Asks the first settings component found on this GameObject whether there are unsaved
    /// changes, checking in the fixed order video, input, advanced input, language, sound, key
    /// bindings, advanced video. A panel with none of them reports false. Only the first one found
    /// is asked, so on a panel carrying two, only the earlier one in that order counts.
    /// </summary>
    private bool UnsavedChanges()
    {
        VideoSettings videoSettings = GetComponent<VideoSettings>();
        if(videoSettings != null)
        {
            return videoSettings.ConfirmAnyChanges(this);
        }

        InputSettings inputSettings = GetComponent<InputSettings>();
        if (inputSettings != null)
        {
            return inputSettings.ConfirmAnyChanges(this);
        }

        InputAdvancedSettings inputAdvancedSettings = GetComponent<InputAdvancedSettings>();
        if (inputAdvancedSettings != null)
        {
            return inputAdvancedSettings.ConfirmAnyChanges(this);
        }

        LanguageSettings languageSettings = GetComponent<LanguageSettings>();
        if (languageSettings != null)
        {
            return languageSettings.ConfirmAnyChanges(this);
        }

        SoundSettings soundSettings = GetComponent<SoundSettings>();
        if (soundSettings != null)
        {
            return soundSettings.ConfirmAnyChanges(this);
        }

        KeyBindingsMenu keyBindingsMenu = GetComponent<KeyBindingsMenu>();
        if (keyBindingsMenu != null)
        {
            return keyBindingsMenu.ConfirmAnyChanges(this);
        }

        VideoAdvancedSettings videoAdvancedSettings = GetComponent<VideoAdvancedSettings>();
        if (videoAdvancedSettings != null)
        {
            return videoAdvancedSettings.ConfirmAnyChanges(this);
        }

        return false;
    }

    /// <summary>
    /// Handles Enter on a list item: plays the accept sound, then acts on list.Selected according
    /// to the list's type. Types without a case go to OnListSelected on this GameObject's
    /// components.
    /// </summary>
    private void HandleList(MenuList list)
    {
        GamestateManager gsm = Game.AcquireComponent<GamestateManager>();
        if(gsm == null)
        {
            return;
        }
        
        UIManager mgr = Game.AcquireComponent<UIManager>();
        if(mgr == null)
        {
            return;
        }

        AudioController.Play("SFX_Menu_Accept");

        MenuList.MenuListOption li = list.Selected;
        
        switch(list.m_type)
        {
            case MenuList.MenuListAction.Chapters:

                // Chapter lists load li.m_levelIndex after unpausing the game and hiding the pause
                // menu.
                gsm.SetPaused(false, true);
                m_currButtonIndex = -1;
     
                mgr.HidePauseMenu();
                InitLevelLoad();
                ZoneManager.Instance.LoadScene(li.m_levelIndex);
            break;
            case MenuList.MenuListAction.Insights:

                 // The insight is built at runtime under m_menu, with a transparent background and
                 // the video path and thumbnail taken from the list item. It is then played
                 // through LoadInsight, and DestroyInsight later removes it.
                 GameObject instance = new GameObject();
                instance.transform.parent = m_menu.transform;
                instance.name = "Insight: " + li.m_title;
                Insight insight= instance.AddComponent<Insight>();
                insight.m_videoFolder = "Videos/";
                insight.m_videoFile = li.m_insight.m_videoPath;
                insight.m_background = new Color(0, 0, 0, 0);
                insight.m_movieTexture = li.m_insight.m_thumbnail;
                insight.m_insight = li.m_insight;
                LoadInsight(insight);
                break;
            case MenuList.MenuListAction.SaveGames:
                var strd = (SaveGame)li.m_dataObject;
                // A missing save or slot 0 leaves the menu as it is.
                if (strd == null || strd.m_slot == 0)
                {
                    break;
                }

                gsm.SetPaused(false, true);
                m_currButtonIndex = -1;

                mgr.HidePauseMenu();
                InitLevelLoad();
                Game.AcquireComponent<SaveLoadManager>().HardLoad(strd.m_slot);
            break;
            default:
                SendMessage("OnListSelected", list);
            break;
        }
    }

    public int GetSelectedButtonIndex()
    {
        return m_currButtonIndex;
    }

    /// <summary>
    /// Prepares for any level load: unpauses if the game is paused, stops running dialogue and
    /// re-enables player input. Does nothing without a UIManager.
    /// </summary>
    public static void InitLevelLoad()
    {   
        var mgr = Game.AcquireComponent<UIManager>();
        if(mgr == null)
        {
            return;
        }
        
        var dialogs = Game.Acquire<DialogManager>();
        GamestateManager _IGamestateManager = Game.AcquireComponent<GamestateManager>();

		if (_IGamestateManager.IsGamePaused())
		{
			_IGamestateManager.SetPaused(false, true);
		}

        if (dialogs != null)
        {
            dialogs.Stop();
        }

        // Reset ignore input flag
        InputSystem.SetPlayerInputIgnored(false);
    }
    
    /// <summary>
    /// Opens menu on top of this panel. This panel goes on the shared stack and fades out without
    /// being destroyed, so PopMenu can show it again. The new panel is created from the given
    /// prefab as a sibling, rebuilt with ResetInitShow and anchored to the parent, with 3 as the
    /// anchor argument for full-screen panels and 1 otherwise.
    /// </summary>
    public void PushMenu(MenuPanel menu)
    {
        if(m_ignoreStack)
        {
            return;
        }

        // The accept sound plays even when menu is null and nothing opens.
        AudioController.Play("SFX_Menu_Accept");
        
        if(menu == null)
        {
            return;
        }
        
        m_menuStack.Push(this);

        Hide(false);
               
        // An unset or out-of-range selection counts as item 0 when reading the option that opened
        // the new menu.
        if(m_currButtonIndex < 0 || m_currButtonIndex > m_menuOptionsDisplayed.Count-1)
        {
            m_currButtonIndex = 0;
        }

        MenuOption mo = m_menuOptionsDisplayed[m_currButtonIndex];
        
        // NOTE: For NGUI, you only need one top most anchor.
        GameObject menuGo = NGUITools.AddChild(transform.parent.gameObject, menu.gameObject);
        MenuPanel mp = menuGo.GetComponent<MenuPanel>();
        if (mo.m_pushedMenuIsPlayer2)
        {
            mp.m_isMenuPlayer2 = true;
        }

        mp.ResetInitShow();
        m_onTop = mp;
        var widget = mp.GetComponent<UIWidget>();
        UIManager.AnchorToParent(widget, mp.m_fullScreen ? 3 : 1);
        widget.ResetAndUpdateAnchors();
    }
    
    /// <summary>
    /// true reactivates the recorded objects; false records every HideOnFullscreenMenu in the
    /// active zone and deactivates it. Null entries, for objects destroyed in between, are skipped.
    /// </summary>
    private void ToggleHiddenGameObjects(bool show)
    {
        if(show)
        {
            if(m_hiddenComponents != null)
            {
                foreach(var menu in m_hiddenComponents)
                {
                    if(menu != null)
                    {
                        menu.gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            m_hiddenComponents = ZoneManager.Instance.ActiveZoneObject.GetComponentsInChildren<HideOnFullscreenMenu>();
            foreach(var menu in m_hiddenComponents)
            {
                if(menu != null)
                {
                    menu.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Set only by RefreshCurrentMenu; while it is true, HandlePopMenu neither dims the background
    /// nor applies or reverts settings.
    /// </summary>
    static bool m_internalPop = false;

    /// <summary>
    /// Closes this panel and shows the one below it. The internalPop argument only silences the
    /// cancel sound; settings handling depends on the static m_internalPop instead.
    /// </summary>
    public void PopMenu(bool internalPop = false)
    {
        var mgr = Game.AcquireComponent<UIManager>();
        if(mgr == null)
        {
            return;
        }

        if(m_ignoreStack)
        {
            return;
        }

        if(!internalPop)
        {
          AudioController.Play("SFX_Menu_Cancel");
        }
        // Settings are applied or reverted before the fade-out starts, while the settings
        // components still exist.
        HandlePopMenu();
        Hide(true);
        
        // With no panel below, leaving the last menu unpauses the game and restores player input.
        if(m_menuStack.Count == 0)
        {
            GamestateManager gsm = Game.AcquireComponent<GamestateManager>();
            gsm.SetPaused(false, true);
            
            
            InputSystem.SetPlayerInputIgnored(false);
                
            return;
        }
        
        MenuPanel mp = m_menuStack.Pop();
        // A destroyed panel on the stack means the menus are out of step, so the whole stack is
        // dropped and the pause menu is closed.
        if(mp == null)
        {
            m_menuStack.Clear();
            
            GamestateManager gsm = Game.AcquireComponent<GamestateManager>();
            mgr.HidePauseMenu();
            gsm.SetPaused(false, true);

            return;
        }

        // The previous panel is reactivated and rebuilt before it is shown, then UpdateButton
        // restores its highlight at the index it kept.
        mp.gameObject.SetActive(true);
        mp.Init();
        mp.Show();
        mp.UpdateButton();

        // Closing the credits in the default zone shows the logged-in players again.
        if (ZoneManager.Instance.InDefaultZone)
        {
            CreditsMenu creditsMenu = GetComponent<CreditsMenu>();
            if (creditsMenu != null)
            {
                UIManager mgr2 = Game.AcquireComponent<UIManager>();
                mgr2.ToggleLoggedInPlayers(true);
            }
        }

    }

    /// <summary>
    /// Opens a confirmation prompt from prefab as a sibling of this panel, and pushes this panel on
    /// the stack so ProcessConfirm can return to it. text and subtitle are localization keys. The
    /// title is resolved into m_title and m_titleKey, and a non-empty subtitle is resolved into the
    /// prompt's subtitle label and its UILocalize key.
    /// </summary>
    public void Confirm(GameObject prefab, string text, string subtitle = "")
    {
        m_confirmInstance = NGUITools.AddChild(gameObject.transform.parent.gameObject, prefab);
        MenuPanel mp = m_confirmInstance.GetComponent<MenuPanel>();
        UIManager.s_confirmActive = true;

        MIVIRO.Localization l = Game.Acquire<MIVIRO.Localization>();
        mp.m_title = l.GetString(text);
        mp.m_titleKey = l.GetString(text);
        if (!string.IsNullOrEmpty(subtitle))
        {
            if (mp.m_menuSubtitlePrefab != null)
            {
                UILocalize resource = mp.m_menuSubtitlePrefab.GetComponent<UILocalize>();
                if (resource != null)
                {
                    resource.key = l.GetString(subtitle);
                }
                mp.m_menuSubtitlePrefab.text = l.GetString(subtitle);
            }
        }
     
        // GetComponentInChildren also checks the prompt's root object, so this can be the same
        // panel as mp.
        MenuPanel confirmMenu = m_confirmInstance.GetComponentInChildren<MenuPanel>();
        var widget = m_confirmInstance.GetComponent<UIWidget>();
        UIManager.AnchorToParent(widget, mp.m_fullScreen ? 3 : 1);
        
        confirmMenu.Reset(); 
        confirmMenu.Init(true);

        // The title shown is looked up once more, using the already resolved m_title as the key,
        // and is written to both the label and its UILocalize key.
        string str = l.GetString(mp.m_title);
        if (confirmMenu.m_menuTitleInstance != null)
        {
            confirmMenu.m_menuTitleInstance.text = str;
            UILocalize resource2 = confirmMenu.m_menuTitleInstance.GetComponent<UILocalize>();
            if (resource2 != null)
            {
                resource2.key = str;
            }
        }
     
        m_confirmInstance.GetComponent<TweenAlpha>().PlayForward();
		
        // From here on, the prompt panel owns input until ProcessConfirm runs.
        m_processConfirm = true;
        m_menuStack.Push(this);
        widget.ResetAndUpdateAnchors();
    }
    
    /// <summary>
    /// Called on the prompt panel with the option picked in it. It fades the prompt out and later
    /// destroys it, pops the opener from the stack and highlights the opener's selection again,
    /// then acts on the answer.
    /// </summary>
    public void ProcessConfirm(MenuOption mo)
    {
        var mainmgr = Game.AcquireComponent<UIManager>();
        if(mainmgr == null)
        {
            return;
        }

        m_processConfirm = false;
        TweenAlpha alpha = m_confirmInstance.GetComponent<TweenAlpha>();
        EventDelegate.Add(alpha.onFinished, DestroyConfirm);
        alpha.PlayReverse();
        
        MenuPanel mp = m_menuStack.Pop();
        mp.UpdateButton();

        // Ok applies the opener's settings, with m_applyChanges held true only for that call. Then
        // either a pending pause close is completed, or the opener runs its selected option again;
        // with the confirm prefab cleared, that option now acts directly, for example PopMenu on a
        // Back item.
        if (mo.m_type == MenuOptionAction.Ok)
        {
            if (m_confirmWidget != null)
            {
                // Nullify this action since there may have been an IO operation nothing.
                m_confirmWidget.m_confirmActionPrefab = null;
            }

            // Execute apply before going back. 
            mp.m_applyChanges = true;
            mp.ApplyOrResetSettings();
            mp.m_applyChanges = false;


            if (UIManager.s_pauseClosePending)
            {
                // Send approval for request.  Menu, if any, should restore item selection and return to main menu.
                UIManager.s_pauseClosePending = false;
                GameObjectSingleton<GamestateManager>.Instance.SetPaused(false, true);
                mainmgr.HidePauseMenu();
            }
            else
            {
                // Go back to previous menu.
                mp.OnMenuItemSelected();
            }
        }
        else if (mo.m_type == MenuOptionAction.Cancel)
        {
            // Cancel only dismisses the prompt; an opener that is a pause menu also cancels
            // dropping player 2.
            PauseMenu pm = mp.GetComponent<PauseMenu>();
            if (pm != null)
            {
                pm.CancelDropPlayer2();
            }
        }

        // PopMenu leaves the settings unapplied. A pending pause close reverts them and closes the
        // pause menu; otherwise the opener runs its option again, and its PopMenu path reverts
        // them in HandlePopMenu.
        if (mo.m_type == MenuOptionAction.PopMenu)
        {
            if (m_confirmWidget != null)
            {
                // Nullify this action since there may have been an IO operation nothing.
                m_confirmWidget.m_confirmActionPrefab = null;
            }

            // PopMenu discards: the settings are reverted, not saved.
            mp.m_applyChanges = false;
            if (UIManager.s_pauseClosePending)
            {
                // Send approval for request.  Menu, if any, should restore item selection and return to main menu.
                UIManager.s_pauseClosePending = false;
                mp.ApplyOrResetSettings();

                GameObjectSingleton<GamestateManager>.Instance.SetPaused(false, true);
                mainmgr.HidePauseMenu();
            }
            else
            {
                // Go back to previous menu.
                mp.OnMenuItemSelected();
            }
        }
    }

    /// <summary>
    /// Plays an insight in a video widget created next to this panel; the call is ignored while
    /// another insight is current. The panel fades out but stays active, because
    /// OnShowHideTransitionComplete skips deactivation while m_currInsight is set.
    /// </summary>
    public void LoadInsight(Insight insight)
    {
        if(insight != null && m_currInsight == null)
        {
            m_currInsight = insight;
            var mgr = Game.AcquireComponent<UIManager>();
            
            GameObject go = NGUITools.AddChild(gameObject.transform.parent.gameObject, mgr.m_inightVideo.gameObject);
            UIWidget widget = go.GetComponent<UIWidget>();
            UIManager.AnchorToParent(widget, 1);
            
            m_currVideo = go.GetComponent<VideoPlayback>();
            insight.StartMovie(m_currVideo);
            
            m_insightStartedCooldown.StartTiming();
            
            this.GetComponent<TweenAlpha>().PlayReverse();
            
            // The UI manager hides its insight components while the video plays; CloseInsight
            // shows them again.
            mgr.HideInsightComponents();
            

            // InsightEnded closes the video when the movie reports that it has closed.
            m_currInsight.MovieCloseOccurred += new Insight.MovieClosedHandler(InsightEnded);
        }
    }

    private void OnApplicationFocus(bool focusStatus)
    {
    }

    public void InsightEnded(Insight insight)
    {
        CloseInsight();
    }
    
    /// <summary>
    /// Ends the current insight video, or only fades the panel back in when there is none. Within
    /// m_insightStartedCooldownTime of LoadInsight, a non-forced call does nothing; once that time
    /// has passed, the timer stops and later calls go through.
    /// </summary>
    public void CloseInsight(bool force = false)
    {
        if(m_insightStartedCooldown.IsTiming())
        {
            if(m_insightStartedCooldown.IsRunElapsed(m_insightStartedCooldownTime))
            {
                m_insightStartedCooldown.StopTiming();
            }
            else if(!force)
            {
                return;
            }
        }
        
        // The panel fades in even when there is no current insight.
        this.GetComponent<TweenAlpha>().PlayForward();
        
        if(m_currInsight != null)
        {
            m_insightSpammer.StartTiming();
          
            m_currVideo.Close();
            m_currInsight.MovieCloseOccurred -= new Insight.MovieClosedHandler(InsightEnded);
            TweenAlpha alpha = m_currVideo.GetComponent<TweenAlpha>();
            TweenScale scale = m_currVideo.GetComponent<TweenScale>();
            alpha.PlayReverse();
            scale.PlayReverse();
            
            // The viewed amount is copied to the selected button's unlocked insight and reported
            // to the SaveLoadManager under the insight's id.
            float amtViewed = m_currInsight.AmountViewed();
            
            if (m_selectedButton != null && m_selectedButton.m_unlockedInsight != null)
                m_selectedButton.m_unlockedInsight.m_amountViewed = amtViewed;
            
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            slm.InsightViewed(m_currInsight.m_insight.m_id, amtViewed);

            // Stop sound first
            m_currInsight.StopMovie();
        
            // DestroyInsight also clears m_currInsight and restores input; the reference is
            // cleared once more below.
            DestroyInsight();

            UpdateButton();
            
            var uiManager = Game.AcquireComponent<UIManager>();
            uiManager.ShowInsightComponents();
            
            
            m_currInsight = null;
        }
    }
    
    /// <summary>
    /// Adds one button per save game from the SaveLoadManager and returns how many were added. Each
    /// button is named MenuOption_&lt;index&gt;.&lt;n&gt;, so index 2 with the third save gives
    /// MenuOption_2.3. Each is sized to the grid's cell height and set to LoadSavedGame, with the
    /// save's slot as m_menuData. The buttons go into m_insightItems only, not into
    /// m_menuOptionsDisplayed.
    /// </summary>
    public int LoadSavedGames(int index)
    {
        SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
        List<SaveGame> games = slm.GetSavedGames();
        bool top = false;
        int cellCount = 0;
        foreach(SaveGame sg in games)
        {
            cellCount++;
            GameObject newButton = NGUITools.AddChild(m_menu.gameObject, m_menuButtonPrefab.gameObject);
            MenuButton mb = newButton.GetComponent<MenuButton>();
            UIButton button = newButton.GetComponent<UIButton>();
            // Clicks call OnMenuItemSelected; DestroyMenu removes these listeners.
            EventDelegate.Add(button.onClick, OnMenuItemSelected);

            if (top)
            {
                UILabel l = button.GetComponentInChildren<UILabel>();
                if (l != null)
                {
                    l.depth = m_topButtonLayer;
                }
            }

            newButton.name = "MenuOption_" + index + "." + cellCount;
           
            if (top)
            {
                UILabel l = button.GetComponentInChildren<UILabel>();
                if (l != null)
                {
                    l.depth = m_topButtonLayer;
                }
            }

            UIWidget widget = mb.GetComponent<UIWidget>();
            UIGrid grid = m_menu.GetComponent<UIGrid>();
            if (grid != null)
            {
                widget.height = (int)grid.cellHeight;
            }
            
            m_insightItems.Add(newButton);
            
            mb.m_label.text = sg.m_name.ToUpper();
            mb.m_menuAction = MenuOptionAction.LoadSavedGame;
            mb.m_menuData = sg.m_slot;
        }
        
        return cellCount;
    }
    
    /// <summary>
    /// Creates an item from prefab under m_menu and adds it to both lists at the same index, which
    /// keeps them aligned. Its name uses its position with two digits, so the eighth item is
    /// MenuOption_07, and its component receives option.
    /// </summary>
    protected T AddMenuItem<T>(T prefab, MenuOption option) where T : MenuPanelItem
    {
        GameObject newItem = NGUITools.AddChild(m_menu.gameObject, prefab.gameObject);
        newItem.name = "MenuOption_" + m_menuOptionsDisplayed.Count.ToString("D2");
        m_insightItems.Add(newItem);
        m_menuOptionsDisplayed.Add(option);
        T slider = newItem.GetComponent<T>();
        slider.option = option;
        return slider;
    }

    /// <summary>
    /// Destroys the video widget and the insight object and re-enables input. It also removes
    /// itself from the video tween's finish callbacks.
    /// </summary>
    public void DestroyInsight()
    {
        TweenAlpha alpha = m_currVideo.GetComponent<TweenAlpha>();
        EventDelegate.Remove(alpha.onFinished, DestroyInsight);
        m_currVideo.Close();
        NGUITools.Destroy(m_currVideo.gameObject);
        NGUITools.Destroy(m_currInsight.gameObject);
        m_acceptInput = true;
        m_currInsight = null;
    }
    
    /// <summary>
    /// Runs when the prompt's fade-out ends: destroys the prompt, frees the shared slot for a new
    /// one and clears the UI manager's confirm flag.
    /// </summary>
    private void DestroyConfirm()
    {
        m_confirmInstance.transform.parent = null;
        NGUITools.Destroy(m_confirmInstance.gameObject);
        m_confirmInstance = null;
        
        UIManager.s_confirmActive = false;
    }
    
    public void AcceptInput(bool a)
    {
        m_acceptInput = a;
    }
    
    /// <summary>
    /// Index that Update selects when input starts with nothing selected; 0 unless set elsewhere.
    /// </summary>
    protected int m_initialButtonSelection;
    /// <summary>
    /// When above 0, cancel activates the first PopMenu option instead of popping directly.
    /// </summary>
    protected int m_returnIndex;

    /// <summary>
    /// Resets sound and key binding settings to their defaults when those components are on this
    /// panel; other settings are left alone.
    /// </summary>
    private void HandleResetToDefault()
    {
        {
            // Reset sound back to defaults.
            SoundSettings settings = GetComponent<SoundSettings>();
            if (settings != null)
            {
                settings.ResetToDefault();
            }
        }

       

        {
            // Set controls back to defaults.
            KeyBindingsMenu settings = GetComponent<KeyBindingsMenu>();
            if (settings != null)
            {
                settings.ResetToDefault();
            }
        }
    }

    /// <summary>
    /// Skipped during RefreshCurrentMenu. A background dimmed above 0.1 is set to the standard dim
    /// value, then settings are applied or reverted.
    /// </summary>
    private void HandlePopMenu()
    {
        if (m_internalPop)
        {
            return;
        }

        UIManager mgr = Game.AcquireComponent<UIManager>();
        if (mgr != null)
        {
            if (mgr.m_background.value > 0.1f)
            {
                mgr.m_background.value = UIManager.StandardDimValue;
            }
        }

        ApplyOrResetSettings();
    }

    /// <summary>
    /// With m_applyChanges set, every settings component on this panel applies its current values.
    /// Otherwise, sound and key bindings revert to the values in force, and the other settings are
    /// left as they are.
    /// </summary>
    public void ApplyOrResetSettings()
    {
        if(m_applyChanges)
        {
            // We are en route back to the main menu from the pause menu.
            // The pause menu contains video options.  Upon going back,
            // we need to apply the settings.
            VideoSettings videoSettings = GetComponent<VideoSettings>();
            if (videoSettings != null)
            {
                videoSettings.ApplySettings();
            }


            {
                InputSettings settings = GetComponent<InputSettings>();
                if (settings != null)
                {
                    settings.ApplySettings(this);
                }
            }

            {
                InputAdvancedSettings settings = GetComponent<InputAdvancedSettings>();
                if(settings != null)
                {
                    settings.ApplySettings(this);
                }
            }

            {
                LanguageSettings settings = GetComponent<LanguageSettings>();
                if (settings != null)
                {
                    settings.ApplySettings(this);
                }
            }

            {
                // Enable sound settings here, otherwise they are destroyed with the sound settings component.
                SoundSettings settings = GetComponent<SoundSettings>();
                if (settings != null)
                {
                    settings.ApplySettings();
                }
            }

            {
                KeyBindingsMenu settings = GetComponent<KeyBindingsMenu>();
                if (settings != null)
                {
                    settings.ApplySettings();
                }
            }

            {
                VideoAdvancedSettings videoAdvancesSettings = GetComponent<VideoAdvancedSettings>();
                if (videoAdvancesSettings != null)
                {
                    videoAdvancesSettings.ApplySettings();
                }
            }
        }  
        else
        {
            {
                // Lost focus, revert changes.
                SoundSettings settings = GetComponent<SoundSettings>();
                if (settings != null)
                {
                    settings.ResetToCurrent();
                }
            }

            {
                // Lost focus, revert changes.
                KeyBindingsMenu settings = GetComponent<KeyBindingsMenu>();
                if (settings != null)
                {
                    settings.ResetToCurrent();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the open menu. The panel that the stack top pushed is popped quietly, without its
    /// settings being applied or reverted; that pop removes the stack top and shows it again. The
    /// stack top then runs its selected option once more, which opens a fresh copy when that option
    /// is PushMenu.
    /// </summary>
    public static void RefreshCurrentMenu()
    {
        if (m_menuStack.Count >= 1)
        {
            m_internalPop = true;
            MenuPanel mp = m_menuStack.Peek();
            mp.m_onTop.PopMenu(true);
            mp.OnMenuItemSelected();
            m_internalPop = false;
        }
    }

    /// <summary>
    /// Only true has an effect; false leaves the current panel unchanged.
    /// </summary>
    public void SetCurrent(bool current)
    {
        if (current)
        {
            m_currentPanel = this;
        }
    }

    /// <summary>
    /// True once any panel has been shown, since nothing in this class clears m_currentPanel.
    /// </summary>
    public static bool IsShowingAnyPanel()
    {
        return m_currentPanel != null;
    }

    /// <summary>
    /// Opens obj's panel on top of the current panel; objects without a MenuPanel are ignored. A
    /// current panel must exist.
    /// </summary>
    public static void PushSpecialMenu(GameObject obj)
    {
        MenuPanel mp = obj.GetComponent<MenuPanel>();
        if(mp == null)
        {
            return;
        }

        m_currentPanel.PushMenu(mp);
    }

    public static bool CanProfileSignIn()
    {
        // If top panel is LoadGameMenu or type Panel is top menu return true otherwise false
        if (m_menuStack.Count >= 1)
        {
            MenuPanel p = m_menuStack.Peek();
            if (p == null || p.m_onTop == null)
            {
                return true;
            }

            // Profile sign-in is refused only while a full-screen panel sits on top of the stack's
            // top panel.
            bool hack = p.m_onTop.m_fullScreen;
            return !hack;
        }
        
        return true;  
    }

    public bool HasInsightPlaying()
    {
        // The same test Update uses to decide that an insight is playing.
        if (m_currInsight != null && m_currVideo != null && m_currInsight.IsShowing)
        {
            return true;
        }
        return false;
    }

    public static void CloseCurrentInsight()
    {
        // Closes the current panel's playing insight, still subject to the start cooldown in
        // CloseInsight.
        if (m_currentPanel != null)
        {
            if (m_currentPanel.HasInsightPlaying())
            {
                m_currentPanel.CloseInsight();
            }
        }
    }
}
