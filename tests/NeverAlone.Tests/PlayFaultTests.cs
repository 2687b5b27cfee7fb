/*
 * Each test boots the game through Boot or a WorldScene helper, steps frames, and asserts on
 * managers and scene objects. The relaunch test reuses one data folder, so settings saved in the
 * first run carry over into the second.
 */
using UnityEngine;
using NeverAlone.Mobile;
using Xunit;

namespace NeverAlone.Tests
{
    // Faults seen in play from the game's start: the players at a chapter's start, the Toggle that
    // switches them, the Game when the last chapter goes on to scene 0, the chapters unlocked and
    // the touch stick's sensitivity.
    public class PlayFaultTests
    {
        [Fact]
        public void ANewGamesChapterStartsWithTheGirlAndTheFoxAtTheirSpawners()
        {
            Pages.ToTitle();
            // Two Jump presses on the title page come before the chapter is launched.
            Pages.Press(KeyCode.Space);
            Pages.Press(KeyCode.Space);
            SaveTests.Launch("Chapter1");
            // The level's spawners under its zone, each with its player's prefab.
            Zone zone = Object.FindObjectOfType<Zone>();
            // Each spawner stands at x = 2 plus its actor type's enum value, so the assert below
            // can match each player to its own spawner.
            Engine.Build(() =>
            {
                foreach (ActorType type in new[] { ActorType.Girl, ActorType.Companion })
                {
                    PlayerSpawner spawner = MenuPrefabs.Child(zone.gameObject, type + "Spawner").AddComponent<PlayerSpawner>();
                    spawner.transform.position = new Vector3(2f + (int)type, 0f, 0f);
                    spawner.m_actorType = type;
                    spawner.m_playerPrefab = Engine.CreatePrefab(type.ToString());
                }
            });
            Boot.Frames(5);
            foreach (ActorType type in new[] { ActorType.Girl, ActorType.Companion })
            {
                GameObject player = PlayerManager.GetPlayer(type);
                // The assert message names the actor type that failed to appear.
                Assert.True(player != null, type + " spawned");
                Assert.Equal(new Vector3(2f + (int)type, 0f, 0f), player.transform.position);
            }
        }

        [Fact]
        public void TheActivePlayersToggleSwitchesToTheOtherCharacterUnlessSwitchingIsProhibited()
        {
            WorldScene.Chapter();
            Pages.Pad();
            WorldScene.Player(ActorType.Girl, Vector3.zero, typeof(CharacterAnimBase));
            WorldScene.Player(ActorType.Companion, Vector3.right, typeof(CharacterAnimBase));
            Boot.Frames(2);
            // Q is the pad's Toggle key; after one press the Companion is the active player.
            Pages.Press(KeyCode.Q);
            Assert.Equal(ActorType.Companion, GamestateManager.Instance.activePlayerType);
            GamestateManager.Instance.ProhibitPlayerSwitching = true;
            // Once switching is prohibited, Q leaves the active player as it was.
            Pages.Press(KeyCode.Q);
            Assert.Equal(ActorType.Companion, GamestateManager.Instance.activePlayerType);
        }

        [Fact]
        public void TheLastChapterGoesOnToSceneZeroWithItsOneGame()
        {
            Boot.Start();
            Game game = Game.Instance;
            // Loads the scene of the last entry in the zone manager's level list, then asks for
            // the next zone and launches the Boot scene.
            Engine.LoadScene(ZoneManager.Instance.Levels[ZoneManager.Instance.Levels.Count - 1].m_index);
            Boot.Frames(2);
            ZoneManager.Instance.LoadNextZone();
            SaveTests.Launch("Boot");
            Boot.Frames(10);
            // Exactly one Game exists afterwards, and it is the same instance as before the load.
            Assert.Same(game, Assert.Single(Object.FindObjectsOfType<Game>()));
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ChapterTwoPlayedAfterChapterOneIsUnlocked()
        {
            Boot.Start();
            Engine.LoadScene(WorldScene.Chapter1);
            Boot.Frames(2);
            // The scene after Chapter1 is loaded straight after it.
            Engine.LoadScene(WorldScene.Chapter1 + 1);
            Boot.Frames(2);
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            // Chapter ids are strings, listed as Chapter1Zone's value and then "2".
            Assert.Equal(new[] { WorldScene.Chapter1Zone.ToString(), "2" }, slm.GetUnlockedChapterIds());
            Assert.True(slm.IsChapterUnlocked("2"));
        }

        // The touch pad's stick in use, that of its active layout.
        static VirtualJoystick Stick()
        {
            return Object.FindObjectOfType<VirtualGamepad>().GetComponentInChildren<VirtualJoystick>();
        }

        [Fact]
        public void TheStickInUseHasTheChosenSensitivityOnAFreshProfileAfterALayoutChangeAndARelaunch()
        {
            // A fresh data folder starts from a new profile; the second Boot.Start reuses it to
            // check what persisted.
            string data = Boot.NewDataFolder();
            Boot.Start(data);
            Boot.Frames(2);
            NeverAlone.GameSettingsService settings = Game.Acquire<NeverAlone.GameSettingsService>();
            Assert.Equal(settings.JoystickSensitivity, Stick().Sensitivity);
            settings.ApplyJoystickSensitivitySetting(VirtualGamepad.JoystickSensitivity.Low);
            // Stick() is called again after the layout change because it finds the stick under
            // whichever layout is currently active.
            settings.ApplyGamepadLayoutSetting(VirtualGamepad.Layout.Alternate);
            Assert.Equal(VirtualGamepad.JoystickSensitivity.Low, Stick().Sensitivity);

            Boot.Start(data);
            Boot.Frames(2);
            // The stick's grandparent is the layout object, named after the saved layout.
            Assert.Equal("Alternate", Stick().transform.parent.parent.name);
            Assert.Equal(VirtualGamepad.JoystickSensitivity.Low, Stick().Sensitivity);
        }
    }
}
