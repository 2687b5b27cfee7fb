/*
 * Runs the game's Android-facing code through the test engine and checks what each part does: the
 * back button against the UI stack and the game state, the forward camera's frame rate, sleep
 * timeout and focus pause, the splash forwarder waiting on the expansion file, the
 * storage-permission flow, the battery monitor, the camera border markers and the short pause
 * after a cinematic. Java calls go to delegates assigned to AndroidDevice.Java, so each test plays
 * the device side itself and calls the captured AndroidJavaProxy listeners as the platform would.
 * Private fields that a scene would fill are set by reflection inside Engine.Build. Each test
 * starts from Boot.Start or TouchGamepadTests.InChapter.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.Mobile;
using NeverAlone.UI;
using MIVIRO.UI;
using Xunit;

namespace NeverAlone.Tests
{
    /// <summary>
    /// Each fact advances the game explicitly with Engine.Step, Engine.Run or Boot.Frames, so every
    /// assertion reads the state after a known amount of updating.
    /// </summary>
    public class AndroidTests
    {
        // A page on the UI's stack that notes when it is taken off.
        class Page : IUIPage
        {
            /// <summary>
            /// Only OnPop sets this, so the back-button test can tell that the stack removed the
            /// page through its pop path rather than merely hiding it.
            /// </summary>
            public bool Popped;
            public bool Active { get; set; }
            public void OnPush(bool doTransition) { }
            public void OnPop(bool doTransition) { Popped = true; }
            public void OnShow(bool doTransition) { }
            public void OnHide(bool doTransition) { }
        }

        [Fact]
        public void TheBackButtonTakesThePageOffAndAnswersByTheGamesState()
        {
            // In a chapter a back press counts as in-game, so the first half expects
            // CheckForBackButtonDownInGame to be true.
            TouchGamepadTests.InChapter();
            // The manager's own stack is used, so the key press reaches the page by the same path
            // the game's pages take.
            UIStack stack = Game.AcquireComponent<UIManager>().m_uiStack;
            var page = new Page();
            stack.Push(page);

            // Escape stands for the back button here, and one step is enough for the press to pop
            // the page and register as down.
            Input.PressKey(KeyCode.Escape);
            Engine.Step(Boot.Dt);
            Assert.True(page.Popped);
            // A count of 0 shows that the press removed the one pushed page and nothing was left
            // behind.
            Assert.Equal(0, stack.Count);
            // The down is reported to the game side only, not to the UI side, because the state is
            // the chapter.
            Assert.True(BELVONIAAndroidInputSystem.CheckForBackButtonDownInGame());
            Assert.False(BELVONIAAndroidInputSystem.CheckForBackButtonDownUI());
            // On the next step the key is up: up reads true both globally and in-game, and down is
            // no longer reported, so the down flags last one step.
            Engine.Step(Boot.Dt);
            Assert.True(BELVONIAAndroidInputSystem.CheckForBackButtonUpGlobal());
            Assert.True(BELVONIAAndroidInputSystem.CheckForBackButtonUpInGame());
            Assert.False(BELVONIAAndroidInputSystem.CheckForBackButtonDownGlobal());

            // While a scene loads the press is the UI's, and the game leaves its pages alone.
            stack.Push(page = new Page());
            // Switching to Loading before the press moves the back button to the UI side.
            GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Loading);
            Input.PressKey(KeyCode.Escape);
            Engine.Step(Boot.Dt);
            Assert.True(BELVONIAAndroidInputSystem.CheckForBackButtonDownUI());
            Assert.False(BELVONIAAndroidInputSystem.CheckForBackButtonDownInGame());
            // The new page stays on the stack, because during loading the press is answered
            // without popping anything.
            Assert.False(page.Popped);
        }

        [Fact]
        public void TheCameraKeepsTheScreenAwakeSetsTheFrameRateAndPausesWhenTheAppLosesFocus()
        {
            TouchGamepadTests.InChapter();
            // The device model is set before the camera component is added, and with it the test
            // expects 30 frames per second.
            SystemInfo.deviceModel = "NVIDIA SHIELD Tablet";
            AudioController audio = Object.FindObjectOfType<AudioController>();
            // A Wind item is registered in the game sound category and played, so that the loss of
            // focus below has a live audio object whose pause can be checked.
            audio.AudioCategories.Find(c => c.Name == "Master/Game/Sound").AudioItems.Add(new AudioItem { Name = "Wind" });
            AudioObject wind = AudioController.Play("Wind");
            // Adding the camera component and stepping once is what applies the frame rate, the
            // sleep timeout and the orientation locks checked next.
            Camera.main.gameObject.AddComponent<BELVONIAForwardCamera>();
            Engine.Step(Boot.Dt);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            // Both autorotation flags must be off, so the screen can turn neither to landscape
            // left nor to portrait.
            Assert.True(Screen.autorotateToLandscapeLeft == false && Screen.autorotateToPortrait == false);

            // Awake for the default two minutes, then the system's setting for ten seconds (the
            // game run eight times as fast, in two-second frames and physics steps).
            Time.timeScale = 8f;
            // With timeScale 8, each 0.25-second real step is 2 game seconds, which matches the
            // 2-second fixed step.
            Time.fixedDeltaTime = 2f;
            // Dividing by 8 turns game seconds into real seconds: with a default of 120 the run
            // lasts 122 / 8 = 15.25 s, or 61 steps of 0.25, and ends two game seconds past the
            // timeout.
            Engine.Run((BELVONIADeviceCapabilities.GetDefaultSleepTimeoutSeconds() + 2f) / 8f, 0.25f);
            Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
            // Ten game seconds more, which is 1.25 real seconds or 5 steps, and the screen is kept
            // awake again.
            Engine.Run(10f / 8f, 0.25f);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            // Time runs at normal speed again before the focus check.
            Time.timeScale = 1f;

            // Losing focus is expected to pause both the game state and the wind sound started
            // above.
            Engine.Focus(false);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            Assert.True(wind.IsPaused(false));
        }

        // The splash's forwarder: its grid of ten progress dots and its fader.
        static BELVONIASceneForwarder Forwarder(string scene)
        {
            // The forwarder is filled inside the Engine.Build callback and returned after it, so
            // callers get it once the build has run.
            BELVONIASceneForwarder forwarder = null;
            Engine.Build(() =>
            {
                // The grid with ten Dot children, each holding a UITexture and parented without
                // keeping its world position, is built in the same Build call as the forwarder
                // that the test later reads through uiGrid.
                GameObject grid = new GameObject("OBB Loading Grid");
                for (int i = 0; i < 10; ++i)
                    new GameObject("Dot" + i).AddComponent<UITexture>().transform.SetParent(grid.transform, false);
                GameObject splash = new GameObject("Splash");
                splash.AddComponent<CanvasGroup>();
                forwarder = splash.AddComponent<BELVONIASceneForwarder>();
                forwarder.sceneName = scene;
                forwarder.dotTexture = new Texture2D(4, 4);
                // m_fader is private, so reflection assigns the fader added to the same object; if
                // the field is renamed, GetField returns null and SetValue throws.
                typeof(BELVONIASceneForwarder).GetField("m_fader", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(forwarder, splash.AddComponent<CanvasGroupFadingBehavior>());
            });
            return forwarder;
        }

        /// <summary>
        /// Places a file in the expansion-file folder so the forwarder has something to find.
        /// </summary>
        static void PutExpansionFile()
        {
            // The directory is created first because File.WriteAllBytes throws when the folder is
            // missing, and CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(GooglePlayDownloader.ExpansionFilePath);
            // The name follows Android's main.<version>.<package>.obb form for expansion files,
            // and the content is 64 bytes.
            File.WriteAllBytes(Path.Combine(GooglePlayDownloader.ExpansionFilePath, "main.1.com.example.game.obb"), new byte[64]);
        }

        [Fact]
        public void TheSplashGoesOnToTheSceneOnceTheExpansionFileIsThere()
        {
            Boot.Start();
            PutExpansionFile();
            BELVONIASceneForwarder forwarder = Forwarder("Chapter1");
            // With the file present, the grid is expected to stay hidden after the first step.
            Engine.Step(Boot.Dt);
            Assert.False(forwarder.uiGrid.activeSelf);
            forwarder.ForwardScene();
            // 100 frames give the load time to finish, and no fetch request is counted because the
            // file was found.
            Boot.Frames(100);
            Assert.Equal("Chapter1", Application.loadedLevelName);
            Assert.Equal(0, GooglePlayDownloader.FetchRequests);

            // Without it the dots show and the store is asked; the scene follows the download.
            Boot.Start();
            forwarder = Forwarder("Chapter1");
            Engine.Step(Boot.Dt);
            forwarder.ForwardScene();
            // After 20 frames the dots are expected to show and the store to have been asked once,
            // while the Boot scene stays loaded.
            Boot.Frames(20);
            Assert.True(forwarder.uiGrid.activeSelf);
            Assert.Equal(1, GooglePlayDownloader.FetchRequests);
            Assert.Equal("Boot", Application.loadedLevelName);
            // Writing the file while the forwarder is still waiting lets it go on, and 100 frames
            // later Chapter1 is loaded.
            PutExpansionFile();
            Boot.Frames(100);
            Assert.Equal("Chapter1", Application.loadedLevelName);
        }

        // The device's Java side as far as the permission request goes: whether the permission is
        // held, and the listener of the last request, which the test answers.
        class PermissionDevice
        {
            /// <summary>
            /// This is the answer to HasPermission; the test flips it to act as the player granting
            /// the permission in the settings.
            /// </summary>
            public bool Granted;
            /// <summary>
            /// The listener is replaced on each request, so Invoke always reaches the listener of
            /// the latest request.
            /// </summary>
            public AndroidJavaProxy Listener;
            public int Requests;
            public int SettingsOpened;

            /// <summary>
            /// Matches the AndroidDevice.Java signature and returns null for every member except
            /// HasPermission.
            /// </summary>
            public object Java(string className, string member, object[] args)
            {
                if (member == "HasPermission")
                    return Granted;
                // The runnable runs at once on the calling thread, so work posted to the UI thread
                // is done before the call returns.
                if (member == "runOnUiThread")
                    ((AndroidJavaRunnable)args[0])();
                // A constructor call on the request class counts as one request, and args[2] is
                // taken as its listener.
                if (className == "com.albedor.unityplugins.RuntimePermissionsRequest" && member == "<init>")
                {
                    ++Requests;
                    Listener = (AndroidJavaProxy)args[2];
                }
                if (member == "OpenAppSettings")
                    ++SettingsOpened;
                return null;
            }
        }

        /// <summary>
        /// Builds a popup page with a CanvasGroup and a child Confirm button, and sets the private
        /// m_confirmButton by reflection as the scene would.
        /// </summary>
        static PermissionsPopupUIPage Popup(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<CanvasGroup>();
            PermissionsPopupUIPage page = go.AddComponent<PermissionsPopupUIPage>();
            GameObject button = new GameObject("Confirm");
            button.transform.SetParent(go.transform, false);
            typeof(PermissionsPopupUIPage).GetField("m_confirmButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(page, button.AddComponent<Button>());
            return page;
        }

        [Fact]
        public void TheStoragePermissionIsAskedForUntilGrantedAtRequestOrInSettings()
        {
            Boot.Start();
            var device = new PermissionDevice();
            // Java calls must reach the fake before the behaviour is built, because the first step
            // already counts a request.
            AndroidDevice.Java = device.Java;
            RequestPermissionsBehaviour request = null;
            PermissionsPopupUIPage retry = null, settings = null;
            int granted = 0;
            Engine.Build(() =>
            {
                retry = Popup("RequiresPermission");
                settings = Popup("AppSettingsPrompt");
                request = new GameObject("Permissions").AddComponent<RequestPermissionsBehaviour>();
                System.Type t = typeof(RequestPermissionsBehaviour);
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                t.GetField("m_requiresPermissionPage", flags).SetValue(request, retry);
                t.GetField("m_appSettingsPromptPage", flags).SetValue(request, settings);
            });
            // Counts the grant events; the test expects exactly one, and only once the permission
            // is held.
            request.OnRequestGranted.AddListener(() => ++granted);
            Engine.Step(Boot.Dt);
            // A single step is enough for the first request, with Granted still false.
            Assert.Equal(1, device.Requests);

            // Denied: the page that asks again; its button asks again.
            device.Listener.Invoke("OnRequestDenied", new object[] { MIVIRO.RuntimePermissions.c_writePermissionString, false });
            // A false second argument marks a plain denial, and after one step the retry page is
            // active.
            Engine.Step(Boot.Dt);
            Assert.True(retry.Active);
            // Calling RequestPermissions directly stands in for the retry button: it makes a
            // second request, and a fresh listener is captured.
            request.RequestPermissions();
            Assert.Equal(2, device.Requests);

            // Denied for good: the page that sends the player to the settings; granted there.
            device.Listener.Invoke("OnRequestDenied", new object[] { MIVIRO.RuntimePermissions.c_writePermissionString, true });
            // With true, meaning denied for good, the settings prompt is expected within five
            // frames.
            Boot.Frames(5);
            Assert.True(settings.Active);
            // This opens the app settings through the device; nothing has been granted yet.
            request.OpenAppSettings();
            Assert.Equal(1, device.SettingsOpened);
            Assert.Equal(0, granted);
            // Granting happens on the device side with no listener call, and within three frames
            // the behaviour is expected to see it, fire the grant once and close both pages.
            device.Granted = true;
            Boot.Frames(3);
            Assert.Equal(1, granted);
            Assert.False(settings.Active);
            Assert.False(retry.Active);

            // Held already: nothing is asked, the game goes on at once.
            Boot.Start();
            // The same device is reused, so Granted stays true and Requests keeps its earlier
            // count.
            AndroidDevice.Java = device.Java;
            // The component is added outside Build, and its pages are set inside it.
            request = new GameObject("Permissions").AddComponent<RequestPermissionsBehaviour>();
            Engine.Build(() =>
            {
                System.Type t = typeof(RequestPermissionsBehaviour);
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                t.GetField("m_requiresPermissionPage", flags).SetValue(request, Popup("RequiresPermission"));
                t.GetField("m_appSettingsPromptPage", flags).SetValue(request, Popup("AppSettingsPrompt"));
            });
            // granted is reset and a new listener is added, since the earlier listener belongs to
            // the first behaviour's event.
            granted = 0;
            request.OnRequestGranted.AddListener(() => ++granted);
            Boot.Frames(2);
            Assert.Equal(1, granted);
            // Requests is still 2, which shows that no request was made while the permission was
            // already held.
            Assert.Equal(2, device.Requests);
        }

        [Fact]
        public void ALowBatteryFiresTheEventOnceAndPausesTheGame()
        {
            TouchGamepadTests.InChapter();
            AndroidJavaProxy listener = null;
            var calls = new List<string>();
            // Only calls to the battery monitor's Java class are recorded, args[1] of its
            // constructor is the listener the test calls back, and every call returns null.
            AndroidDevice.Java = (className, member, args) =>
            {
                if (className == "com.albedor.unityplugins.BatteryLevelMonitor")
                {
                    calls.Add(member);
                    if (member == "<init>")
                        listener = (AndroidJavaProxy)args[1];
                }
                return null;
            };
            GameObject monitor = new GameObject("Battery");
            monitor.AddComponent<BatteryMonitorBehavior>();
            int low = 0;
            GameEventManager.Instance.Subscribe((e, src, a) => ++low, GameEvent.DeviceBatteryLow);
            // Adding the component is expected to construct the Java monitor and start it at once,
            // before any frame runs.
            Assert.Equal(new[] { "<init>", "Start" }, calls);

            // Called as the platform would; within three frames one DeviceBatteryLow event fires
            // and the game pauses.
            listener.Invoke("OnBatteryLow", new object[0]);
            Boot.Frames(3);
            Assert.Equal(1, low);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            // Okay after low fires no further event, so low stays 1.
            listener.Invoke("OnBatteryOkay", new object[0]);
            Boot.Frames(2);
            Assert.Equal(1, low);

            // Deactivating the object ends with a Stop call on the monitor.
            monitor.SetActive(false);
            Assert.Equal("Stop", calls[calls.Count - 1]);
        }

        [Fact]
        public void TheBordersFollowTheCamerasEdges()
        {
            Boot.Start();
            Camera camera = Camera.main;
            // The camera sits 10 units in front of the z = 0 plane, so viewport points at depth 10
            // fall on that plane.
            camera.transform.position = new Vector3(2f, 1f, -10f);
            BELVONIACameraBordersDetector borders = null;
            Engine.Build(() =>
            {
                borders = new GameObject("Borders").AddComponent<BELVONIACameraBordersDetector>();
                borders.borderCamera = camera;
                foreach (string side in new[] { "top", "bottom", "left", "right" })
                {
                    Transform t = new GameObject(side).transform;
                    // All four markers start at the origin, so any position read later was set by
                    // the detector.
                    t.position = new Vector3(0f, 0f, 0f);
                    // GetField with no flags finds public instance fields only, so top, bottom,
                    // left and right must stay public.
                    typeof(BELVONIACameraBordersDetector).GetField(side).SetValue(borders, t);
                }
            });
            Engine.Step(Boot.Dt);
            // min and max are the bottom-left and top-right corners of the view at z = 0, and each
            // border is expected 0.25 inside its edge.
            Vector3 min = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 10f));
            Vector3 max = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 10f));
            Assert.Equal(min.x + 0.25f, borders.left.position.x, 3);
            Assert.Equal(max.x - 0.25f, borders.right.position.x, 3);
            Assert.Equal(max.y - 0.25f, borders.top.position.y, 3);
            Assert.Equal(min.y + 0.25f, borders.bottom.position.y, 3);

            // Moving the camera 3 along x shifts the view, so after one step left moves from min.x
            // + 0.25 to min.x + 3.25.
            camera.transform.position += new Vector3(3f, 0f, 0f);
            Engine.Step(Boot.Dt);
            Assert.Equal(min.x + 3.25f, borders.left.position.x, 3);
        }

        [Fact]
        public void AfterACinematicTheGamePausesForAFewFramesWithoutItsMenu()
        {
            TouchGamepadTests.InChapter();
            var paused = new List<bool>();
            // Each pause adds true and each resume adds false, so the list records the order of
            // both events.
            GameEventManager.Instance.Subscribe((e, src, a) => paused.Add(e == GameEvent.GamePause), GameEvent.GamePause);
            GameEventManager.Instance.Subscribe((e, src, a) => paused.Add(e == GameEvent.GamePause), GameEvent.GameResume);
            // The coroutine is started on the game state manager's behaviour, so it advances with
            // each frame.
            GamestateManager.Instance.StartCoroutine(BELVONIACinematicUtils.FixAIPausedAfterCinematicCoroutine());
            // No pause is expected in the first 49 frames, and exactly one by frame 51.
            Boot.Frames(49);
            Assert.Empty(paused);
            Boot.Frames(2);
            Assert.Equal(new[] { true }, paused);
            // The flag marks a pause taken without showing the pause menu.
            Assert.True(UIManager.HackPausedAFewFramesToFixAI);
            Assert.False(Game.AcquireComponent<UIManager>().IsPauseMenuShowing);
            // Four more frames bring the resume, clear the flag and leave the game unpaused.
            Boot.Frames(4);
            Assert.Equal(new[] { true, false }, paused);
            Assert.False(UIManager.HackPausedAFewFramesToFixAI);
            Assert.False(GamestateManager.Instance.IsGamePaused());
        }
    }
}
