using System;
using System.Collections.Generic;
using System.IO;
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
        static List<GameEvent> Hear(GameEvent evt)
        {
            var heard = new List<GameEvent>();
            GameEventManager.Instance.Subscribe((e, s, a) => heard.Add(e), evt);
            return heard;
        }

        [Fact]
        public void OnAndroidAchievementsReachGooglePlayOnceThePlayerSignsInToSeeThem()
        {
            Boot.Start(Boot.NewDataFolder(), () => Application.platform = RuntimePlatform.Android);
            Boot.Frames(2);
            Assert.IsType<AndroidOnlineService>(Game.Acquire<SystemServices>().OnlineService);
            GooglePlayManager play = SA_Singleton<GooglePlayManager>.Instance;
            // Signed out until the player asks for the achievements, then signed in to show them.
            Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements);
            GooglePlayConnection.CompleteConnect();
            Assert.True(play.AchievementsLoaded);
            Assert.Equal(1, play.AchievementsUIShown);

            // The level's award, and the game's for having watched every insight.
            CES2ActionTaskAwardAchievement award = new CES2ActionTaskAwardAchievement { m_achievement = AchievementUtils.ConvertStringToAchievement("finishedchapter01") };
            award.Init(new CES2Action());
            award.DoWork();
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            slm.InsightViewed("1", 1f);
            Assert.Empty(play.UnlockedAchievements.FindAll(a => a == "achievement_insightful"));
            slm.InsightViewed("2", 1f);
            Assert.Equal(new[] { "achievement_homecoming", "achievement_insightful" }, play.UnlockedAchievements);

            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements);
            Assert.Equal(2, play.AchievementsUIShown);
        }

        [Fact]
        public void OnTheDesktopShowingTheAchievementsPromptsForTheSignIn()
        {
            Boot.Start(Boot.NewDataFolder(), () => Application.platform = RuntimePlatform.OSXPlayer);
            Boot.Frames(2);
            Assert.IsType<LocalOnlineService>(Game.Acquire<SystemServices>().OnlineService);
            // The UIManager's sign-in prompt page.
            UIManager ui = Game.AcquireComponent<UIManager>();
            GameObject page = Engine.CreatePrefab("PromptSocialLogin");
            page.AddComponent<CanvasGroup>();
            ui.m_promptSocialLoginPagePrefab = page.AddComponent<ErrorUIPage>();

            GameEventManager.Instance.FireEvent(GameEvent.ShowAchievements);
            Assert.IsType<ErrorUIPage>(ui.m_uiStack.Peek());
            Assert.Equal(Achievement.Invalid, AchievementUtils.ConvertStringToAchievement("NoSuchAchievement"));
        }

        [Fact]
        public void TheDlcServiceReadsItsManifestMountsABundleAndOwnsNothingTheStoreDidNotSell()
        {
            // The manifest and the bundle that the game's data would hold.
            string manifest = Path.Combine(Application.dataPath, "dlcManifest.txt");
            string bundle = Path.Combine(Application.dataPath, "test-dlc.bundle");
            File.WriteAllText(manifest, "[ { \"dlcId\": 7, \"assetBundleFileName\": \"test-dlc.bundle\", \"sceneNames\": [ \"IceCave\" ] } ]");
            File.WriteAllBytes(bundle, new byte[] { 1, 2, 3 });
            try
            {
                Boot.Start();
                Miviro.Engine.Bll.DlcService dlc = (Miviro.Engine.Bll.DlcService)Game.Acquire<SystemServices>().DlcService;
                Assert.Equal(1, dlc.DlcRecordCount);
                Miviro.Engine.Dal.DlcRecord record = dlc.GetDlcRecordByIndex(0);
                Assert.Equal(7u, record.DlcId);
                Assert.Equal(new[] { "IceCave" }, record.SceneNames);

                // The store sold nothing, and a request to own the DLC is refused.
                var results = new List<bool>();
                Assert.False(dlc.GetDlcOwned(7));
                dlc.SetDlcOwned(7, true, results.Add);
                Assert.False(dlc.GetDlcOwned(7));

                dlc.SetDlcMounted(7, true, results.Add);
                for (int i = 0; i < 100 && results.Count < 2; ++i)
                    Engine.Step(Boot.Dt);
                Assert.Equal(new[] { false, true }, results);
                Assert.True(dlc.GetDlcMounted(7));
                dlc.SetDlcMounted(7, false, results.Add);
                Boot.Frames(2);
                Assert.False(dlc.GetDlcMounted(7));
                // A DLC that the manifest does not name is never mounted.
                dlc.SetDlcMounted(8, true, results.Add);
                Boot.Frames(2);
                Assert.Equal(3, results.Count);
            }
            finally
            {
                File.Delete(manifest);
                File.Delete(bundle);
            }
        }
    }
}
