/*
 * Covers the platform services the game acquires at start: the Android or local online service and
 * its achievements, the DLC service and its manifest, cloud-save statistics, per-checkpoint
 * analytics and two UDP debug channels. Tests boot through Boot.Start. Some boot into a data
 * folder that a second start reuses, so the state the first run saved can be checked. Game events
 * fired through GameEventManager drive the achievement and cloud-save checks. Receive and Send
 * carry UTF-8 JSON datagrams on loopback sockets, so the DevStat and remote-console tests can play
 * the other end of each protocol.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using MIVIRO;
using NeverAlone;
using NeverAlone.Mobile.Android;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void OnAndroidAchievementsReachGooglePlayOnceThePlayerSignsInToSeeThem()
        {
            // The same folder is used for both starts, so the second start sees what the first
            // saved about the sign-in.
            string data = Boot.NewDataFolder();
            // The callback sets the platform before boot so that the Android service is the one
            // chosen.
            Boot.Start(data, () => Application.platform = RuntimePlatform.Android);
            Boot.Frames(2);
            Assert.IsType<AndroidOnlineService>(Game.Acquire<SystemServices>().OnlineService);
            GooglePlayManager play = SA_Singleton<GooglePlayManager>.Instance;
            // Signed out until the player asks for the achievements, then signed in to show them.
            Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements);
            // CompleteConnect finishes the pending connection by hand; the achievements are then
            // expected to be loaded and their UI shown once.
            GooglePlayConnection.CompleteConnect();
            Assert.True(play.AchievementsLoaded);
            Assert.Equal(1, play.AchievementsUIShown);

            // The level's award, and the game's for having watched every insight.
            CES2ActionTaskAwardAchievement award = new CES2ActionTaskAwardAchievement { m_achievement = AchievementUtils.ConvertStringToAchievement("finishedchapter01") };
            award.Init(new CES2Action());
            // Init ties the task to an empty action before DoWork awards finishedchapter01, which
            // is expected to reach Play as achievement_homecoming.
            award.DoWork();
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            // After the first insight, insightful must not be unlocked yet. After the second it
            // is, and the unlocked list holds exactly the two ids, in that order.
            slm.InsightViewed("1", 1f);
            Assert.Empty(play.UnlockedAchievements.FindAll(a => a == "achievement_insightful"));
            slm.InsightViewed("2", 1f);
            Assert.Equal(new[] { "achievement_homecoming", "achievement_insightful" }, play.UnlockedAchievements);

            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements);
            // Once signed in, a second request shows the UI again and the count rises to 2.
            Assert.Equal(2, play.AchievementsUIShown);

            // Having signed in once, the next run signs in at its start.
            Boot.Start(data, () => Application.platform = RuntimePlatform.Android);
            // This is checked straight after start, with no frames stepped, so the saved sign-in
            // must begin the connection during boot itself.
            Assert.Equal(GPConnectionState.STATE_CONNECTING, GooglePlayConnection.State);
        }

        [Fact]
        public void OnTheDesktopShowingTheAchievementsPromptsForTheSignIn()
        {
            Boot.Start(Boot.NewDataFolder(), () => Application.platform = RuntimePlatform.OSXPlayer);
            Boot.Frames(2);
            // On a desktop platform the local service is chosen. The request is expected to push
            // an ErrorUIPage carrying the sign-in prompt onto the UI stack within one frame.
            Assert.IsType<LocalOnlineService>(Game.Acquire<SystemServices>().OnlineService);
            UIManager ui = Game.AcquireComponent<UIManager>();

            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements);
            Boot.Frames(1);
            ErrorUIPage prompt = Assert.IsType<ErrorUIPage>(ui.m_uiStack.Peek());
            Assert.Equal("Sign in to see your achievements.", prompt.GetComponentInChildren<UnityEngine.UI.Text>().text);
            // An unknown name maps to Achievement.Invalid.
            Assert.Equal(Achievement.Invalid, AchievementUtils.ConvertStringToAchievement("NoSuchAchievement"));
        }

        [Fact]
        public void TheDlcServiceReadsItsManifestMountsABundleAndOwnsNothingTheStoreDidNotSell()
        {
            // The manifest and the bundle that the game's data would hold.
            string manifest = Path.Combine(Application.dataPath, "dlcManifest.txt");
            string bundle = Path.Combine(Application.dataPath, "test-dlc.bundle");
            // The manifest lists one DLC, id 7, with bundle file test-dlc.bundle and the single
            // scene IceCave; the bundle file holds three arbitrary bytes.
            File.WriteAllText(manifest, "[ { \"dlcId\": 7, \"assetBundleFileName\": \"test-dlc.bundle\", \"sceneNames\": [ \"IceCave\" ] } ]");
            File.WriteAllBytes(bundle, new byte[] { 1, 2, 3 });
            // Both files sit in the game's data folder, so finally deletes them whatever the
            // outcome, and later boots do not read this manifest.
            try
            {
                Boot.Start();
                // The cast to the MIVIRO DlcService class gives access to the record count and the
                // records.
                Miviro.Engine.Bll.DlcService dlc = (Miviro.Engine.Bll.DlcService)Game.Acquire<SystemServices>().DlcService;
                Assert.Equal(1, dlc.DlcRecordCount);
                Miviro.Engine.Dal.DlcRecord record = dlc.GetDlcRecordByIndex(0);
                Assert.Equal(7u, record.DlcId);
                Assert.Equal(new[] { "IceCave" }, record.SceneNames);

                // The store sold nothing, and a request to own the DLC is refused.
                var results = new List<bool>();
                Assert.False(dlc.GetDlcOwned(7));
                // The refusal comes back through the callback as false, the first entry in
                // results.
                dlc.SetDlcOwned(7, true, results.Add);
                Assert.False(dlc.GetDlcOwned(7));

                dlc.SetDlcMounted(7, true, results.Add);
                // Mounting completes over frames. The loop steps at most 100 frames and stops as
                // soon as a second result arrives, so a mount that never reports fails the
                // assertion instead of hanging the test.
                for (int i = 0; i < 100 && results.Count < 2; ++i)
                    Engine.Step(Boot.Dt);
                Assert.Equal(new[] { false, true }, results);
                Assert.True(dlc.GetDlcMounted(7));
                dlc.SetDlcMounted(7, false, results.Add);
                // Two frames let the unmount take effect.
                Boot.Frames(2);
                Assert.False(dlc.GetDlcMounted(7));
                // A DLC that the manifest does not name is never mounted.
                dlc.SetDlcMounted(8, true, results.Add);
                Boot.Frames(2);
                // After the ownership request, the mount, the unmount and the request for id 8,
                // the list is expected to hold three results in all.
                Assert.Equal(3, results.Count);
            }
            finally
            {
                File.Delete(manifest);
                File.Delete(bundle);
            }
        }

        [Fact]
        public void CloudSaveStatsRecordTheTransfersThatTheOnlineServiceAnnounces()
        {
            Boot.Start();
            Boot.Frames(2);
            // The profile's CLOUD_SAVE_ID entry is what the stats service is expected to record as
            // the saved content id.
            GamestateSerializer profile = Game.AcquireComponent<SaveLoadManager>().GetSerializer();
            profile.Save("CLOUD_SAVE_ID", "save-42");
            CloudSaveStatsService stats = Game.Acquire<CloudSaveStatsService>();

            // Firing the two events is enough for the stats service to record them, with no actual
            // transfer. The saved event carries success, an empty string, the profile bytes and
            // the metadata id meta-1; the loaded event reports failure.
            GameEventManager.Instance.FireEvent(GameEvent.CloudDataSaved, null, new OnlineService.CloudDataSavedEventArgs(true, "", profile.GetBytes(), "meta-1"));
            GameEventManager.Instance.FireEvent(GameEvent.CloudDataLoaded, null, new OnlineService.CloudDataLoadedEventArgs(false));
            CloudSaveStatsService.SaveTransaction saved = Assert.Single(stats.SaveTransactions);
            Assert.True(saved.m_success);
            Assert.Equal("save-42", saved.m_contentId);
            Assert.Equal("meta-1", saved.m_metadataId);
            CloudSaveStatsService.LoadTransaction loaded = Assert.Single(stats.LoadTransactions);
            Assert.False(loaded.m_success);
            // A failed load is recorded with a data size of 0.
            Assert.Equal(0, loaded.m_dataSize);
        }

        [Fact]
        public void EachCheckpointSendsItsFramerateStatsToTheAnalyticsTracker()
        {
            SaveTests.Start(Boot.NewDataFolder());
            ZoneManager.Instance.LoadScene(13, true, false);
            Zone zone = SaveTests.Enter("Chapter1");
            GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);
            // Stats are reset here so the frames spent loading scene 13 and entering the zone do
            // not count.
            Game.Acquire<FPSStatsService>().ResetStats();
            Boot.Frames(20);
            // Twenty frames at Boot.Dt and five frames of 0.1 s each (0.5 / 0.1 = 5) give ev=25 at
            // the first checkpoint. The two speeds are counted apart, as cm1=20 and cm4=5.
            Engine.Run(0.5f, 0.1f);
            // The boot scene's tracker gets the frames since the last checkpoint, by frame rate.
            SaveTests.Checkpoint(zone, 1).DoCheckpoint(girl);
            Boot.Frames(10);
            // Only the ten frames since the first checkpoint count toward the second, giving ev=10
            // and cm1=10.
            SaveTests.Checkpoint(zone, 2).DoCheckpoint(girl);
            Assert.Equal(new[]
            {
                "t=event&ec=Chapter1&ea=Checkpoint1&el=Chapter1&ev=25&cd3=android&cd1=Chapter1&cd2=Checkpoint1&cm5=0&cm1=20&cm2=0&cm3=0&cm4=5",
                "t=event&ec=Chapter1&ea=Checkpoint2&el=Chapter1&ev=10&cd3=android&cd1=Chapter1&cd2=Checkpoint2&cm5=0&cm1=10&cm2=0&cm3=0&cm4=0",
            }, Analytics.gua.SentHits);
        }

        // The next datagram that reaches the socket, as JSON, or null after two seconds.
        static JSONObject Receive(UdpClient socket, ref IPEndPoint from)
        {
            // Socket.Receive throws SocketException once 2000 ms pass without a datagram, and that
            // exception becomes the null result.
            socket.Client.ReceiveTimeout = 2000;
            try
            {
                // from is overwritten with the sender's endpoint, so a caller can reply to it.
                return new JSONObject(Encoding.UTF8.GetString(socket.Receive(ref from)));
            }
            catch (SocketException)
            {
                return null;
            }
        }

        static void Send(UdpClient socket, string json, IPEndPoint to)
        {
            byte[] data = Encoding.UTF8.GetBytes(json);
            socket.Send(data, data.Length, to);
        }

        [Fact]
        public void TheDevStatClientFindsTheBrowserThatAnswersItAndReportsToIt()
        {
            // The test's socket is the stats browser, on this machine.
            DevStatClient.s_browseAddress = IPAddress.Loopback;
            DevStatClient client = new DevStatClient();
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            using (UdpClient browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, 36001)))
            {
                try
                {
                    client.Connect();
                    JSONObject browse = Receive(browser, ref from);
                    Assert.Equal("Browse", browse["command"].str);
                    Assert.Equal(DevStatMessages.version, JSONUtil.GetInt(browse, "version", 0));
                    // The client's own socket is expected on port 36010, which is also where the
                    // finally block sends ForceShutdown.
                    Assert.Equal(36010, from.Port);
                    // Answering the Browse with a BrowseResponseMessage is what should make the
                    // client report IsConnected; SpinUntil polls for that for up to 2 s.
                    Send(browser, new DevStatMessages.BrowseResponseMessage().ToJSON(), from);
                    Assert.True(SpinWait.SpinUntil(() => client.IsConnected, 2000));

                    client.Send(new DevStatMessages.FrameRateMessage { levelIndex = 13, framerate = 24 });
                    JSONObject report = Receive(browser, ref from);
                    Assert.Equal("Framerate", report["command"].str);
                    Assert.Equal(24, JSONUtil.GetInt(report, "framerate", 0));
                }
                finally
                {
                    // This is sent even when an assertion fails, so the client stops. The static
                    // browse address is then set back to broadcast for later tests.
                    Send(browser, "{\"command\":\"ForceShutdown\"}", new IPEndPoint(IPAddress.Loopback, 36010));
                    DevStatClient.s_browseAddress = IPAddress.Broadcast;
                }
            }
        }

        [Fact]
        public void TheRemoteConsoleAnswersItsCommandsAndChangesTheGame()
        {
            Boot.Start();
            GameObject rock = new GameObject("Rock");
            rock.transform.position = new Vector3(0f, 0f, 10f);
            // A material with no shader but a _Multiplier of 1 gives SHD exactly one value to
            // report and UPS one value to change.
            Material material = new Material((Shader)null) { name = "Ice" };
            material.SetFloat("_Multiplier", 1f);
            rock.AddComponent<MeshRenderer>().sharedMaterial = material;
            GameObject behind = new GameObject("Behind");
            behind.transform.position = new Vector3(0f, 0f, -10f);
            behind.AddComponent<MeshRenderer>();
            new GameObject("RemoteConsole").AddComponent<RemoteConsoleComponent>();
            Boot.Frames(2);

            // The console is reached on loopback port 36000, and the tool binds to any free
            // loopback port, port 0.
            IPEndPoint console = new IPEndPoint(IPAddress.Loopback, 36000), from = null;
            using (UdpClient tool = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Func<string, JSONObject> ask = command =>
                {
                    Send(tool, command, console);
                    // The 50 ms sleep lets the datagram arrive before the frame that handles it. A
                    // reply is read only if one is waiting, so a command with no answer returns
                    // null at once instead of waiting out Receive's 2 s timeout.
                    Thread.Sleep(50);
                    Engine.Step(Boot.Dt);
                    return tool.Available > 0 ? Receive(tool, ref from) : null;
                };
                JSONObject info = ask("{\"Command\":\"BRW\"}");
                Assert.Equal("INF", info["Result"].str);
                Assert.Equal(SystemInfo.deviceModel, info["Content"].str);

                // MSG is expected to send no reply, and its console command is expected to run by
                // the next frame, setting jobmanagergui to 1.
                Assert.Null(ask("{\"Command\":\"MSG\",\"Content\":\"jobmanagergui 1\"}"));
                Boot.Frames(1);
                Assert.Equal(1, new ConsoleVariable("jobmanagergui").Integer);
                ask("{\"Command\":\"TSC\",\"Content\":\"0.5\"}");
                Assert.Equal(0.5f, Time.timeScale);

                // Only the renderer in the camera's view is listed; the tool then hides it.
                JSONObject list = ask("{\"Command\":\"LST\",\"Content\":\"true;false;0\"}");
                JSONObject listed = Assert.Single(list["Objects"].list);
                Assert.Equal("Rock", listed["Name"].str);
                // The UID from the listing addresses the object; UPO is expected to move it to
                // layer 8 and turn off its renderer.
                ask("{\"Command\":\"UPO\",\"UID\":\"" + listed["UID"].str + "\",\"Layer\":\"8\",\"Render\":false}");
                Assert.Equal(8, rock.layer);
                Assert.False(rock.GetComponent<Renderer>().enabled);

                JSONObject shaders = ask("{\"Command\":\"SHD\"}");
                JSONObject shaded = Assert.Single(shaders["Objects"].list);
                Assert.Equal(1f, JSONUtil.GetFloat(shaded, "Value", 0f));
                // The RendererIndex from the SHD reply, together with material 0, picks the value
                // that UPS sets to 2.5.
                ask("{\"Command\":\"UPS\",\"RendererIndex\":\"" + JSONUtil.GetInt(shaded, "RendererIndex", -1) + "\",\"MaterialIndex\":\"0\",\"Value\":2.5}");
                Assert.Equal(2.5f, rock.GetComponent<Renderer>().material.GetFloat("_Multiplier"));
            }
        }
    }
}
