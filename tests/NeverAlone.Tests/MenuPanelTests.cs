/*
 * Drives the NGUI menu panels with held buttons, as a player would, on panels that MenuPrefabs
 * builds at runtime. It covers moving the selection, pushing and popping panels, slider and list
 * values, and options that their flags hide or refuse. It also covers the co-op confirm dialogs
 * and the chapter and save lists that load a scene. Each test boots, pauses, opens a panel with
 * Open and waits ten frames for its items before pressing anything. The asserts read the paused
 * state, the panel's activeSelf, panels destroyed (compared to null) and
 * ZoneManager.UpcomingScene.
 */
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class MenuPanelTests
    {
        /// <summary>
        /// frames + 1 covers the frame the button is held plus the wait after release. Ten is used
        /// where a panel must fade in or out.
        /// </summary>
        static void Press(string button, int frames = 1)
        {
            // Held for a frame, then let go, so the next press is down again.
            Input.PressButton(button);
            Boot.Frames(frames + 1);
        }

        [Fact]
        public void TheMenuStackMovesTheSelectionPushesAndPopsPanelsAndChangesTheItemsValues()
        {
            Boot.Start();
            Boot.Frames(2);
            var options = Panel<MenuPanelRuntimeSetup>("Options",
                Option(MenuPanel.MenuOptionAction.Nothing, "UI.Volume", MenuPanel.MenuOptionStyle.Slider),
                Option(MenuPanel.MenuOptionAction.Nothing, "UI.Subtitles", MenuPanel.MenuOptionStyle.List),
                Option(MenuPanel.MenuOptionAction.PopMenu, "UI.Back"));
            // The second option is an on/off list, so one Right takes it to index 1.
            options.m_menuOptions[1].m_listType = MenuList.MenuListAction.OnOff;
            var pushOptions = Option(MenuPanel.MenuOptionAction.PushMenu, "UI.Options");
            // A PushMenu option carries the panel it pushes.
            pushOptions.m_pushMenu = options;
            var main = Panel<MenuPanelRuntimeSetup>("Pause", Option(MenuPanel.MenuOptionAction.Resume, "UI.ResumeGame"), pushOptions);

            GamestateManager gsm = GamestateManager.Instance;
            // Pausing first lets the test see Resume clear IsGamePaused.
            gsm.SetPaused(true);
            MenuPanel pause = Open(main);
            Boot.Frames(10);
            // One item is built for each option.
            Assert.Equal(2, pause.m_menu.childCount);

            // Down to Options, Enter pushes the options panel over the pause panel.
            Press("UI_DOWN");
            Assert.Equal(1, pause.GetSelectedButtonIndex());
            Press("UI_ENTER", 10);
            // Pushing a panel hides the pause panel instead of destroying it.
            Assert.False(pause.gameObject.activeSelf);
            UIManager ui = Game.AcquireComponent<UIManager>();
            MenuPanel sub = ui.m_root.GetComponentInChildren<MenuPanelRuntimeSetup>();
            Assert.Equal("Options", sub.m_title);
            // Right moves the slider a step, and the list to its next option.
            MenuSlider slider = sub.GetMenuOption<MenuSlider>(0);
            Press("UI_RIGHT");
            // MenuPrefabs.Slider starts at 0.5 with 11 steps, so one step is 0.1. Right moves it
            // from 0.5 to 0.6, shown as "60%".
            Assert.Equal(0.6f, slider.m_slider.value, 3);
            Assert.Equal("60%", slider.m_value.text);
            Press("UI_DOWN");
            MenuList list = sub.GetMenuOption<MenuList>(1);
            Press("UI_RIGHT");
            Assert.Equal(1, list.m_index);
            // Back pops it; Resume on the pause panel unpauses and closes it.
            Press("UI_DOWN");
            Press("UI_ENTER", 10);
            // Unity's == is true for a destroyed object. So Back destroyed the pushed panel, and
            // the pause panel shows again with the game still paused.
            Assert.True(sub == null);
            Assert.True(pause.gameObject.activeSelf);
            Assert.True(gsm.IsGamePaused());

            Press("UI_UP");
            // Resume unpauses the game and destroys the pause panel.
            Press("UI_ENTER", 10);
            Assert.False(gsm.IsGamePaused());
            Assert.True(pause == null);
        }

        /// <summary>
        /// Builds a button option and lets the caller set one of its flags.
        /// </summary>
        static MenuPanel.MenuOption Flagged(MenuPanel.MenuOptionAction type, string name, System.Action<MenuPanel.MenuOption> flag)
        {
            MenuPanel.MenuOption option = Option(type, name);
            flag(option);
            return option;
        }

        // Lines, buttons some of which its flags hide, Back and the chapters' scroll list.
        static MenuPanelRuntimeSetup ExtrasPanel()
        {
            MenuPanelRuntimeSetup extras = Panel<MenuPanelRuntimeSetup>("Extras",
                Option(MenuPanel.MenuOptionAction.AchievementChapters, "Chapters"),
                Option(MenuPanel.MenuOptionAction.AchievementInsights, "Insights"),
                Option(MenuPanel.MenuOptionAction.TotalPlaytime, "Time"),
                Flagged(MenuPanel.MenuOptionAction.ResumeLastSave, "UI.Continue", o => o.m_enableIfSavegameExists = true),
                Flagged(MenuPanel.MenuOptionAction.DropPlayer2, "UI.DropPlayer2", o => o.m_onlyShowIn2PlayerMode = true),
                Flagged(MenuPanel.MenuOptionAction.QuitAndExit, "UI.Quit", o => o.m_hideOnAndroid = true),
                Flagged(MenuPanel.MenuOptionAction.ResetFromCheckpoint, "UI.Restart", o => o.m_disabledIfNoPlayer2 = true),
                Option(MenuPanel.MenuOptionAction.PopMenu, "UI.Back"),
                Option(MenuPanel.MenuOptionAction.LoadChapters, "UI.ChapterSelect", MenuPanel.MenuOptionStyle.ScrollList));
            // Panel made this Title child. The test expects the chapters' scroll list to write
            // "Chapter select" into it.
            extras.m_menuTitlePrefab = extras.transform.Find("Title").GetComponent<UILabel>();
            return extras;
        }

        [Fact]
        public void TheRuntimeMenuBuildsItsItemsHidingWhatItsFlagsHideAndLoadsTheChosenChapter()
        {
            Boot.Start();
            Boot.Frames(2);
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            // These unlocks and the viewed insight are what the 33% and 50% lines below reflect.
            slm.ChapterUnlocked("2");
            slm.InsightUnlocked("1");
            slm.InsightViewed("1", 1f);
            GamestateManager.Instance.SetPaused(true);
            MenuPanel extras = Open(ExtrasPanel());
            Boot.Frames(10);

            // No save, one player, an Android build: continue, drop and quit are left out; the
            // restart waits for player 2.
            string[] labels = new string[extras.m_menu.childCount];
            // Reads each built item's label in order. The scroll list adds one item per chapter at
            // the end.
            for (int i = 0; i < labels.Length; ++i)
                labels[i] = extras.m_menu.GetChild(i).GetComponent<MenuButton>().m_label.text;
            Assert.Equal(new[] { "GAME COMPLETE: 33%", "INSIGHTS WATCHED: 50%", "TIME PLAYED: 0 seconds", "UI.Restart", "UI.Back", "Chapter 1", "Chapter 2" }, labels);
            Assert.Equal("Chapter select", extras.m_menuTitlePrefab.text);

            // The selection starts on the index of the latest chapter unlocked (1); Enter on the
            // restart is refused, the game stays paused in its menu.
            Press("UI_DOWN"); Press("UI_DOWN");
            // From index 1, two Downs reach index 3, "UI.Restart". With no player 2, Enter does
            // nothing.
            Press("UI_ENTER", 3);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            Assert.True(extras.gameObject.activeSelf);

            // Three more Downs go from 3 to 6, "Chapter 2", whose scene is 14.
            Press("UI_DOWN"); Press("UI_DOWN"); Press("UI_DOWN");
            Press("UI_ENTER", 5);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.Equal(14, ZoneManager.Instance.UpcomingScene);
        }
            // The pause menu with its co-op row (solo or co-op), which asks before switching.
        static MenuPanel OpenPauseWithCoop()
        {
            // A PlayerMode list. Index 1 is co-op, as the solo test reads it once player 2 joins.
            MenuPanel.MenuOption coop = Option(MenuPanel.MenuOptionAction.Nothing, "UI.Options.GameMode", MenuPanel.MenuOptionStyle.List);
            coop.m_listType = MenuList.MenuListAction.PlayerMode;
            MenuPanelRuntimeSetup panel = Panel<MenuPanelRuntimeSetup>("Pause", Option(MenuPanel.MenuOptionAction.Resume, "UI.ResumeGame"), coop);
            PauseMenu pause = panel.gameObject.AddComponent<PauseMenu>();
            pause.m_pauseMenu = panel;
            // m_coopIndex is the co-op row's position among the options, 1 here.
            pause.m_coopIndex = 1;
            // Both confirm dialogs list Yes first and No second.
            pause.m_confirmPlayer2 = Panel<MenuPanelRuntimeSetup>("ConfirmCoop", Option(MenuPanel.MenuOptionAction.Ok, "UI.Yes"), Option(MenuPanel.MenuOptionAction.Cancel, "UI.No"));
            pause.m_confirmDropPlayer2 = Panel<MenuPanelRuntimeSetup>("ConfirmSolo", Option(MenuPanel.MenuOptionAction.Ok, "UI.Yes"), Option(MenuPanel.MenuOptionAction.Cancel, "UI.No"));
            GamestateManager.Instance.SetPaused(true);
            MenuPanel open = Open(panel);
            Boot.Frames(10);
            return open;
        }

        [Fact]
        public void SwitchingToCoopAsksThenResumesOncePlayer2Joins()
        {
            Boot.Start();
            Boot.Frames(2);
            // The keyboard is made player 1's device, so the SecondPad added later is player 2.
            Keyboard();
            MenuPanel pause = OpenPauseWithCoop();
            Press("UI_DOWN");
            // Right moves the row to co-op. Enter then asks instead of switching, and the game
            // stays paused.
            Press("UI_RIGHT");
            Press("UI_ENTER", 10);
            Assert.Contains("Switch to co-op?", System.Array.ConvertAll(Object.FindObjectsOfType<MenuPanel>(), p => p.m_title));
            Assert.True(GamestateManager.Instance.IsGamePaused());

            // Player 2 joining answers the question: the game goes two-player, unpauses and
            // destroys the pause panel.
            SecondPad();
            Boot.Frames(10);
            Assert.True(PlayerManager.IsTwoPlayer);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.True(pause == null);
        }

        [Fact]
        public void SwitchingToSoloAsksAndNoKeepsPlayer2WhileYesDropsThem()
        {
            Boot.Start();
            Boot.Frames(2);
            Keyboard();
            MenuPanel pause = OpenPauseWithCoop();
            // Player 2 joining puts the row on co-op.
            SecondPad();
            Boot.Frames(2);
            Assert.Equal(1, pause.GetMenuOption<MenuList>(1).m_index);
            // Left moves back to solo and Enter asks. Down to No and Enter keeps player 2, still
            // paused.
            Press("UI_DOWN");
            Press("UI_LEFT");
            Press("UI_ENTER", 10);
            Press("UI_DOWN");
            Press("UI_ENTER", 10);
            Assert.True(PlayerManager.IsTwoPlayer);
            Assert.True(GamestateManager.Instance.IsGamePaused());

            // Enter opens the dialog again, and Enter on its first item, Yes, drops player 2 and
            // resumes the game.
            Press("UI_ENTER", 10);
            Press("UI_ENTER", 10);
            Assert.False(PlayerManager.IsTwoPlayer);
            Assert.False(GamestateManager.Instance.IsGamePaused());
        }
            /// <summary>
            /// A one-item panel whose item is a list of the given kind, opened paused and given
            /// time to build.
            /// </summary>
            static MenuPanel OpenList(MenuList.MenuListAction type)
        {
            MenuPanel.MenuOption option = Option(MenuPanel.MenuOptionAction.Nothing, "UI.List", MenuPanel.MenuOptionStyle.List);
            option.m_listType = type;
            GamestateManager.Instance.SetPaused(true);
            MenuPanel panel = Open(Panel<MenuPanelRuntimeSetup>("Lists", option));
            Boot.Frames(10);
            return panel;
        }

        [Fact]
        public void TheChaptersListLoadsTheChosenChapter()
        {
            Boot.Start();
            Boot.Frames(2);
            MenuPanel panel = OpenList(MenuList.MenuListAction.Chapters);
            // The list starts on Chapter 1. Right then Enter loads scene 14, the scene Chapter 2
            // loads in the runtime menu test.
            Assert.Equal("Chapter 1", panel.GetMenuOption<MenuList>(0).Selected.m_title);
            Press("UI_RIGHT");
            Press("UI_ENTER", 5);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.Equal(14, ZoneManager.Instance.UpcomingScene);
        }

        [Fact]
        public void TheSavesListRefusesAnEmptySlotAndLoadsTheChosenSave()
        {
            Boot.Start();
            Boot.Frames(2);
            // Loads scene 14 and hard-saves there, so slot 1 holds a save listed as chapter 2,
            // checkpoint 0.
            ZoneManager.Instance.LoadScene(14, true, false);
            Boot.Frames(5);
            Game.AcquireComponent<SaveLoadManager>().HardSave();
            MenuPanel panel = OpenList(MenuList.MenuListAction.SaveGames);
            MenuList saves = panel.GetMenuOption<MenuList>(0);
            Assert.Equal("SAVE GAME 1: CHAPTER 2 ( CHECKPOINT 0 )", saves.Selected.m_title);

            // Right goes to the next slot, which is empty: Enter is refused and the menu stays.
            // Left goes back to slot 1, whose scene 14 loads.
            Press("UI_RIGHT");
            Press("UI_ENTER", 5);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            Assert.True(panel.gameObject.activeSelf);

            Press("UI_LEFT");
            Press("UI_ENTER", 5);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.Equal(14, ZoneManager.Instance.UpcomingScene);
        }
            [Fact]
        public void AchievementsAreAskedForAndContinueWithNoSaveStartsANewGame()
        {
            Boot.Start();
            Boot.Frames(2);
            // Counts ShowAchievements events to check that the first option fires exactly one.
            int asked = 0;
            GameEventManager.Instance.Subscribe((e, o, a) => ++asked, GameEvent.ShowAchievements);
            MenuPanel.MenuOption newGame = Option(MenuPanel.MenuOptionAction.NewGame, "UI.NewGame");
            // Scene 13 tells the NewGame option's load apart from the scene 14 used elsewhere.
            newGame.m_levelIndex = 13;
            GamestateManager.Instance.SetPaused(true);
            Open(Panel<MenuPanelRuntimeSetup>("Title", Option(MenuPanel.MenuOptionAction.ShowAchievements, "UI.Achievements"),
                Option(MenuPanel.MenuOptionAction.ResumeLastSave, "UI.Continue"), newGame));
            Boot.Frames(10);

            Press("UI_ENTER", 2);
            Assert.Equal(1, asked);
            // With no save, Continue starts a new game: the scene queued is 13, the NewGame
            // option's level index.
            Press("UI_DOWN");
            Press("UI_ENTER", 5);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.Equal(13, ZoneManager.Instance.UpcomingScene);
        }
    }
}
