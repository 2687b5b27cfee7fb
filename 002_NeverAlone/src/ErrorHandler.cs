/*
 * Runs a stack of modal error and prompt dialogs on top of the menus. PushError builds a dialog
 * from the matching ErrorDialogDef, fades it in over the previous top, pauses the game and blocks
 * MenuPanel input. Each LateUpdate, after a short delay following a push, reads confirm and cancel
 * input for the top dialog from the master device; for controller-disconnect and second-player
 * prompts it also reads the second session user's device. ProcessAction applies the consequence
 * for each type and decides whether to close. PopMenu then fades the dialog out, and DestroyMenu
 * removes it when the tween finishes, with input ignored in between. A "throwerror" console
 * variable pushes a configured dialog by its 1-based index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ErrorHandler : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Parent for new dialogs: PushError adds prefab instances under it, and ShowExtras and the
    /// label refresh in PushError search below it.
    /// </summary>
    public UIWidget m_errorRootNode;

    /// <summary>
    /// Configured dialog definitions. GetErrorDef returns the first entry whose type matches, so a
    /// duplicate type later in the array is never used. The throwerror console variable indexes
    /// this array from 1.
    /// </summary>
    public ErrorHandler.ErrorDialogDef[] m_errors;

    /// <summary>
    /// The dialog that PopMenu took off the stack and is fading out; DestroyMenu destroys it when
    /// the fade ends.
    /// </summary>
    private ErrorDialog m_poppedDialog;

    protected ConsoleVariable m_throwError;

    private float m_titleFramerate;

    public GameObject m_errorDialogPrefab;

    /// <summary>
    /// Cleared by PopMenu and set again by DestroyMenu or PushError, so no dialog answers input
    /// while one is fading out.
    /// </summary>
    private bool m_acceptInput = true;

    /// <summary>
    /// Scene index loaded when a NoProfile dialog is answered with StartGame outside a preview
    /// build.
    /// </summary>
    private int m_defaultLevelIndex = 12;

    /// <summary>
    /// The top entry is the dialog that is visible and answers input; the dialogs below it stay
    /// faded out until it pops.
    /// </summary>
    private Stack<ErrorDialog> m_errorStack = new Stack<ErrorDialog>();

    /// <summary>
    /// PushError starts this timer, and LateUpdate ignores everything for m_inputDelayTime seconds
    /// after that.
    /// </summary>
    private TimerReal m_inputDelayTimer = new TimerReal();

    private float m_inputDelayTime = 0.3f;

    /// <summary>
    /// Looks up UIManager on every access and returns the ErrorHandler on the same GameObject; no
    /// reference is cached.
    /// </summary>
    public static ErrorHandler Instance
    {
        get
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            return uiManager.GetComponent<ErrorHandler>();
        }
    }

    /// <summary>
    /// True while any dialog is on the stack; a dialog still fading out after PopMenu has already
    /// been popped and no longer counts.
    /// </summary>
    public static bool IsShowing
    {
        get
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            ErrorHandler errorHandler = uiManager.GetComponent<ErrorHandler>();
            return errorHandler.m_errorStack.Count > 0;
        }
    }

    /// <summary>
    /// Set from outside; OnPostInadequateFramerateConfirm compares it with
    /// FramerateMonitor.MIN_ACCEPTABLE_TITLE_FPS_2.
    /// </summary>
    public float TitleScreenFramerate
    {
        get
        {
            return this.m_titleFramerate;
        }
        set
        {
            this.m_titleFramerate = value;
        }
    }

    public ErrorHandler()
    {
    }

    /// <summary>
    /// Linear search by type. It returns null when no entry matches, which PushError treats as
    /// nothing to show.
    /// </summary>
    private ErrorHandler.ErrorDialogDef GetErrorDef(ErrorHandler.ErrorDialogType type)
    {
        ErrorHandler.ErrorDialogDef[] mErrors = this.m_errors;
        for (int i = 0; i < mErrors.Length; i++)
        {
            ErrorHandler.ErrorDialogDef errorDialogDef = mErrors[i];
            if (errorDialogDef.m_type == type)
            {
                return errorDialogDef;
            }
        }
        return null;
    }

    private void Start()
    {
        // Created in Start, so LateUpdate relies on Start having run before it.
        this.m_throwError = new ConsoleVariable("throwerror");
    }

    /// <summary>
    /// Routes one device's input to ProcessAction for the given definition. Controller-disconnect
    /// dialogs accept a held Jump or Special as well as a press, while other dialogs need a fresh
    /// press. The UI_ENTER and CANCEL buttons are read from InputSystem whichever device is passed,
    /// and input may be null.
    /// </summary>
    private void HandleAction(InputDevice input, ErrorHandler.ErrorDialogDef def)
    {
        if (def.m_type == ErrorHandler.ErrorDialogType.ControllerDisconnect)
        {
            // A held button would fire every frame, but the ProcessAction that closes the dialog
            // clears m_acceptInput, so LateUpdate stops calling in until DestroyMenu runs.
            if (InputSystem.GetButtonDown("UI_ENTER", false) || input != null && input.GetActionHeld(InputAction.Action.Jump))
            {
                this.ProcessAction(input, def.m_confirmAction);
            }
            if (InputSystem.GetButtonDown("CANCEL", false) || input != null && input.GetActionHeld(InputAction.Action.Special))
            {
                this.ProcessAction(input, def.m_cancelAction);
            }
        }
        else if (def.m_type == ErrorHandler.ErrorDialogType.PromptForKeyBinding)
        {
            if (input != null && input.GetActionDown(InputAction.Action.Pause))
            {
                this.ProcessAction(input, def.m_cancelAction);
            }
            else
            {
                this.OnKeyRebindChange();
            }
        }
        else
        {
            if (InputSystem.GetButtonDown("UI_ENTER", false) || input != null && input.GetActionDown(InputAction.Action.Jump))
            {
                this.ProcessAction(input, def.m_confirmAction);
            }
            if (InputSystem.GetButtonDown("CANCEL", false) || input != null && input.GetActionDown(InputAction.Action.Special))
            {
                this.ProcessAction(input, def.m_cancelAction);
            }
        }
    }

    /// <summary>
    /// Runs after other updates each frame; the whole body is skipped during the delay that follows
    /// each push.
    /// </summary>
    private void LateUpdate()
    {
        if (!this.m_inputDelayTimer.IsRunNotElapsed(this.m_inputDelayTime))
        {
            // A value n from 1 to m_errors.Length pushes the type of m_errors[n-1]; for example, 2
            // pushes the second entry's type. Any positive value is then reset to 0, so it fires
            // once.
            if (this.m_throwError.Integer > 0)
            {
                if (this.m_throwError.Integer <= this.m_errors.Length)
                {
                    this.PushError(this.m_errors[this.m_throwError.Integer - 1].m_type);
                }
                this.m_throwError.Set(0);
            }
            if (this.m_acceptInput)
            {
                // With no dialogs, menu input is unblocked every frame. With one or more, it is
                // blocked again every frame, which undoes DestroyMenu clearing the flag while
                // older dialogs remain.
                if (this.m_errorStack.Count <= 0)
                {
                    MenuPanel.m_blockInputDueToError = false;
                    return;
                }
                MenuPanel.m_blockInputDueToError = true;
                ErrorDialog errorDialog = this.m_errorStack.Peek();
                ErrorHandler.ErrorDialogDef mDialogDef = errorDialog.m_dialogDef;
                // Stays -1 as the device id when there is no second session user.
                int mID = -1;
                this.HandleAction(InputSystem.MasterInputDevice, mDialogDef);
                // These two types also read the second session user's device, so that player can
                // answer as well.
                if (mDialogDef.m_type == ErrorHandler.ErrorDialogType.ControllerDisconnect || mDialogDef.m_type == ErrorHandler.ErrorDialogType.PromptForPlayer2Control)
                {
                    SessionManager sessionManager = Game.Acquire<SessionManager>();
                    // Without a SessionManager, only the master device is read.
                    if (sessionManager == null)
                    {
                        return;
                    }
                    else
                    {
                        if (sessionManager.GetUserCount() > 1)
                        {
                            SessionUser sessionUser = sessionManager.GetUserAtIndex(1);
                            if (sessionUser != null)
                            {
                                mID = sessionUser.DeviceID;
                            }
                        }
                        InputDevice deviceById = InputSystem.GetDevicebyId(mID);
                        // Checked again because the master's input may already have closed the
                        // dialog this frame.
                        if (this.m_acceptInput)
                        {
                            this.HandleAction(deviceById, mDialogDef);
                        }
                    }
                }
                return;
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Public entry to PopMenu that logs a warning when warnings are enabled; like PopMenu, it
    /// needs a non-empty stack.
    /// </summary>
    public void HackPopMenu()
    {
        if (Logging.logWarnings)
        {
            Debug.LogWarning(string.Concat(base.GetType(), "::HackPopMenu"));
        }
        this.PopMenu();
    }

    /// <summary>
    /// Requires at least one dialog, since Stack.Peek and Pop throw InvalidOperationException on an
    /// empty stack. Input stays off until the reverse fade calls DestroyMenu, while the next dialog
    /// down fades back in at once. The MenuPanel menu stack is cleared if MenuPanel reports it
    /// invalid.
    /// </summary>
    private void PopMenu()
    {
        ErrorDialog errorDialog = this.m_errorStack.Peek();
        this.m_acceptInput = false;
        TweenAlpha tween = errorDialog.GetComponent<TweenAlpha>();
        // The callback is registered on the popped dialog's own tween, and DestroyMenu removes it
        // again.
        EventDelegate.Add(tween.onFinished, new EventDelegate.Callback(this.DestroyMenu));
        tween.PlayReverse();
        this.m_poppedDialog = this.m_errorStack.Pop();
        if (this.m_errorStack.Count > 0)
        {
            ErrorDialog nextDialog = this.m_errorStack.Peek();
            nextDialog.GetComponent<TweenAlpha>().PlayForward();
        }
        if (MenuPanel.IsMenuStackInvalid())
        {
            MenuPanel.ClearMenuStack();
        }
    }

    /// <summary>
    /// Tween onFinished callback. It unregisters itself, detaches and destroys the faded dialog,
    /// then re-enables input. Clearing m_blockInputDueToError here is undone by LateUpdate on the
    /// next frame if dialogs remain.
    /// </summary>
    private void DestroyMenu()
    {
        if (this.m_poppedDialog == null)
        {
            return;
        }
        TweenAlpha tween = this.m_poppedDialog.GetComponent<TweenAlpha>();
        if (tween != null)
        {
            EventDelegate.Remove(tween.onFinished, new EventDelegate.Callback(this.DestroyMenu));
        }
        // Detaching takes the dialog out of m_errorRootNode's children at once, so lookups under
        // the root stop finding it before Unity's deferred destroy completes.
        this.m_poppedDialog.transform.parent = null;
        NGUITools.Destroy(this.m_poppedDialog.gameObject);
        MenuPanel.m_blockInputDueToError = false;
        this.m_acceptInput = true;
    }

    /// <summary>
    /// Polls every KeyCode below Mouse0 except Escape. The first key pressed this frame is sent as
    /// a KeyRebindingArgs notification and closes the prompt. Mouse and joystick codes, which come
    /// after Mouse0, are never checked.
    /// </summary>
    private void OnKeyRebindChange()
    {
        for (KeyCode i = KeyCode.None; i < KeyCode.Mouse0; i++)
        {
            if (i == KeyCode.Escape)
            {
                continue;
            }
            if (Input.GetKeyDown(i))
            {
                SystemNotifier.Instance.Notify(92u, 0u, new KeyRebindingArgs(i));
                this.PopMenu();
                return;
            }
        }
    }

    /// <summary>
    /// Records that performance was tested and commits, leaving settings unchanged. Does nothing if
    /// the save manager or serializer is missing.
    /// </summary>
    private void OnPostInadequateFramerateCancel()
    {
        SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
        if (saveLoadManager == null)
        {
            return;
        }
        GamestateSerializer serializer = saveLoadManager.GetSerializer();
        if (serializer == null)
        {
            return;
        }
        serializer.Save(FramerateMonitor.PERFORMANCE_TESTED, true);
        serializer.Commit();
    }

    /// <summary>
    /// Applies the Performance video preset and stores it through PreSave. If the title frame rate
    /// was below the second threshold, it also lowers the resolution toward 720 lines.
    /// PERFORMANCE_TESTED is saved and committed last, so both this path and the cancel path end
    /// with the same flag.
    /// </summary>
    private void OnPostInadequateFramerateConfirm()
    {
        SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
        if (saveLoadManager == null)
        {
            return;
        }
        GamestateSerializer serializer = saveLoadManager.GetSerializer();
        if (serializer == null)
        {
            return;
        }
        VideoAdvancedSettings.SetToPreset(VideoAdvancedSettings.ProfilePreset.Performance);
        VideoAdvancedSettings.PreSave(ref serializer);
        if (this.m_titleFramerate < FramerateMonitor.MIN_ACCEPTABLE_TITLE_FPS_2)
        {
            List<Resolution> resolutions = new List<Resolution>();
            VideoSettings.GetValidScreenResolutions(ref resolutions);
            int closestIndex = -1;
            int closestDistance = int.MaxValue;
            // Picks the valid resolution whose height is nearest 720, taking the first one on
            // ties. For example, heights 600, 768 and 1080 give distances 120, 48 and 360, so 768
            // wins.
            for (int i = 0; i < resolutions.Count; i++)
            {
                int distance = Mathf.Abs(resolutions[i].height - 720);
                if (distance < closestDistance)
                {
                    closestIndex = i;
                    closestDistance = distance;
                }
            }
            if (closestIndex >= 0)
            {
                Resolution closest = resolutions[closestIndex];
                // Only a lower height is applied. For example, 768 is applied when the current
                // height is 1080, but not when it is 720.
                if (closest.height < Screen.currentResolution.height)
                {
                    Screen.SetResolution(closest.width, closest.height, Screen.fullScreen);
                    serializer.Save(VideoSettings.VIDEO_RESOLUTION_HEIGHT, closest.height);
                    serializer.Save(VideoSettings.VIDEO_RESOLUTION_WIDTH, closest.width);
                }
            }
        }
        serializer.Save(FramerateMonitor.PERFORMANCE_TESTED, true);
        serializer.Commit();
    }

    /// <summary>
    /// Sets the extra title and subtitle on the first ErrorDialog found under the root, which is
    /// not necessarily the top of the stack. The lookup returns null when no dialog exists, so a
    /// dialog must already be pushed.
    /// </summary>
    public void ShowExtras(string title, string subtitle)
    {
        ErrorDialog errorDialog = this.m_errorRootNode.GetComponentInChildren<ErrorDialog>();
        errorDialog.m_extraTitle.Localize(title, string.Empty, false);
        errorDialog.m_extraSubtitle.Localize(subtitle, string.Empty, false);
    }

    private void OnPostPlayerControlPromptCancel(bool p1)
    {
    }

    /// <summary>
    /// Re-runs platform localization on every UILabel under UIManager, inactive ones included, with
    /// gamepad forcing off.
    /// </summary>
    private void OnPostPlayerControlPromptConfirm(bool p1)
    {
        UIManager uiManager = Game.AcquireComponent<UIManager>();
        UILabel[] labels = uiManager.GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            PlatformUtils.PlatformLocalize(labels[i], false);
        }
    }

    /// <summary>
    /// Runs when a player-control prompt is pushed. For player 1, it removes the master user's
    /// device from the input interface; for player 2, it removes every session user except the
    /// master.
    /// </summary>
    private void OnPrePlayerControlPrompt(bool p1)
    {
        if (p1)
        {
            SessionUser masterUser = SessionManager.Instance.GetMasterUser();
            if (masterUser == null)
            {
                return;
            }
            InputSystem inputSystem = Game.Acquire<InputSystem>();
            if (inputSystem != null)
            {
                inputSystem.InputInterface.RemoveDeviceByID(masterUser.DeviceID);
            }
        }
        else
        {
            SessionManager.Instance.RemoveAllUsersExceptMaster();
        }
    }

    /// <summary>
    /// Acts on the top dialog. closeDialog decides whether the dialog closes; when it stays
    /// false, the dialog stays open for another answer.
    /// </summary>
    private void ProcessAction(InputDevice input, MenuPanel.MenuOptionAction action)
    {
        if (this.m_errorStack.Count == 0)
        {
            return;
        }
        // Acts on whatever dialog is on top, whichever definition the caller passed to
        // HandleAction.
        ErrorDialog errorDialog = this.m_errorStack.Peek();
        UIManager uiManager = Game.AcquireComponent<UIManager>();
        bool closeDialog = false;
        switch (errorDialog.m_dialogDef.m_type)
        {
            case ErrorHandler.ErrorDialogType.ControllerDisconnect:
                {
                    // Any Resume closes it. When the master device sent it and the game is not in
                    // companion-AI mode, the other session users are removed first. Any other
                    // action leaves the dialog open.
                    if (action == MenuPanel.MenuOptionAction.Resume)
                    {
                        bool fromMaster = false;
                        InputDevice masterInputDevice = InputSystem.MasterInputDevice;
                        if (masterInputDevice != null && input == masterInputDevice)
                        {
                            fromMaster = true;
                        }
                        if (!fromMaster)
                        {
                            if (masterInputDevice != null)
                            {
                                closeDialog = true;
                            }
                        }
                        else
                        {
                            if (!GameObjectSingleton<GamestateManager>.Instance.IsCompanionAI)
                            {
                                SessionManager sessionManager = Game.Acquire<SessionManager>();
                                if (sessionManager != null)
                                {
                                    sessionManager.RemoveAllUsersExceptMaster();
                                }
                            }
                        }
                        closeDialog = true;
                    }
                    break;
                }
            case ErrorHandler.ErrorDialogType.CorruptSave:
                {
                    // Only DeleteCorruptedData closes it. A missing service, profile service or
                    // master profile skips the delete request, but the dialog still closes.
                    if (action == MenuPanel.MenuOptionAction.DeleteCorruptedData)
                    {
                        closeDialog = true;
                        SystemServices systemService = Game.Acquire<SystemServices>();
                        if (systemService == null)
                        {
                            break;
                        }
                        MIVIRO.IUserProfileService userProfileService = systemService.UserProfileService;
                        if (userProfileService == null)
                        {
                            break;
                        }
                        UserProfile masterProfile = userProfileService.GetMasterProfile();
                        if (masterProfile == null)
                        {
                            break;
                        }
                        masterProfile.RequestDelete();
                    }
                    break;
                }
            case ErrorHandler.ErrorDialogType.NoFreeSpace:
                {
                    // Only Resume closes a no-free-space dialog.
                    if (action == MenuPanel.MenuOptionAction.Resume)
                    {
                        closeDialog = true;
                    }
                    break;
                }
            case ErrorHandler.ErrorDialogType.NoProfile:
                {
                    // Closes on any action. StartGame also unpauses, hides the pause menu and
                    // starts a level load: by menu index 1 in preview builds, or by
                    // m_defaultLevelIndex otherwise.
                    if (action == MenuPanel.MenuOptionAction.StartGame)
                    {
                        GameObjectSingleton<GamestateManager>.Instance.SetPaused(false, true);
                        uiManager.HidePauseMenu();
                        if (MIVIRO.Build.PreviewBuild)
                        {
                            MenuPanel.InitLevelLoad();
                            ZoneManager.Instance.LoadZoneByMenuIndex(1);
                        }
                        else
                        {
                            MenuPanel.InitLevelLoad();
                            ZoneManager.Instance.LoadScene(this.m_defaultLevelIndex);
                        }
                    }
                    closeDialog = true;
                    break;
                }
            case ErrorHandler.ErrorDialogType.SignInChange:
                {
                    // Only QuitToMenu closes it, after dropping all users and devices and
                    // unpausing. Scene 1 is loaded only when ForceUserToMainMenu returns true.
                    if (action == MenuPanel.MenuOptionAction.QuitToMenu)
                    {
                        GameObjectSingleton<GamestateManager>.Instance.DumpAllUsersAndDevices();
                        GameObjectSingleton<GamestateManager>.Instance.SetPaused(false, true);
                        uiManager.HidePauseMenu();
                        if (uiManager.ForceUserToMainMenu())
                        {
                            Application.LoadLevel(1);
                        }
                        closeDialog = true;
                    }
                    break;
                }
            case ErrorHandler.ErrorDialogType.SignInforHelp:
                {
                    closeDialog = true;
                    break;
                }
            case ErrorHandler.ErrorDialogType.InadequateFramerate:
                {
                    // Resume opens m_pushMenuPrefab as a special menu when one is set; every
                    // action closes the dialog.
                    if (action == MenuPanel.MenuOptionAction.Resume && errorDialog.m_dialogDef.m_pushMenuPrefab != null)
                    {
                        MenuPanel.PushSpecialMenu(errorDialog.m_dialogDef.m_pushMenuPrefab);
                    }
                    closeDialog = true;
                    break;
                }
            case ErrorHandler.ErrorDialogType.InadequateTitleFramerate:
                {
                    // Any action other than Resume counts as cancel.
                    if (action != MenuPanel.MenuOptionAction.Resume)
                    {
                        this.OnPostInadequateFramerateCancel();
                    }
                    else
                    {
                        this.OnPostInadequateFramerateConfirm();
                    }
                    closeDialog = true;
                    break;
                }
            case ErrorHandler.ErrorDialogType.PromptForPlayer1Control:
                {
                    // Both player-control prompts close on any action; Resume runs the confirm
                    // handler, and anything else runs the cancel handler.
                    if (action != MenuPanel.MenuOptionAction.Resume)
                    {
                        this.OnPostPlayerControlPromptCancel(true);
                    }
                    else
                    {
                        this.OnPostPlayerControlPromptConfirm(true);
                    }
                    closeDialog = true;
                    break;
                }
            case ErrorHandler.ErrorDialogType.PromptForPlayer2Control:
                {
                    if (action != MenuPanel.MenuOptionAction.Resume)
                    {
                        this.OnPostPlayerControlPromptCancel(false);
                    }
                    else
                    {
                        this.OnPostPlayerControlPromptConfirm(false);
                    }
                    closeDialog = true;
                    break;
                }
            // Types without their own case, such as CoopJoin, CoopJoinPS4 and PromptForKeyBinding,
            // close on any action.
            default:
                {
                    closeDialog = true;
                    break;
                }
        }
        // Closing goes through PopMenu, so the next dialog fades in and input waits for
        // DestroyMenu.
        if (closeDialog)
        {
            this.PopMenu();
        }
    }

    /// <summary>
    /// Builds and shows one dialog. The two framerate types are ignored here. An unknown type, or
    /// one already anywhere on the stack, is dropped, so each type appears at most once.
    /// </summary>
    public void PushError(ErrorHandler.ErrorDialogType type)
    {
        if (type == ErrorHandler.ErrorDialogType.InadequateFramerate || type == ErrorHandler.ErrorDialogType.InadequateTitleFramerate)
        {
            return;
        }
        ErrorHandler.ErrorDialogDef errorDef = this.GetErrorDef(type);
        if (errorDef == null)
        {
            return;
        }
        if (this.m_errorStack.Count > 0)
        {
            foreach (ErrorDialog existingDialog in this.m_errorStack)
            {
                if (existingDialog.m_dialogDef.m_type == type)
                {
                    return;
                }
            }
        }
        GameObject gameObject = NGUITools.AddChild(this.m_errorRootNode.gameObject, this.m_errorDialogPrefab);
        gameObject.name = "Error Dialog";
        ErrorDialog dialog = gameObject.GetComponent<ErrorDialog>();
        dialog.m_dialogDef = errorDef;
        dialog.m_extraTitle.Localize(string.Empty, string.Empty, false);
        dialog.m_extraSubtitle.Localize(string.Empty, string.Empty, false);
        dialog.m_title.Localize(errorDef.m_title, string.Empty, false);
        dialog.m_subtitle.Localize(errorDef.m_subtitle, string.Empty, false);
        // Confirm label: blank when the action is Nothing. Outside the default zone, a
        // SignInforHelp confirm label keeps its prefab text. Otherwise the key is shown after its
        // fixed prefix.
        if (errorDef.m_confirmAction == MenuPanel.MenuOptionAction.Nothing)
        {
            dialog.m_confirm.Localize(string.Empty, string.Empty, false);
        }
        else if (!ZoneManager.Instance.InDefaultZone)
        {
            if (errorDef.m_type != ErrorHandler.ErrorDialogType.SignInforHelp)
            {
                dialog.m_confirm.Localize(errorDef.m_confirm, "xb1-A ", false);
            }
        }
        else
        {
            dialog.m_confirm.Localize(errorDef.m_confirm, "xb1-A ", false);
        }
        if (errorDef.m_cancelAction != MenuPanel.MenuOptionAction.Nothing)
        {
            // Cancel label: a CancelRebind cancel gets a different prefix when a master input
            // device exists. Any other cancel action uses the usual prefix, and Nothing blanks the
            // label.
            if (errorDef.m_cancelAction != MenuPanel.MenuOptionAction.CancelRebind || !(InputSystem.MasterInputDevice != null))
            {
                dialog.m_cancel.Localize(errorDef.m_cancel, "xb1-B ", false);
            }
            else
            {
                dialog.m_cancel.Localize(errorDef.m_cancel, "pc-esc ", false);
            }
        }
        else
        {
            dialog.m_cancel.Localize(string.Empty, string.Empty, false);
        }
        // The new dialog fades in while the previous top fades out, so only the top one is
        // visible.
        UIManager.AnchorToParent(gameObject.GetComponent<UIWidget>());
        gameObject.GetComponent<TweenAlpha>().PlayForward();
        if (this.m_errorStack.Count > 0)
        {
            ErrorDialog errorDialog = this.m_errorStack.Peek();
            errorDialog.GetComponent<TweenAlpha>().PlayReverse();
        }
        // Within this class, the game is unpaused again only by a NoProfile StartGame or a
        // SignInChange QuitToMenu.
        if (!GameObjectSingleton<GamestateManager>.Instance.IsGamePaused())
        {
            GameObjectSingleton<GamestateManager>.Instance.SetPaused(true, true);
        }
        // Refreshes the font and platform text of every active label under the root, older dialogs
        // included. Only the new dialog's confirm label gets gamepad forcing, and only when its
        // definition asks for controller detection and a gamepad is connected.
        UILabel[] labels = this.m_errorRootNode.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            UILabel label = labels[i];
            UIManager.SetFont(label);
            LocalizeUpperCase localizer = label.GetComponent<LocalizeUpperCase>();
            if (dialog.m_dialogDef.m_detectConnectedController && localizer == dialog.m_confirm)
            {
                PlatformUtils.PlatformLocalize(label, InputSystem.IsGamepadConnected());
            }
            else
            {
                PlatformUtils.PlatformLocalize(label, false);
            }
        }
        // Pushed only after setup, so the Peek above still saw the previous top. Starting the
        // timer makes LateUpdate ignore input for m_inputDelayTime.
        this.m_errorStack.Push(dialog);
        MenuPanel.m_blockInputDueToError = true;
        this.m_acceptInput = true;
        this.m_inputDelayTimer.StartTiming();
        if (errorDef.m_type == ErrorHandler.ErrorDialogType.PromptForPlayer1Control)
        {
            this.OnPrePlayerControlPrompt(true);
        }
        else if (errorDef.m_type == ErrorHandler.ErrorDialogType.PromptForPlayer2Control)
        {
            this.OnPrePlayerControlPrompt(false);
        }
    }

    /// <summary>
    /// One dialog configured in the inspector: its type, the localization keys for its title,
    /// subtitle and button labels, and the actions passed to ProcessAction for confirm and cancel.
    /// </summary>
    [Serializable]
    public class ErrorDialogDef
    {
        public ErrorHandler.ErrorDialogType m_type;

        public string m_title;

        public string m_subtitle;

        /// <summary>
        /// Nothing blanks the confirm label, but HandleAction still passes the value to
        /// ProcessAction.
        /// </summary>
        public MenuPanel.MenuOptionAction m_confirmAction;

        public string m_confirm;

        public MenuPanel.MenuOptionAction m_cancelAction;

        public string m_cancel;

        /// <summary>
        /// Read only for InadequateFramerate dialogs answered with Resume.
        /// </summary>
        public GameObject m_pushMenuPrefab;

        /// <summary>
        /// When set, the confirm label is platform-localized for a gamepad if one is connected.
        /// </summary>
        public bool m_detectConnectedController;

        public ErrorDialogDef()
        {
        }
    }

    /// <summary>
    /// Unity stores enum fields by numeric value, so inserting or reordering members changes the
    /// type of already configured m_errors entries.
    /// </summary>
    [Serializable]
    public enum ErrorDialogType
    {
        ControllerDisconnect,
        SignInChange,
        CorruptSave,
        NoFreeSpace,
        NoProfile,
        CoopJoin,
        SignInforHelp,
        CoopJoinPS4,
        InadequateFramerate,
        PromptForPlayer1Control,
        PromptForPlayer2Control,
        PromptForKeyBinding,
        InadequateTitleFramerate
    }
}
