/*
 * Tests for the zone manager's scene loading. In the first test, the player walks into a connector
 * volume, which loads the next chapter's scene in the background; the load holds until LaunchScene
 * is called, after which the new zone is active and ZoneReady fires once. In the second test,
 * loading from chapter 15 leads to scene 0. It also checks that launching with nothing loaded,
 * loading an index out of range, or starting a second load while one runs each throws.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class ZoneTests
    {
        // Records the scene-load events that the zone manager fires, with the scene each names.
        static List<string> Listen()
        {
            var heard = new List<string>();
            GameEventManager events = GameEventManager.Instance;
            events.Subscribe((e, s, a) => heard.Add("commence " + ((ZoneEventArgs)a).ZoneID), GameEvent.SceneLoadCommence);
            // Progress may fire on several frames, so it is recorded only once to keep the
            // expected list fixed.
            events.Subscribe((e, s, a) => { if (!heard.Contains("progress")) heard.Add("progress"); }, GameEvent.SceneLoadProgress);
            events.Subscribe((e, s, a) => heard.Add("complete " + ((ZoneEventArgs)a).ZoneID), GameEvent.SceneLoadComplete);
            return heard;
        }

        [Fact]
        public void AZoneConnectorLoadsTheNextChapterWhichWaitsToBeLaunched()
        {
            Zone zone = WorldScene.Chapter();
            Assert.Equal(WorldScene.Chapter1Zone, ZoneManager.Instance.ActiveZone);
            GameObject girl = WorldScene.Player(ActorType.Girl, new Vector3(-10f, 0f, 0f));
            ZoneConnector exit = WorldScene.Volume<ZoneConnector>(Vector3.zero, new Vector3(2f, 2f, 2f), ActorType.Girl);
            exit.transform.parent = zone.transform;
            // A script of the zone, running: the load closes it.
            CauseAndEffectSystem script = new GameObject("Script").AddComponent<CauseAndEffectSystem>();
            script.transform.parent = zone.transform;
            script.IsActive = true;
            // Listening starts before the player moves, so the commence event is caught.
            List<string> heard = Listen();
            Boot.Frames(2);

            girl.transform.position = Vector3.zero;
            Boot.Frames(10);
            Assert.Equal(new[] { "commence 14", "progress", "complete 14" }, heard);
            // The loaded level is unchanged: the new scene waits for LaunchScene.
            Assert.Equal(WorldScene.Chapter1, Application.loadedLevel);
            Assert.True(ZoneManager.Instance.IsLoadingScene);
            Assert.True(script.IsComplete && !script.IsActive);

            ZoneManager.Instance.LaunchScene();
            Boot.Frames(1);
            Assert.Equal("Chapter2", Application.loadedLevelName);
            int ready = 0;
            // Subscribed after the switch to Chapter2, so the count covers only the new zone
            // becoming ready.
            GameEventManager.Instance.Subscribe((e, s, a) => ++ready, GameEvent.ZoneReady);
            Boot.Frames(2);
            Assert.Equal(2, ZoneManager.Instance.ActiveZone);
            Assert.Equal("Chapter2", GamestateManager.Instance.ActiveZoneName);
            Assert.Equal(1, ready);
            Assert.False(ZoneManager.Instance.IsLoadingScene);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void AfterTheLastChapterComesSceneZeroAndOnlyOneLoadRunsAtATime()
        {
            WorldScene.Chapter(15);
            Boot.Frames(1);
            ZoneManager zones = ZoneManager.Instance;
            // No load has run yet, so there is nothing to launch.
            Assert.Throws<System.InvalidOperationException>(() => zones.LaunchScene());
            // levelCount is one past the last valid scene index.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => zones.LoadScene(Application.levelCount));
            List<string> heard = Listen();

            zones.LoadNextZone();
            // A load is already running, so a second request is refused.
            Assert.Throws<System.InvalidOperationException>(() => zones.LoadScene(1));
            Boot.Frames(5);
            Assert.Equal(new[] { "commence 0", "progress", "complete 0" }, heard);
            Assert.Equal(15, Application.loadedLevel);
            zones.LaunchScene();
            Boot.Frames(1);
            Assert.Equal(0, Application.loadedLevel);
        }
    }
}
