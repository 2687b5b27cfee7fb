/*
 * Tests the cultural-insight video downloads in two galleries: the NGUI CulturalInsightsMenu built
 * by InsightsPanel, and the carousel page opened from a new game's loading screen. Each test runs
 * inside WithVideoServer, so every video, size query and connection check goes to a LocalServer. A
 * test starts the game and acts by pressing buttons or keys, which step frames. It then waits with
 * FramesUntil for work that finishes outside the frame loop. Finally it checks the bytes written
 * to the cache folder, the movies handed to Handheld, the item's DownloadStatus and any error page
 * raised. WithVideoServer puts back the URLs and both URL formats afterwards, even when an
 * assertion throws.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class InsightTests
    {
        /// <summary>
        /// Video1 and Video1Subtitled differ in length, so reading a cached file back tells which
        /// of the two URLs the game fetched.
        /// </summary>
        static readonly byte[] Video1 = { 1, 2, 3, 4, 5 };
        static readonly byte[] Video1Subtitled = { 1, 2, 3, 4, 5, 6 };
        // One and a half megabytes.
        static readonly byte[] Video2 = new byte[3 << 19];

        /// <summary>
        /// Presses the button and then runs one frame more than asked, so the default of 1 runs two
        /// frames before the caller checks anything.
        /// </summary>
        static void Press(string button, int frames = 1)
        {
            Input.PressButton(button);
            Boot.Frames(frames + 1);
        }

        // Runs frames until the condition holds, at most three seconds of them.
        static bool FramesUntil(System.Func<bool> condition)
        {
            // Each pass steps one frame and sleeps 5 ms of real time, which gives LocalServer's
            // threads and the download wall-clock time between frames. If the condition never
            // holds, the loop stops after 150 frames and at least 0.75 s.
            for (int i = 0; i < 150 && !condition(); ++i)
            {
                Boot.Frames(1);
                System.Threading.Thread.Sleep(5);
            }
            // The condition is checked once more, so one met on the last frame still counts. A
            // false result lets the caller's Assert.True fail instead of the test hanging.
            return condition();
        }

        static void SetVideoServer(string plain, string subtitled)
        {
            // VideoInfo is reached by name through NetworkService's assembly, so a null from
            // GetType makes the next line throw. SetValue(null, ...) writes static fields, so the
            // change lasts for every later test until it is put back.
            System.Type info = typeof(NeverAlone.NetworkService).Assembly.GetType("NeverAlone.VideoInfo");
            info.GetField("DOWNLOAD_URL_FORMAT").SetValue(null, plain);
            info.GetField("SUBTITLED_DOWNLOAD_URL_FORMAT").SetValue(null, subtitled);
        }

        // Points the video server and the connection check at a server of the test's own: both
        // insights' videos, insight 1's also with English subtitles; a game started then has a
        // fresh network service.
        internal static void WithVideoServer(System.Action<LocalServer> test)
        {
            // The current test URLs and both formats are read first, so the finally block can
            // restore them whatever the test does.
            string[] urls = NeverAlone.DefaultNetworkServiceImpl.TEST_URLS;
            System.Type info = typeof(NeverAlone.NetworkService).Assembly.GetType("NeverAlone.VideoInfo");
            string plain = (string)info.GetField("DOWNLOAD_URL_FORMAT").GetValue(null);
            string subtitled = (string)info.GetField("SUBTITLED_DOWNLOAD_URL_FORMAT").GetValue(null);
            using (LocalServer server = new LocalServer())
            {
                try
                {
                    // The root path answers with one byte, so the connection check against
                    // server.Address, now the only test URL, succeeds.
                    server.Serve("/", new byte[] { 1 });
                    server.Serve("/Insight01.mp4", Video1);
                    // Only insight 1 has a subtitled file, so a subtitled request for Insight02
                    // gets a 404 from LocalServer.
                    server.Serve("/subtitled/enUS/Insight01.mp4", Video1Subtitled);
                    server.Serve("/Insight02.mp4", Video2);
                    NeverAlone.DefaultNetworkServiceImpl.TEST_URLS = new[] { server.Address };
                    // In the formats, {0} takes the video name and {1} the language code:
                    // Insight01 with enUS becomes Address/subtitled/enUS/Insight01.mp4, the path
                    // served above.
                    SetVideoServer(server.Address + "/{0}.mp4", server.Address + "/subtitled/{1}/{0}.mp4");
                    FreshNetworkService();
                    // The test receives the server, so it can hold a path or stop the server early
                    // to cut the connection.
                    test(server);
                }
                finally
                {
                    // This runs in finally, so a failed assertion does not leave later tests
                    // pointed at a server that is gone.
                    NeverAlone.DefaultNetworkServiceImpl.TEST_URLS = urls;
                    SetVideoServer(plain, subtitled);
                }
            }
        }

        // The game started, both insights unlocked, subtitles on, and the thumbnails there.
        static void StartWithInsights()
        {
            Boot.Start();
            Boot.Frames(2);
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            slm.InsightUnlocked("1");
            slm.InsightUnlocked("2");
            // With subtitles on, the game asks for the enUS file first, which the first test
            // expects cached as Insight01_enUS.
            Game.Acquire<NeverAlone.GameSettingsService>().ApplyInsightsSubtitlesSetting(true);
            // Each thumbnail is registered as an 8×8 texture under Thumbnails/<name>_Thumbnail,
            // and the texture is named after it.
            foreach (string thumbnail in new[] { "CI_DEFAULT", "CI_LOCKED", "Insight01_Unlocked", "Insight02_Unlocked" })
                Engine.AddResource("Thumbnails/" + thumbnail + "_Thumbnail", new Texture2D(8, 8) { name = thumbnail });
        }

        static string Cached(string name)
        {
            // For example, Cached("Insight01_enUS") gives
            // <temporaryCachePath>/ci/Insight01_enUS.mp4. The no-room test puts a plain file at
            // the ci path to block this folder.
            return Path.Combine(Application.temporaryCachePath, "ci", name + ".mp4");
        }

        // The NGUI gallery: a scrolling grid that it fills with an item an insight, the count
        // of those unlocked, and the alert it opens when there is no connection.
        static NeverAlone.CulturalInsightsMenu InsightsPanel()
        {
            NeverAlone.CulturalInsightsMenu panel = Panel<NeverAlone.CulturalInsightsMenu>("CulturalInsights");
            GameObject view = Child(panel.gameObject, "View");
            // The view gets its UIPanel before the UIScrollView, and the grid is moved under the
            // view so the scroll view moves and centres the items.
            view.AddComponent<UIPanel>();
            panel.m_scrollView = view.AddComponent<UIScrollView>();
            panel.m_menu.SetParent(view.transform, false);
            panel.m_itemsParent = panel.m_menu.GetComponent<UIGrid>();
            panel.m_centerOnChild = panel.m_menu.gameObject.AddComponent<UICenterOnChild>();
            panel.m_unlockedOfTotalCountLabel = Label(panel.gameObject, "Count");
            // The no-connection alert is a panel whose single Back option pops it.
            panel.m_checkConnectionAlert = Panel<MenuPanelRuntimeSetup>("NoConnection", Option(MenuPanel.MenuOptionAction.PopMenu, "UI.Back"));

            // This is the item prefab given to the menu: a MenuButton whose option runs the
            // Insight action, with a thumbnail, a not-downloaded display, and a downloading
            // display that carries the progress bar.
            GameObject item = Engine.CreatePrefab("InsightItem");
            item.AddComponent<UIWidget>();
            MenuButton button = item.AddComponent<MenuButton>();
            button.m_button = item.AddComponent<UIButton>();
            button.m_label = Label(item, "Title");
            button.m_option = Option(MenuPanel.MenuOptionAction.Insight, "");
            NeverAlone.CulturalInsightsMenuItem insight = item.AddComponent<NeverAlone.CulturalInsightsMenuItem>();
            // The title's UILocalize sits on the button's label object, so localising the title
            // sets the same label the button shows.
            insight.m_title = button.m_label.gameObject.AddComponent<UILocalize>();
            insight.m_thumbnail = Child(item, "Thumbnail").AddComponent<UITexture>();
            insight.m_notDownloadedDisplay = Child(item, "Download");
            insight.m_downloadInProgressDisplay = Child(item, "Downloading");
            insight.m_downloadProgress = insight.m_downloadInProgressDisplay.AddComponent<UIProgressBar>();
            panel.m_menuItemPrefab = insight;
            return panel;
        }

        [Fact]
        public void TheGalleryDownloadsTheChosenVideoFallsBackWithoutSubtitlesPlaysItAndMarksItViewed()
        {
            WithVideoServer(server =>
            {
                StartWithInsights();
                // The game is paused before the panel opens, and 15 frames give the menu time to
                // fill its grid from the two unlocked insights.
                GamestateManager.Instance.SetPaused(true);
                NeverAlone.CulturalInsightsMenu menu = Open(InsightsPanel());
                Boot.Frames(15);
                NeverAlone.CulturalInsightsMenuItem[] items = menu.m_menuInsightItems;
                Assert.Equal(new[] { "Insight01", "Insight02" }, System.Array.ConvertAll(items, i => i.insightName));
                Assert.Equal("2 / 2 unlocked", menu.m_unlockedOfTotalCountLabel.text);

                Press("UI_ENTER");
                Assert.True(FramesUntil(() => Handheld.Movies.Count == 1));
                Assert.Equal(Video1Subtitled, File.ReadAllBytes(Cached("Insight01_enUS")));
                Assert.Equal("file://" + Cached("Insight01_enUS"), Handheld.Movies[0].path);
                Boot.Frames(5);
                // The viewed list holds the insight's number, "1", not its video name Insight01.
                Assert.Contains("1", Game.AcquireComponent<SaveLoadManager>().GetViewedInsightIds());

                // Insight 2 has no subtitled video: the plain one is fetched instead.
                Press("UI_DOWN", 10);
                // After UI_DOWN, Enter acts on the second item. Its cache name has no language
                // suffix because the plain video is the one saved.
                Press("UI_ENTER");
                Assert.True(FramesUntil(() => Handheld.Movies.Count == 2));
                Assert.Equal(Video2, File.ReadAllBytes(Cached("Insight02")));
                Assert.Equal(NeverAlone.DownloadStatus.DOWNLOADED, items[1].downloadStatus);
            });
        }
            /// <summary>
            /// Same as Press but for a raw key: the key, then frames + 1 frames.
            /// </summary>
            static void PressKey(KeyCode key, int frames = 1)
        {
            Input.PressKey(key);
            Boot.Frames(frames + 1);
        }

        // A new game's loading screen, where Interact opens the insights menu; the videos are asked
        // for without subtitles.
        static void ToLoadingScreen()
        {
            Pages.ToTitle();
            // Subtitles are off here, so the carousel tests find the videos cached as Insight01
            // and Insight02 with no language suffix.
            Game.Acquire<NeverAlone.GameSettingsService>().ApplyInsightsSubtitlesSetting(false);
            Pages.Press(KeyCode.Space);
            Pages.Press(KeyCode.Space);
            Boot.Frames(5);
        }

        static NeverAlone.UI.CulturalInsightCarouselItem[] OpenGallery()
        {
            // E is the Interact key here. It is held 5 + 1 frames before the page on top is
            // checked.
            PressKey(KeyCode.E, 5);
            Assert.IsType<NeverAlone.UI.CulturalInsightsMenuUIPage>(Pages.Top);
            // Items come back in hierarchy order, so index 0 is chapter 1's insight and index 1
            // the other.
            return Pages.UI.m_canvasRoot.GetComponentsInChildren<NeverAlone.UI.CulturalInsightCarouselItem>();
        }

        [Fact]
        public void OnTheLoadingScreenInteractOpensTheGalleryWhichSizesDownloadsPlaysAndMarksViewedEachVideoAndSpecialClosesIt()
        {
            WithVideoServer(server =>
            {
                ToLoadingScreen();
                NeverAlone.UI.CulturalInsightCarouselItem[] items = OpenGallery();
                // Both unlocked and new; it opens on chapter 1's, unlocked last, and asks the sizes.
                Assert.True(items[0].IsUnlocked && items[0].IsNew && items[0].Focused);
                Assert.True(items[1].IsUnlocked && items[1].IsNew);
                // Video2 is 3 << 19 = 3 × 524,288 = 1,572,864 bytes, which is 1.5 in units of
                // 1,048,576 and shows as "1.5 mb". LocalServer answers a HEAD request with that
                // length and no body.
                Assert.True(FramesUntil(() => items[1].transform.Find("Size").GetComponent<UnityEngine.UI.Text>().text == "1.5 mb"));
                // Asking the size does not download anything: insight 1 stays not downloaded until
                // Space is pressed.
                Assert.Equal(NeverAlone.DownloadStatus.NON_DOWNLOADED, items[0].Status);

                // The first Space on the focused item downloads it. Once it is DOWNLOADED, the
                // Play child shows and the next Space plays the cached file.
                PressKey(KeyCode.Space);
                Assert.True(FramesUntil(() => items[0].Status == NeverAlone.DownloadStatus.DOWNLOADED));
                Assert.Equal(Video1, File.ReadAllBytes(Cached("Insight01")));
                Assert.True(items[0].transform.Find("Play").gameObject.activeSelf);
                PressKey(KeyCode.Space, 5);
                Assert.Equal("file://" + Cached("Insight01"), Assert.Single(Handheld.Movies).path);
                // Playing the video is what clears IsNew and records the view.
                Assert.False(items[0].IsNew);
                Assert.Contains("1", Game.AcquireComponent<SaveLoadManager>().GetViewedInsightIds());

                // The other one, saved beside the first.
                PressKey(KeyCode.D, 20);
                // D, held 20 + 1 frames, has moved the focus right to the second item.
                Assert.True(items[1].Focused);
                PressKey(KeyCode.Space);
                Assert.True(FramesUntil(() => items[1].Status == NeverAlone.DownloadStatus.DOWNLOADED));
                // Both files end up side by side in the ci folder, each named after its video.
                Assert.Equal(Video2, File.ReadAllBytes(Cached("Insight02")));

                // Special closes the menu, back to the loading screen; Interact opens it again.
                PressKey(KeyCode.LeftShift, 5);
                // LeftShift is the Special key. After it, the loading page is on top again and the
                // insights menu no longer shows.
                Assert.IsType<NeverAlone.UI.LoadingUIPage>(Pages.Top);
                Assert.False(Pages.UI.InsightsMenuShowing);
                OpenGallery();
            });
        }
            /// <summary>
            /// Returns the item's named Button only while its object is active, so Assert.Null
            /// means hidden and Assert.NotNull means shown.
            /// </summary>
            static UnityEngine.UI.Button Shown(NeverAlone.UI.CulturalInsightCarouselItem item, string button)
        {
            UnityEngine.UI.Button b = item.transform.Find(button).GetComponent<UnityEngine.UI.Button>();
            return b.gameObject.activeSelf ? b : null;
        }

        [Fact]
        public void ADownloadCanBeCancelledAndWithTheServerStoppedTheConnectionPopupShows()
        {
            WithVideoServer(server =>
            {
                ToLoadingScreen();
                // Holding the path makes a GET for insight 1's video wait for its body, while HEAD
                // size queries still answer at once. This keeps the download in progress.
                server.Hold("/Insight01.mp4");
                NeverAlone.UI.CulturalInsightCarouselItem item = OpenGallery()[0];

                PressKey(KeyCode.Space, 10);
                Assert.Equal(NeverAlone.DownloadStatus.IN_PROGRESS, item.Status);
                Assert.Null(Shown(item, "Download"));
                // Exactly one request is active: the held download.
                Assert.Single(NeverAlone.NetworkService.activeRequests);
                // A second Space during the download cancels it. The status goes back, the
                // Download button returns, no request is left and no partial file stays in the
                // cache.
                PressKey(KeyCode.Space, 2);
                Assert.Equal(NeverAlone.DownloadStatus.NON_DOWNLOADED, item.Status);
                Assert.NotNull(Shown(item, "Download"));
                Assert.Empty(NeverAlone.NetworkService.activeRequests);
                Assert.False(File.Exists(Cached("Insight01")));

                // Releasing before Dispose lets the held send thread finish its write. Dispose
                // then stops the listener, so the next attempt cannot connect.
                server.Release();
                server.Dispose();
                PressKey(KeyCode.Space);
                Assert.True(FramesUntil(() => Game.AcquireComponent<UIManager>().m_uiStack.Peek() is NeverAlone.UI.ErrorUIPage));
                // The page on top of the UIManager stack is a clone of the NoConnection prefab,
                // and the item stays not downloaded.
                Assert.Equal("NoConnection(Clone)", ((Component)Game.AcquireComponent<UIManager>().m_uiStack.Peek()).name);
                Assert.Equal(NeverAlone.DownloadStatus.NON_DOWNLOADED, item.Status);
            });
        }

        [Fact]
        public void WithNoRoomForTheVideoTheMemoryPopupShows()
        {
            WithVideoServer(server =>
            {
                ToLoadingScreen();
                // A file where the cache folder would go: the folder cannot be made.
                Directory.CreateDirectory(Application.temporaryCachePath);
                File.WriteAllText(Path.Combine(Application.temporaryCachePath, "ci"), "");
                NeverAlone.UI.CulturalInsightCarouselItem item = OpenGallery()[0];

                PressKey(KeyCode.Space);
                Assert.True(FramesUntil(() => Game.AcquireComponent<UIManager>().m_uiStack.Peek() is NeverAlone.UI.ErrorUIPage));
                // Failing to make the folder raises the NoRoom page, not NoConnection, and the
                // item stays not downloaded.
                Assert.Equal("NoRoom(Clone)", ((Component)Game.AcquireComponent<UIManager>().m_uiStack.Peek()).name);
                Assert.Equal(NeverAlone.DownloadStatus.NON_DOWNLOADED, item.Status);
            });
        }

        [Fact]
        public void TheGalleryOpensItsAlertWhenTheDownloadCannotConnect()
        {
            WithVideoServer(server =>
            {
                StartWithInsights();
                GamestateManager.Instance.SetPaused(true);
                NeverAlone.CulturalInsightsMenu menu = Open(InsightsPanel());
                Boot.Frames(15);
                // The server is stopped only after the menu has filled, so just the download
                // started by Enter meets the lost connection.
                server.Dispose();

                Press("UI_ENTER");
                // The alert found is the MenuPanelRuntimeSetup made in InsightsPanel, titled
                // NoConnection, and no movie reaches Handheld.
                Assert.True(FramesUntil(() => Object.FindObjectOfType<MenuPanelRuntimeSetup>() != null));
                Assert.Equal("NoConnection", Object.FindObjectOfType<MenuPanelRuntimeSetup>().m_title);
                Assert.Equal(NeverAlone.DownloadStatus.NON_DOWNLOADED, menu.m_menuInsightItems[0].downloadStatus);
                Assert.Empty(Handheld.Movies);
            });
        }
    }
}
