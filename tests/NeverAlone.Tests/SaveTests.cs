/*
 * Tests that game progress survives a restart and a death. Start boots the game on a data folder
 * whose resources hold one quest and the two integer variables it reads. Launch steps frames until
 * a scene has loaded. Enter then builds a small chapter level inside that scene: a camera rig, a
 * girl spawner at x=1, checkpoints 1 and 2 at x=10 and x=20, and a block at x=5 that can be
 * restored. Each test asks ZoneManager for the chapter before calling Enter, which only waits for
 * a load that is already under way. To test a restart, a test calls Engine.Quit and then Start
 * again on the same folder, so that only what was written there comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using NeverAlone.UI;

namespace NeverAlone.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Scene number that the tests hand to ZoneManager.LoadScene.
        /// </summary>
        const int Chapter1 = 13;
        /// <summary>
        /// Zone id that a save records for that chapter; as a decimal string it is also the key for
        /// the chapter's unlock.
        /// </summary>
        const int Chapter1Zone = 1756512083;
        /// <summary>
        /// The catch count starts at 0 and the target is 3; the restore checks below expect the
        /// count to return to these values.
        /// </summary>
        const string Vardb = @"{
	""entry"": { ""key"": ""Fish.Caught"", ""value"": ""0"", ""type"": ""Integer"" },
	""entry"": { ""key"": ""Fish.Needed"", ""value"": ""3"", ""type"": ""Integer"" }
}";
        /// <summary>
        /// Quest 4 tracks its progress as Fish.Caught out of Fish.Needed.
        /// </summary>
        const string Quests = @"{ ""quest"": { ""id"": ""4"", ""title"": ""Fishing"", ""currentValue"": ""Fish.Caught"", ""maxValue"": ""Fish.Needed"", ""hasMax"": ""True"" } }";

        // Starts the game on a profile folder, with a quest and its variables in its data, and
        // waits for the profile.
        internal static SaveLoadManager Start(string data)
        {
            Boot.Start(data, () =>
            {
                Engine.AddResource("vardb", new TextAsset(Vardb));
                Engine.AddResource("quests", new TextAsset(Quests));
            });
            Boot.Frames(2);
            return Game.AcquireComponent<SaveLoadManager>();
        }

        // Runs frames until the scene is in, touching the loading page's button once it offers it.
        internal static void Launch(string scene)
        {
            // The loop stops after 300 frames even if the scene never arrives; Enter's assert then
            // fails instead of the test hanging.
            for (int i = 0; i < 300 && Application.loadedLevelName != scene; ++i)
            {
                LoadingUIPage page = UnityEngine.Object.FindObjectOfType<LoadingUIPage>();
                // The loading page exists only while a load is in progress, so this is null in
                // other frames and the loop just steps.
                if (page != null)
                    page.LaunchScene();
                Engine.Step(Boot.Dt);
            }
        }

        // Launches the scene, then gives the chapter what its level holds: the camera rig, the
        // girl's spawner, two checkpoints and the fade that starts play. Play starts and the
        // level's girl spawns. A swimming level forces the swim at its second checkpoint.
        internal static Zone Enter(string scene, bool swimming = false)
        {
            Launch(scene);
            Assert.Equal(scene, Application.loadedLevelName);
            Zone zone = UnityEngine.Object.FindObjectOfType<Zone>();
            Engine.Build(() =>
            {
                GameObject camera = MenuPrefabs.Child(zone.gameObject, "GameCamera");
                camera.AddComponent<Camera>();
                camera.AddComponent<DynamicCamera>();
                GameObject letterbox = MenuPrefabs.Child(camera, "Letterbox");
                letterbox.AddComponent<Camera>().orthographic = true;
                // The aspect controller drives the orthographic letterbox camera built just above.
                camera.AddComponent<AspectRatio>().m_orthoCamera = letterbox.GetComponent<Camera>();
                camera.AddComponent<CameraTransitionController>();
                camera.AddComponent<ZoneCamera>();

                GameObject girl = Engine.CreatePrefab("Girl");
                girl.AddComponent<CharacterAnimBase>();
                GameObject spawner = MenuPrefabs.Child(zone.gameObject, "GirlSpawner");
                // The girl spawns at x=1, before both checkpoints, so any position of x=20 seen
                // later must come from checkpoint 2.
                spawner.transform.position = new Vector3(1f, 0f, 0f);
                spawner.AddComponent<PlayerSpawner>().m_playerPrefab = girl;
                for (int index = 1; index <= 2; ++index)
                {
                    Checkpoint checkpoint = MenuPrefabs.Child(zone.gameObject, "Checkpoint" + index).AddComponent<Checkpoint>();
                    // Index 1 sits at x=10 and index 2 at x=20; the tests compare the respawn and
                    // load positions against (20,0,0).
                    checkpoint.transform.position = new Vector3(10f * index, 0f, 0f);
                    checkpoint.m_index = index;
                    checkpoint.m_forceSwimming = swimming && index == 2;
                    // Empty arrays give the checkpoint nothing extra to finalize, delete or update
                    // when it fires.
                    checkpoint.m_finalizeObjects = new RestoreSupport[0];
                    checkpoint.m_markAsDeleteOnRespawn = new UniqueObject[0];
                    checkpoint.m_updatedCES = new CauseAndEffectSystem[0];
                }
                // This block is the world object that the death test moves and then expects to
                // find back at x=5.
                GameObject block = MenuPrefabs.Child(zone.gameObject, "Block");
                block.transform.position = new Vector3(5f, 0f, 0f);
                RestoreSupport restore = block.AddComponent<RestoreSupport>();
                restore.m_relatedRestorableObjects = new UniqueObject[0];
                restore.m_rememberToDestroyIfReparented = new UniqueObject[0];
                LogoScreens fade = MenuPrefabs.Child(zone.gameObject, "Fade").AddComponent<LogoScreens>();
                fade.m_curve = new AnimationCurve(new Keyframe(0f, 1f));
            });
            // After these frames the fade must have handed over to play; the girl is then spawned
            // by hand.
            Boot.Frames(5);
            Assert.True(GamestateManager.Instance.IsGamePlaying());
            UnityEngine.Object.FindObjectOfType<PlayerSpawner>().Spawn();
            return zone;
        }

        /// <summary>
        /// Only indices 1 and 2 exist, as children named by Enter.
        /// </summary>
        internal static Checkpoint Checkpoint(Zone zone, int index)
        {
            return zone.transform.Find("Checkpoint" + index).GetComponent<Checkpoint>();
        }

        [Fact]
        public void AChapterIsSavedAtItsStartAndCheckpointAndTheNextRunLoadsItWithItsProgress()
        {
            string data = Boot.NewDataFolder();
            SaveLoadManager slm = Start(data);
            ZoneManager.Instance.LoadScene(Chapter1, true, false);
            Zone zone = Enter("Chapter1");
            slm = Game.AcquireComponent<SaveLoadManager>();
            // Entering the chapter has already written slot 0, at checkpoint index 0, before any
            // checkpoint fires.
            SaveGame save = slm.GetSavedGames()[0];
            Assert.Equal(Chapter1Zone, save.m_zoneId);
            Assert.Equal(0, save.m_checkpointIndex);
            Assert.True(slm.IsChapterUnlocked(Chapter1Zone.ToString()));

            Game.Acquire<VariableDatabase>().SetInt("Fish.Caught", 2);
            Checkpoint checkpoint = Checkpoint(zone, 2);
            // A hard save makes this checkpoint write to disk, which the restart below reads back.
            checkpoint.m_hardSave = true;
            checkpoint.DoCheckpoint(PlayerManager.GetPlayer(ActorType.Girl));
            Boot.Frames(1);
            slm.InsightViewed("1", 0.5f);
            Boot.Frames(50);
            // The next run must report this time plus one second, within 0.1.
            float played = slm.GetPlayTime() + 1f;
            Engine.Quit();

            slm = Start(data);
            save = slm.GetSavedGames()[0];
            Assert.Equal(Chapter1Zone, save.m_zoneId);
            Assert.Equal(2, save.m_checkpointIndex);
            Assert.InRange(slm.GetPlayTime(), played - 0.1f, played + 0.1f);
            Insight.UnlockedInsight insight = slm.GetUnlockedInsightsDictionary()["1"];
            Assert.Equal(0.5f, insight.m_amountViewed);
            Assert.True(insight.m_unlockedOn > 0);

            // Loading the slot restores the variable to 2 and places the girl at checkpoint 2's
            // x=20.
            Assert.True(slm.HardLoad(save.m_slot));
            zone = Enter("Chapter1");
            Assert.Equal(2, Game.Acquire<VariableDatabase>().GetIntValue("Fish.Caught"));
            Assert.Equal(new Vector3(20f, 0f, 0f), PlayerManager.GetPlayer(ActorType.Girl).transform.position);

            // A checkpoint that forces a swim loads with no player to trigger it and spawns her
            // swimming.
            Engine.Quit();
            slm = Start(data);
            Assert.True(slm.HardLoad(save.m_slot));
            Enter("Chapter1", true);
            Assert.True(UnityEngine.Object.FindObjectOfType<PlayerSpawner>().m_spawnSwimming);
        }

        [Fact]
        public void PlayTimeAddsUpOverRuns()
        {
            string data = Boot.NewDataFolder();
            Start(data);
            Boot.Frames(100);
            Engine.Quit();
            Start(data);
            Boot.Frames(50);
            Engine.Quit();
            SaveLoadManager slm = Start(data);
            // Play time is the sum of the frames stepped across all three runs, within 0.1 second.
            Assert.InRange(slm.GetPlayTime(), 2.9f, 3.1f);
        }

        [Fact]
        public void ClearedSavesAndResetDataAreGoneInTheNextRun()
        {
            string data = Boot.NewDataFolder();
            SaveLoadManager slm = Start(data);
            slm.HardSave();
            // Only slots with a non-zero zone id count as used; after one HardSave exactly one
            // does.
            Assert.Equal(1, slm.GetSavedGames().FindAll(s => s.m_zoneId != 0).Count);
            slm.ClearSavedGames();
            // A cleared slot keeps an entry whose name numbers slots from 1, and loading it fails.
            Assert.Equal("Save Game 1: Empty", slm.GetSavedGames()[0].m_name);
            Assert.False(slm.HardLoad(1));

            slm.UnlockAllChapters();
            slm.UnlockAllInsights();
            // Unlocked chapters and insights alone are enough to count as having a save game.
            Assert.True(slm.HasSaveGame());
            slm.ResetAllSavedData();
            Engine.Quit();

            slm = Start(data);
            Assert.False(slm.HasSaveGame());
            Assert.Empty(slm.GetUnlockedChapterIds());
            // Even after a full reset, these two insights are reported as unlocked, in this order.
            Assert.Equal(new[] { "2", "1" }, slm.GetUnlockedInsightIds());
        }

        [Fact]
        public void AfterADeathTheGirlRespawnsAtTheLastCheckpointWithTheVariablesQuestAndWorldAsTheyWereThere()
        {
            Start(Boot.NewDataFolder());
            ZoneManager.Instance.LoadScene(Chapter1, true, false);
            Zone zone = Enter("Chapter1");
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            VariableDatabase vars = Game.Acquire<VariableDatabase>();
            QuestSystem quests = GamestateManager.Instance.QuestSystem;
            GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);

            vars.SetInt("Fish.Caught", 1);
            quests.ActiveQuestID = 4;
            Checkpoint(zone, 2).DoCheckpoint(girl);
            // Checkpoints only move forward.
            Checkpoint(zone, 1).DoCheckpoint(girl);
            Assert.Same(Checkpoint(zone, 2), slm.m_checkpoint);
            // Each of these three changes comes after the checkpoint, so the respawn has to undo
            // them.
            vars.SetInt("Fish.Caught", 2);
            quests.ClearActiveQuest();
            zone.transform.Find("Block").position = new Vector3(7f, 0f, 0f);

            DamageDef death = (DamageDef)Game.AcquireDatabase<DamageDefDB>().Defs.FindByName("Death");
            // The death takes effect at once: the state becomes Dying, and the variable and quest
            // are already back at their checkpoint values before any respawn frame.
            Game.AcquireComponent<PlayerHealthManager>().TakeDamage(girl, death, 100f);
            Assert.Equal(GamestateManager.Gamestate.Dying, GamestateManager.Instance.GetGamestate());
            Assert.Equal(1, vars.GetIntValue("Fish.Caught"));
            Assert.Equal(4, quests.ActiveQuestID);
            Boot.Frames(200);
            Assert.True(GamestateManager.Instance.IsGamePlaying());
            GameObject respawned = PlayerManager.GetPlayer(ActorType.Girl);
            // Unity's overloaded == reports the destroyed original girl as null; the respawn is a
            // new object.
            Assert.True(girl == null);
            Assert.Equal(new Vector3(20f, 0f, 0f), respawned.transform.position);
            // The restored block comes back under a new name, at its original x=5 rather than the
            // moved x=7.
            Assert.Equal(new Vector3(5f, 0f, 0f), zone.transform.Find("Block (Reset)").position);
        }

        [Fact]
        public void ACheckpointReachedWithNoEnduranceLeftIsNotCommitted()
        {
            Start(Boot.NewDataFolder());
            ZoneManager.Instance.LoadScene(Chapter1, true, false);
            Zone zone = Enter("Chapter1");
            // The endurance manager gets a frame to set up before it is drained.
            EnduranceManager endurance = MenuPrefabs.Child(zone.gameObject, "Endurance").AddComponent<EnduranceManager>();
            Boot.Frames(1);
            Game.Acquire<VariableDatabase>().SetInt("Fish.Caught", 2);
            // Damage equal to the maximum leaves no endurance, and the checkpoint reached in that
            // state is refused.
            endurance.ApplyDamage(endurance.m_enduranceMax);
            int announced = 0;
            Checkpoint checkpoint = Checkpoint(zone, 2);
            // No CheckpointOccurred call means the checkpoint never took effect.
            checkpoint.CheckpointOccurred += c => ++announced;
            checkpoint.DoCheckpoint(PlayerManager.GetPlayer(ActorType.Girl));
            Assert.Equal(0, announced);

            // The girl dies of it in the next frame, and comes back at that checkpoint with the variables as before.
            Boot.Frames(200);
            Assert.True(GamestateManager.Instance.IsGamePlaying());
            Assert.Equal(new Vector3(20f, 0f, 0f), PlayerManager.GetPlayer(ActorType.Girl).transform.position);
            // The value reverts to the start value of 0 rather than the 2 set before the refused
            // checkpoint, because nothing captured it.
            Assert.Equal(0, Game.Acquire<VariableDatabase>().GetIntValue("Fish.Caught"));
        }
    }
}
