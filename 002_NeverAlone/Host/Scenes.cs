using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using NeverAlone.Mobile;
using NeverAlone.UI;
using MIVIRO.UI;

namespace NeverAlone.Host
{
    // The game's build list and what its scenes and prefabs hold, as the editor would have them:
    // the boot scene (the Game object with its prefabs, the logo screens and the title's zone),
    // the main menu, the chapters named by menus.txt and zonedefs.txt, and the UIManager prefab
    // that Game loads from Resources. Only the objects and values that the code looks up are made.
    public static partial class Scenes
    {
        // Gives the build list and the prefabs; data is the folder for the profile and settings
        // (persistentDataPath), or null for a fresh one.
        public static void Register(string data)
        {
            if (data != null)
                Application.persistentDataPath = Directory.CreateDirectory(data).FullName;
            string[] layers = { "Characters", "Enemies", "Triggers", "AudioListener" };
            for (int i = 0; i < layers.Length; ++i)
                Engine.SetLayerName(8 + i, layers[i]);
            // QualityManager.LoadDeviceSpecificResource names them by the screen: a phone or a
            // tablet, the virtual gamepad also by the tablet's size.
            UIManager ui = UIManagerPrefab();
            VirtualGamepad gamepad = GamepadPrefab();
            foreach (string device in new[] { "Mobile", "Tablet" })
                Engine.AddResource("Mobile/UIManager" + device, ui);
            foreach (string device in new[] { "Mobile", "Tablet_small", "Tablet_medium", "Tablet_large" })
                Engine.AddResource("Mobile/VirtualGamepad" + device, gamepad);

            // Scene names by build index, as the game reads them: menus.txt gives each chapter's
            // index and zone, zonedefs.txt each zone's map name; the default zone is the title's.
            ZoneDefList zones = new ZoneDefList(FilePaths.ZoneDefsFilename);
            var zoneIds = new SortedDictionary<int, int> { { 0, zones.FindDefaultZone() }, { 1, zones.FindDefaultZone() } };
            new JSONFile().Load(FilePaths.MenuPath, () => { }, entry =>
                zoneIds[JSONUtil.GetInt(entry, "INDEX", 0)] = JSONUtil.GetInt(entry, "ID", 0));
            GameObject[] prefabs = GamePrefabs();
            TitleMenuUIPage title = TitlePage();
            int count = zoneIds.Keys.Max() + 1;
            for (int i = 0; i < count; ++i)
            {
                int index = i, zone;
                zoneIds.TryGetValue(i, out zone);
                ZoneDef def = zones.FindByID(zone) as ZoneDef;
                Engine.AddScene(i == 0 ? "Boot" : def != null ? def.Mapname : "Scene" + i, () => Scene(index, zone, prefabs, title));
            }
        }

        // The boot scene holds the Game, which is kept over loads; every scene holds, but for the
        // indices that the data names no zone for, its zone; the boot scene and the main menu the
        // title.
        static void Scene(int index, int zoneId, GameObject[] prefabs, TitleMenuUIPage title)
        {
            if (index == 0)
            {
                Set(new GameObject("Game").AddComponent<Game>(), "m_prefabs", prefabs);
                // The analytics plug-in, whose tracker the game sends each checkpoint's frame
                // rates through; it keeps the hits and sends nothing.
                new GameObject("Analytics").AddComponent<Analytics>();
            }
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // It puts the frame on the screen, through its linear-to-gamma material when the
            // quality asks for that correction.
            camera.AddComponent<ColorCorrectionCamera>().m_linearToGamma = new Material(Shader.Find("Hidden/LinearToGamma")) { name = "LinearToGamma" };
            if (index > 1 && zoneId != 0)
                CameraRig(camera);
            GameObject events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<StandaloneInputModule>();
            Audio();
            if (zoneId != 0)
                new GameObject("Zone").AddComponent<Zone>().m_zoneID = zoneId;
            if (index <= 1)
            {
                Logos(index == 0 ? new[] { "PublisherLogo", "DeveloperLogo", "EngineLogo" } : new string[0]);
                Set(new GameObject("TitleMenuInitializer").AddComponent<TitleMenuInitializeBehavior>(), "m_titleUIPagePrefab", title);
            }
        }

        // A level's camera rig, which the zone's camera manager and checkpoints drive: the dynamic
        // and locked cameras, the transition controller, the shake, depth of field, and under it
        // the orthographic GUI camera that keeps the aspect ratio with its bars.
        static void CameraRig(GameObject camera)
        {
            camera.AddComponent<DynamicCamera>();
            camera.AddComponent<LockedCamera>();
            camera.AddComponent<CameraTransitionController>();
            camera.AddComponent<CameraShake>();
            camera.AddComponent<DepthOfField34>();
            GameObject gui = Child(camera, "GUICamera");
            Camera ortho = gui.AddComponent<Camera>();
            ortho.orthographic = true;
            AspectRatio aspect = gui.AddComponent<AspectRatio>();
            aspect.m_orthoCamera = ortho;
            aspect.m_top = Child(gui, "Top");
            aspect.m_bottom = Child(gui, "Bottom");
            camera.AddComponent<ZoneCamera>();
        }

        // The objects that Game instantiates under itself.
        static GameObject[] GamePrefabs()
        {
            GameFramerateStats stats = Prefab<GameFramerateStats>();
            stats.m_framerateStats = new FramerateStats();
            return new[]
            {
                Prefab<SaveLoadManager>().gameObject, Prefab<GamestateManager>().gameObject,
                Prefab<PlayerHealthManager>().gameObject, stats.gameObject,
            };
        }

        static T Prefab<T>() where T : Component
        {
            return Engine.CreatePrefab(typeof(T).Name).AddComponent<T>();
        }

        static void Audio()
        {
            AudioController audio = new GameObject("AudioController").AddComponent<AudioController>();
            foreach (string name in new[] { "Master", "Master/Title", "Master/Title/Music", "Master/Title/Ambient", "Master/Game",
                "Master/Game/Sound", "Master/Game/Ambient", "Master/Game/Music", "Master/Game/Voice", "Master/Menu",
                "Master/Menu/Music", "Master/Menu/Sound" })
                audio.AudioCategories.Add(new AudioCategory { Name = name });
            // The menu sounds, in the last category.
            foreach (string item in new[] { "SFX_Menu_Accept", "SFX_Menu_Cancel", "SFX_Menu_Slider", "SFX_Menu_Highlight" })
                audio.AudioCategories[audio.AudioCategories.Count - 1].AudioItems.Add(new AudioItem { Name = item });
        }

        // The logos, each fading in and out over two seconds, over a background that fades in
        // over the first second and holds until they are done; the main menu has the fade alone,
        // which takes the game from Loading to Starting.
        static void Logos(string[] names)
        {
            LogoScreens logos = new GameObject("LogoScreens").AddComponent<LogoScreens>();
            Set(logos, "m_backgroundTexture", Texture("Background"));
            logos.m_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            if (names.Length > 0)
                logos.m_curve.AddKey(2f * names.Length, 1f);
            var screens = new List<LogoScreens.LogoScreen>();
            foreach (string name in names)
                screens.Add(new LogoScreens.LogoScreen
                {
                    m_logo = Texture(name),
                    m_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1.5f, 1f), new Keyframe(2f, 0f)),
                });
            Set(logos, "m_logoScreens", screens);
        }

        static Texture2D Texture(string name)
        {
            return new Texture2D(512, 256) { name = name };
        }

        // The title page that the scene's initializer pushes onto the UIManager's canvas; Play
        // on it (its button, or a controller's Jump) shows the message page, whose dismissal
        // starts a new game.
        static TitleMenuUIPage TitlePage()
        {
            TitleMenuUIPage title = Page<TitleMenuUIPage>("TitleMenu", "UI.Play", "Play");
            Set(title, "m_bestExperiencePrefab", Page<MessageUIPage>("BestExperience", "UI.BestExperience", "Dismiss"));
            return title;
        }

        // A uGUI page prefab with one localized text; with a method named, the text is a button
        // that calls that method of the page.
        static T Page<T>(string name, string text, string click = null) where T : MenuUIPage
        {
            GameObject page = Engine.CreatePrefab(name);
            page.AddComponent<CanvasGroup>();
            T behaviour = page.AddComponent<T>();
            GameObject label = Child(page, "Text");
            label.AddComponent<UnityEngine.UI.Text>();
            Set(label.AddComponent<LocalizeText>(), "m_locId", text);
            if (click != null)
                TapButton(label, behaviour, click);
            return behaviour;
        }

        // A uGUI button on that graphic, as the editor binds it: a click (a tap) calls the
        // target's method. Its rectangle is the RectTransform's default, 100 pixels square, in
        // the middle of its page, which is the middle of the screen.
        static void TapButton(GameObject graphic, Object target, string method)
        {
            Engine.AddPersistentListener(graphic.AddComponent<UnityEngine.UI.Button>().onClick, target, method);
        }

        static UIManager UIManagerPrefab()
        {
            GameObject go = Engine.CreatePrefab("UIManager");
            UIManager ui = go.AddComponent<UIManager>();
            // ErrorHandler.Instance looks for the error handler beside the UIManager.
            ErrorHandler errors = go.AddComponent<ErrorHandler>();
            // An NGUI root: the menus go under its menu root, which the pause menu clears; the
            // HUD's widgets and the credits beside it. The uGUI canvas is beside it, unscaled.
            GameObject ngui = Child(go, "NGUI");
            ngui.AddComponent<UIRoot>();
            ui.m_root = Child(ngui, "Root").transform;
            GameObject hud = Child(ngui, "HUD");
            ui.m_creditsContainer = Child(ngui, "Credits");
            // The NGUI camera that draws it, on the UI layer.
            GameObject uiCamera = Child(ngui, "Camera");
            uiCamera.layer = 5;
            uiCamera.AddComponent<Camera>().cullingMask = 1 << 5;
            uiCamera.AddComponent<UICamera>();
            ui.m_subtitle = Child(hud, "Subtitle").AddComponent<UILabel>();
            ui.m_background = Fader(hud, "Background");
            Overlays(ui, hud);

            // The NGUI loading screen: the chapter's quote and attribution, or with an insight
            // its quote, caption and thumbnail; the uGUI loading page goes over it.
            GameObject loading = Fader(hud, "LoadingScreen").gameObject;
            ui.m_loadingScreen = loading.GetComponent<UIWidget>();
            ui.m_loadingNoInsight = Child(loading, "NoInsight").AddComponent<UIWidget>();
            ui.m_loadingQuoteNoInsight = Label(ui.m_loadingNoInsight.gameObject, "Quote");
            ui.m_loadingAttr = Label(ui.m_loadingNoInsight.gameObject, "Attribution");
            ui.m_loadingInsight = Child(loading, "Insight").AddComponent<UIWidget>();
            ui.m_loadingQuoteInsight = Label(ui.m_loadingInsight.gameObject, "Quote");
            ui.m_loadingCaption = Label(ui.m_loadingInsight.gameObject, "Caption");
            ui.m_loadingImage = Child(ui.m_loadingInsight.gameObject, "Thumbnail").AddComponent<UITexture>();
            LoadingUIPage page = Engine.CreatePrefab("LoadingPage").AddComponent<LoadingUIPage>();
            page.gameObject.AddComponent<CanvasGroup>();
            GameObject progress = Child(page.gameObject, "InProgress");
            progress.AddComponent<UnityEngine.UI.Text>();
            Set(page, "m_inProgressBehavior", progress.AddComponent<LoadingInProgressBehavior>());
            // The buttons, shown once the scene has loaded: the one that launches it.
            GameObject buttons = Child(page.gameObject, "Buttons");
            buttons.AddComponent<CanvasGroup>().alpha = 0f;
            Set(page, "m_buttonGroupFader", buttons.AddComponent<CanvasGroupFadingBehavior>());
            GameObject launch = Child(buttons, "Launch");
            launch.AddComponent<UnityEngine.UI.Image>();
            TapButton(launch, page, "LaunchScene");
            Set(page, "m_newInsightsIcon", Child(page.gameObject, "NewInsights"));
            Set(ui, "m_loadingUIPagePrefab", page);

            GameObject canvas = Child(go, "Canvas");
            canvas.AddComponent<Canvas>();
            ui.m_canvasRoot = canvas.transform;
            ui.m_uiStack = canvas.AddComponent<UIStack>();
            // The cinematics' skip button, faded out until a cinematic shows it.
            GameObject skip = Child(canvas, "CinematicSkip");
            skip.AddComponent<CanvasGroup>().alpha = 0f;
            Set(ui, "m_cinematicSkipButton", skip.AddComponent<CinematicSkipButton>());
            ErrorDialogs(errors, ngui);
            CreditsPanel(ui, ngui);
            // The sign-in prompt that showing the achievements on the desktop puts on the canvas.
            ui.m_promptSocialLoginPagePrefab = Page<ErrorUIPage>("PromptSocialLogin", "UI.PromptSocialLogin");
            // The pause menu that a pause puts on the canvas, its quit popup, the insights menu that
            // the loading page opens and the insight video (Menus.cs).
            ui.m_pauseMenuPrefab = PauseMenu().transform;
            ui.m_confirmQuitPagePrefab = Confirm("ConfirmQuit");
            ui.m_insightsMenuPrefab = InsightsMenu().transform;
            ui.m_inightVideo = InsightVideo();
            return ui;
        }

        // The HUD's NGUI overlays: the tooltip with its key caps, the insight icon and its call
        // to action, the co-op popup and the save icon; and the page shown when a controller goes.
        static void Overlays(UIManager ui, GameObject hud)
        {
            ui.m_tooltip = Fader(hud, "Tooltip");
            GameObject tip = ui.m_tooltip.gameObject;
            ui.m_tooltipTextMouseKey = Child(tip, "TextMouseKey").AddComponent<UILabel>();
            ui.m_tooltipTextGamepad = Child(tip, "TextGamepad").AddComponent<UILabel>();
            ui.m_tooltipBtnC = Child(tip, "KeyC").AddComponent<UITexture>();
            ui.m_tooltipBtnL = Child(tip, "KeyL").AddComponent<UITexture>();
            ui.m_tooltipBtnR = Child(tip, "KeyR").AddComponent<UITexture>();
            ui.m_tooltipBtnCText = Child(ui.m_tooltipBtnC.gameObject, "Text").AddComponent<UILabel>();
            ui.m_tooltipBtnLText = Child(ui.m_tooltipBtnL.gameObject, "Text").AddComponent<UILabel>();
            ui.m_tooltipBtnRText = Child(ui.m_tooltipBtnR.gameObject, "Text").AddComponent<UILabel>();

            GameObject icon = Fader(hud, "InsightIcon").gameObject;
            ui.m_insightIcon = icon.GetComponent<UIWidget>();
            ui.m_insightIconTitle = Child(icon, "Title").AddComponent<UILabel>();
            ui.m_insightIconGlyphBkgd = Child(icon, "Glyph").AddComponent<UITexture>();
            ui.m_insightIconGlyphText = Child(ui.m_insightIconGlyphBkgd.gameObject, "Text").AddComponent<UILabel>();
            ui.m_insightTooltip = Fader(hud, "InsightCallToAction");
            ui.m_insightTexture = Child(ui.m_insightTooltip.gameObject, "Thumbnail").AddComponent<UITexture>();
            ui.m_insightAction = Child(ui.m_insightTooltip.gameObject, "Action").AddComponent<UILabel>();

            ui.m_coopPopup = Fader(hud, "CoopPopup");
            ui.m_coopGlyphBkgd = Child(ui.m_coopPopup.gameObject, "Glyph").AddComponent<UITexture>();
            ui.m_coopGlyphText = Child(ui.m_coopGlyphBkgd.gameObject, "Text").AddComponent<UILabel>();

            ui.m_savingIcon = Child(hud, "SavingIcon").AddComponent<UITexture>();
            ui.m_savingIcon.gameObject.AddComponent<TweenAlpha>();
            ui.m_savingIcon.gameObject.AddComponent<TweenRotation>();
            ui.m_softSaveIcon = Texture("SoftSaveIcon");
            ui.m_hardSaveIcon = Texture("HardSaveIcon");

            ui.m_controllerDisconnectedPagePrefab = Page<ErrorUIPage>("ControllerDisconnected", "UI.PressAToContinue");
        }

        // The error dialogs for what the game raises: a damaged profile, which only deleting it
        // closes; no room to save; the key binding prompt, which Pause cancels. The dialog is an
        // NGUI widget that fades in briefly under the root node, with its title, texts and button
        // labels.
        static void ErrorDialogs(ErrorHandler errors, GameObject ngui)
        {
            errors.m_errors = new[]
            {
                DialogDef(ErrorHandler.ErrorDialogType.CorruptSave, "UI.Error.CorruptSave", MenuPanel.MenuOptionAction.DeleteCorruptedData, "UI.Delete", MenuPanel.MenuOptionAction.Nothing, null),
                DialogDef(ErrorHandler.ErrorDialogType.NoFreeSpace, "UI.Error.NoFreeSpace", MenuPanel.MenuOptionAction.Resume, "UI.Ok", MenuPanel.MenuOptionAction.Nothing, null),
                DialogDef(ErrorHandler.ErrorDialogType.PromptForKeyBinding, "UI.Error.PromptForKeyBinding", MenuPanel.MenuOptionAction.Nothing, null, MenuPanel.MenuOptionAction.CancelRebind, "UI.Back"),
            };
            GameObject go = Engine.CreatePrefab("ErrorDialog");
            FadeIn(go);
            ErrorDialog dialog = go.AddComponent<ErrorDialog>();
            dialog.m_title = Localized(go, "Title", true);
            dialog.m_subtitle = Localized(go, "Subtitle", false);
            dialog.m_extraTitle = Localized(go, "ExtraTitle", true);
            dialog.m_extraSubtitle = Localized(go, "ExtraSubtitle", false);
            dialog.m_confirm = Localized(go, "Confirm", true);
            dialog.m_cancel = Localized(go, "Cancel", true);
            errors.m_errorDialogPrefab = go;
            errors.m_errorRootNode = Child(ngui, "Errors").AddComponent<UIWidget>();
        }

        // A dialog's title and text are key + ".Title" and key + ".Description".
        static ErrorHandler.ErrorDialogDef DialogDef(ErrorHandler.ErrorDialogType type, string key, MenuPanel.MenuOptionAction confirmAction, string confirm, MenuPanel.MenuOptionAction cancelAction, string cancel)
        {
            return new ErrorHandler.ErrorDialogDef
            {
                m_type = type, m_title = key + ".Title", m_subtitle = key + ".Description",
                m_confirmAction = confirmAction, m_confirm = confirm, m_cancelAction = cancelAction, m_cancel = cancel,
            };
        }

        static LocalizeUpperCase Localized(GameObject parent, string name, bool upper)
        {
            LocalizeUpperCase localize = Label(parent, name).GetComponent<LocalizeUpperCase>();
            localize.m_uppercase = upper;
            localize.m_platformize = true;
            return localize;
        }

        // The credits: an NGUI menu panel that fades in, its text in a label that rolls up the
        // screen over the credits' minute (less on a lower screen); and the black screen that
        // fades away after them or an insight video.
        static void CreditsPanel(UIManager ui, GameObject ngui)
        {
            GameObject go = Engine.CreatePrefab("Credits");
            go.AddComponent<UIWidget>().alpha = 0f;
            TweenAlpha fade = go.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.enabled = false;
            ui.m_creditsMenuPrefab = go.AddComponent<MenuPanel>();
            CreditsMenu credits = go.AddComponent<CreditsMenu>();
            credits.m_credits = new TextAsset("CREDITS\n\nThank you for playing");
            credits.m_creditsLabel = Child(go, "Text").AddComponent<UILabel>();
            TweenAnchoredPosition roll = credits.m_creditsLabel.gameObject.AddComponent<TweenAnchoredPosition>();
            roll.enabled = false;
            Set(credits, "m_tween", roll);

            ui.m_simpleBlack = Child(ngui, "Black").AddComponent<UITexture>();
            ui.m_simpleBlack.alpha = 0f;
            TweenAlpha black = ui.m_simpleBlack.gameObject.AddComponent<TweenAlpha>();
            black.to = 0f;
            black.enabled = false;
        }

        // An NGUI widget that fades in and out.
        static TweenAlpha Fader(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<UIWidget>();
            TweenAlpha fade = go.AddComponent<TweenAlpha>();
            fade.from = 0f;
            return fade;
        }

        static UILabel Label(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<LocalizeUpperCase>();
            return go.AddComponent<UILabel>();
        }

        // The touch pad as its NGUI prefab holds it: the root (UIRoot, its panel, the UI camera and
        // the pad), a screen-wide catcher for the touches that reach no button, and the layouts
        // "Default" and "Alternate", each with its d-pad (the joystick with its display, nub and
        // wedge, and the arrows), its action buttons and its pause button. The touchable widgets
        // have colliders on the UI layer that the camera sees; the joystick or an event trigger
        // calls the pad.
        static VirtualGamepad GamepadPrefab()
        {
            GameObject go = Engine.CreatePrefab("VirtualGamepad");
            go.AddComponent<UIRoot>();
            go.AddComponent<UIPanel>();
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 1f;
            camera.cullingMask = 1 << UILayer;
            go.AddComponent<UICamera>();
            VirtualGamepad pad = go.AddComponent<VirtualGamepad>();
            UIWidget screen = Widget(go, "Screen", -10, go.transform, 0f, 0f, 1f, 1f);
            screen.gameObject.AddComponent<BoxCollider>();
            Trigger(screen, pad.OnScreenPress, pad.OnScreenRelease, pad.OnScreenDrag);
            GamepadLayout(pad, "Default", 0f);
            GamepadLayout(pad, "Alternate", 90f);
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = UILayer;
            return pad;
        }

        const int UILayer = 5;

        // A layout that fills the screen; the action buttons sit at the bottom right, lifted by
        // `lift` pixels.
        static void GamepadLayout(VirtualGamepad pad, string name, float lift)
        {
            UIWidget widget = Widget(pad.gameObject, name, 0, pad.transform, 0f, 0f, 1f, 1f);
            GameObject layout = widget.gameObject;
            VirtualGamepadLayout pads = layout.AddComponent<VirtualGamepadLayout>();
            pads.m_dpadMinX = 0.15f;
            pads.m_dpadMinY = 0.25f;
            pads.m_dpadMaxX = 0.45f;
            pads.m_dpadMaxY = 0.6f;

            // The d-pad: its centre stands where its left and bottom anchors put it.
            UIWidget dpad = Widget(layout, "DPad", 10, null, 0f, 0f, 0f, 0f);
            dpad.width = dpad.height = 240;
            dpad.leftAnchor = new UIRect.AnchorPoint(pads.m_dpadMinX) { target = layout.transform, absolute = -120 };
            dpad.bottomAnchor = new UIRect.AnchorPoint(pads.m_dpadMinY) { target = layout.transform, absolute = -120 };
            pads.m_dpadPanel = Panel(dpad);
            UIWidget stick = Widget(dpad.gameObject, "Joystick", 11, null, 0f, 0f, 0f, 0f);
            stick.width = stick.height = 160;
            stick.gameObject.AddComponent<BoxCollider>();
            VirtualJoystick joystick = pads.m_joystick = stick.gameObject.AddComponent<VirtualJoystick>();
            joystick.m_layoutWidget = widget;
            joystick.m_dpad = dpad.transform;
            joystick.onPress = new EventDelegate(pad.OnJoystickPress);
            joystick.onRelease = new EventDelegate(pad.OnJoystickRelease);
            joystick.onDrag = new EventDelegate(pad.OnJoystickDrag);
            // The stick's strength over its travel: Low, Normal and High sensitivity.
            joystick.m_inputCurves = new List<AnimationCurve>
            {
                new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0.6f)),
                new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)),
                new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 1f)),
            };
            Panel(Widget(stick.gameObject, "Display", 11, null, 0f, 0f, 0f, 0f));
            joystick.m_nub = Widget(stick.gameObject, "Nub", 12, null, 0f, 0f, 0f, 0f).gameObject;
            joystick.m_wedge = Widget(stick.gameObject, "Wedge", 12, null, 0f, 0f, 0f, 0f).gameObject;
            Arrow(dpad, "Left", InputAction.Action.Left, pad.OnDpadLPress, pad.OnDpadLRelease);
            Arrow(dpad, "Right", InputAction.Action.Right, pad.OnDpadRPress, pad.OnDpadRRelease);
            Arrow(dpad, "Up", InputAction.Action.Up, pad.OnDpadUPress, pad.OnDpadURelease);
            Arrow(dpad, "Down", InputAction.Action.Down, pad.OnDpadDPress, pad.OnDpadDRelease);

            UIWidget actions = Widget(layout, "ActionButtons", 20, layout.transform, 0f, 0f, 1f, 1f);
            pads.m_actionButtonsPanel = Panel(actions);
            Button(actions, "A", 150f, 90f + lift, InputAction.Action.Jump, pad.OnButtonAPress, pad.OnButtonARelease);
            Button(actions, "B", 70f, 170f + lift, InputAction.Action.Special, pad.OnButtonBPress, pad.OnButtonBRelease);
            Button(actions, "X", 230f, 170f + lift, InputAction.Action.Interact, pad.OnButtonXPress, pad.OnButtonXRelease);
            UIWidget y = Button(actions, "Y", 150f, 250f + lift, InputAction.Action.Toggle, pad.OnButtonYPress, pad.OnButtonYRelease);
            y.gameObject.AddComponent<UIButton>();
            VirtualGamepadPlayerButton player = y.gameObject.AddComponent<VirtualGamepadPlayerButton>();
            player.m_displayForGirlPlayer = Child(y.gameObject, "Girl");
            player.m_displayForCompanionPlayer = Child(y.gameObject, "Companion");
            UIWidget bola = Button(actions, "Bola", 70f, 330f + lift, InputAction.Action.Horizontal2, pad.OnButtonBolaPress, pad.OnButtonBolaRelease);
            bola.GetComponent<VirtualGamepadActionButton>().m_actions |= InputAction.ToMask(InputAction.Action.Vertical2);

            UIWidget pause = Widget(layout, "Pause", 20, layout.transform, 0f, 0f, 1f, 1f);
            pads.m_pause = Panel(pause);
            UIWidget pauseButton = Widget(pause.gameObject, "PauseButton", 21, layout.transform, 1f, 1f, 1f, 1f, -80, -80, -20, -20);
            pauseButton.gameObject.AddComponent<BoxCollider>();
            Trigger(pauseButton, pad.OnPausePress, pad.OnPauseRelease, null);
        }

        // A widget under parent; with a target, anchored to it (relative left, bottom, right, top,
        // plus the absolute offsets).
        static UIWidget Widget(GameObject parent, string name, int depth, Transform target, float l, float b, float r, float t, int al = 0, int ab = 0, int ar = 0, int at = 0)
        {
            UIWidget w = Child(parent, name).AddComponent<UIWidget>();
            w.depth = depth;
            if (target != null)
            {
                w.leftAnchor = new UIRect.AnchorPoint(l) { target = target, absolute = al };
                w.bottomAnchor = new UIRect.AnchorPoint(b) { target = target, absolute = ab };
                w.rightAnchor = new UIRect.AnchorPoint(r) { target = target, absolute = ar };
                w.topAnchor = new UIRect.AnchorPoint(t) { target = target, absolute = at };
            }
            return w;
        }

        // A panel of the pad that fades in and out.
        static VirtualGamepadPanel Panel(UIWidget widget)
        {
            TweenAlpha fade = widget.gameObject.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.to = 1f;
            fade.duration = 0.2f;
            fade.enabled = false;
            return widget.gameObject.AddComponent<VirtualGamepadPanel>();
        }

        static void Trigger(UIWidget widget, EventDelegate.Callback press, EventDelegate.Callback release, EventDelegate.Callback drag)
        {
            UIEventTrigger trigger = widget.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(trigger.onPress, press);
            EventDelegate.Add(trigger.onRelease, release);
            if (drag != null)
                EventDelegate.Add(trigger.onDrag, drag);
        }

        // An action button, 70 pixels wide, its centre dx from the right and dy from the bottom
        // of the screen; it pulses while the game prompts for its action.
        static UIWidget Button(UIWidget panel, string name, float dx, float dy, InputAction.Action action, EventDelegate.Callback press, EventDelegate.Callback release)
        {
            Transform layout = panel.transform.parent;
            UIWidget w = Widget(panel.gameObject, name, 21, layout, 1f, 0f, 1f, 0f, (int)-dx - 35, (int)dy - 35, (int)-dx + 35, (int)dy + 35);
            w.gameObject.AddComponent<BoxCollider>();
            ActionButton(w, action);
            Trigger(w, press, release, null);
            return w;
        }

        // A d-pad arrow: it lights while the stick points its way; the pad's fake presses reach it.
        static void Arrow(UIWidget dpad, string name, InputAction.Action action, EventDelegate.Callback press, EventDelegate.Callback release)
        {
            UIWidget w = Widget(dpad.gameObject, name, 12, null, 0f, 0f, 0f, 0f);
            ActionButton(w, action);
            Trigger(w, press, release, null);
        }

        static void ActionButton(UIWidget w, InputAction.Action action)
        {
            TweenScale pulse = w.gameObject.AddComponent<TweenScale>();
            pulse.to = Vector3.one * 1.2f;
            pulse.style = UITweener.Style.PingPong;
            pulse.duration = 0.5f;
            pulse.enabled = false;
            w.gameObject.AddComponent<VirtualGamepadActionButton>().m_actions = InputAction.ToMask(action);
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // Sets a serialized field that the inspector shows but the code keeps private (also one
        // that a base class declares).
        static void Set(object target, string field, object value)
        {
            FieldInfo info = null;
            for (System.Type t = target.GetType(); info == null; t = t.BaseType)
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            info.SetValue(target, value);
        }
    }
}
