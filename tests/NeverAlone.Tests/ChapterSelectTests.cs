/*
 * Tests both chapter select menus. PressKey and Press press a key or a named button and then run
 * one more frame than asked. The pause menu's carousel page is reached by opening the pause page
 * and stepping back one tab. The carousel tests check which chapters show and where focus starts,
 * and what Interact and the confirm page do for a chapter that is not being played and for the one
 * that is. The last test builds the panel menu's objects by hand and checks locked chapters,
 * thumbnails, the insight count and loading.
 */
using NeverAlone.UI;
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class ChapterSelectTests
    {
        static void PressKey(KeyCode key, int frames = 1)
        {
            Input.PressKey(key);
            Boot.Frames(frames + 1);
        }

        // The pause menu's chapter select: the previous tab from the options.
        static ChapterSelectUIPage OpenChapterSelect()
        {
            Pages.Press(Pages.Pause);
            Pages.Press(KeyCode.Joystick1Button4);
            Boot.Frames(5);
            // Searches the whole canvas, so the page must have opened in the five frames before.
            return Pages.UI.m_canvasRoot.GetComponentInChildren<ChapterSelectUIPage>();
        }

        [Fact]
        public void TheCarouselShowsTheUnlockedChaptersStartsAtTheSavedOneAndLoadsTheChosenChapter()
        {
            // On the title, chapter 2 (scene 14, zone 2) unlocked and saved in slot 1.
            Pages.ToTitle();
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            slm.ChapterUnlocked("2");
            // Slot 1 saved at zone 2 is what makes the carousel start on chapter 2 below.
            slm.GetSerializer().Save("SAVESLOT_INDEX_1", 1);
            slm.GetSerializer().Save("ZONE_ID_1", 2);
            ChapterSelectUIPage page = OpenChapterSelect();
            ChapterSelectCarouselItem[] items = page.GetComponentsInChildren<ChapterSelectCarouselItem>(true);
            PickerScrollRect picker = page.GetComponentInChildren<PickerScrollRect>();
            DynamicPageControl dots = page.GetComponentInChildren<DynamicPageControl>();

            Assert.True(items[0].gameObject.activeSelf);
            Assert.True(items[1].gameObject.activeSelf);
            // Chapter 3 is still locked, so its item and its page dot are hidden, and the dots
            // span two pages, 0 to 1.
            Assert.False(items[2].gameObject.activeSelf);
            Assert.Equal(1f, dots.maxValue);
            Assert.False(dots.Icons[2].gameObject.activeSelf);
            // Focus starts on index 1, chapter 2, the saved zone.
            Assert.Equal(1, picker.FocusedIndex);
            Assert.True(items[1].Focused);
            Assert.True(Assert.Single(items[1].GetComponentsInChildren<ChapterSelectInsightIconBehavior>()).Unlocked);

            // To chapter 1; Interact there is refused, as it is not a zone being played.
            PressKey(KeyCode.A, 20);
            Assert.True(items[0].Focused);
            // The top page stays the pause menu, with no confirm page opened.
            PressKey(KeyCode.E, 5);
            Assert.IsType<PauseMenuUIPage>(Pages.Top);

            // Space on the focused chapter asks for confirmation; the second Space confirms,
            // queuing chapter 1's scene 13 and unpausing.
            PressKey(KeyCode.Space, 5);
            Assert.IsType<ConfirmDenyUIPage>(Pages.Top);
            PressKey(KeyCode.Space, 5);
            Assert.Equal(13, ZoneManager.Instance.UpcomingScene);
            Assert.False(GamestateManager.Instance.IsGamePaused());
        }

        [Fact]
        public void InteractOnTheChapterBeingPlayedConfirmsAndRestartsItFromItsCheckpoint()
        {
            // Chapter 2 unlocked and saved, launched from its loading screen.
            Pages.ToTitle();
            ZoneManager.Instance.LoadScene(14, true, false);
            Boot.Frames(5);
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            slm.ChapterUnlocked("2");
            slm.HardSave();
            // Space leaves the loading screen.
            Pages.Press(KeyCode.Space);
            // Playing, as the chapter's first checkpoint leaves it, with its players.
            GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Playing);
            WorldScene.Player(ActorType.Girl, Vector3.zero);
            WorldScene.Player(ActorType.Companion, Vector3.zero);
            int restarts = 0;
            // Counts GameRestart events, so the test can expect exactly one.
            GameEventManager.Instance.Subscribe((e, s, a) => ++restarts, GameEvent.GameRestart);
            ChapterSelectUIPage page = OpenChapterSelect();
            ChapterSelectCarouselItem current = page.GetComponentsInChildren<ChapterSelectCarouselItem>()[1];
            // The item of the chapter being played shows its Reset marker.
            Assert.True(current.transform.Find("Reset").gameObject.activeSelf);

            PressKey(KeyCode.E, 5);
            Assert.IsType<ConfirmDenyUIPage>(Pages.Top);
            PressKey(KeyCode.Space, 5);
            // Confirming restarts the chapter once, empties the UI stack and unpauses, with no
            // scene queued, shown by -1.
            Assert.Equal(1, restarts);
            Assert.Equal(0, Pages.UI.m_uiStack.Count);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.Equal(-1, ZoneManager.Instance.UpcomingScene);
        }

            /// <summary>
            /// Like PressKey, but for a named input button.
            /// </summary>
            static void Press(string button, int frames = 1)
        {
            Input.PressButton(button);
            Boot.Frames(frames + 1);
        }

        // The NGUI chapter select: a scrolling grid of the three chapters (a button each, named
        // for its thumbnail) and the label of the chapter's insights.
        static ChapterSelectMenu ChapterSelectPanel()
        {
            MenuPanel panel = Panel<MenuPanel>("ChapterSelect");
            panel.m_menu.gameObject.AddComponent<UIPanel>();
            UICenterOnChild center = panel.m_menu.gameObject.AddComponent<UICenterOnChild>();
            // Each button's menu data is the scene its chapter loads: 13, 14 and 15.
            int[] scenes = { 13, 14, 15 };
            for (int i = 0; i < scenes.Length; ++i)
            {
                GameObject go = Child(panel.m_menu.gameObject, "Chapter" + (i + 1));
                go.AddComponent<UIWidget>();
                MenuButton button = go.AddComponent<MenuButton>();
                button.m_button = go.AddComponent<UIButton>();
                button.m_label = Label(go, "Label");
                button.m_option = Option(MenuPanel.MenuOptionAction.LoadChapter, "Chapter " + (i + 1));
                button.m_menuData = scenes[i];
                NeverAlone.ChapterSelectMenuItem item = go.AddComponent<NeverAlone.ChapterSelectMenuItem>();
                item.m_thumbnail = Child(go, "Thumbnail").AddComponent<UITexture>();
                // Only chapter 1 counts as unlocked without a save.
                item.m_alwaysUnlocked = i == 0;
            }
            ChapterSelectMenu menu = panel.gameObject.AddComponent<ChapterSelectMenu>();
            menu.m_centerOnChild = center;
            menu.m_insightContainer = Fade(Child(panel.gameObject, "Insights"));
            menu.m_insightContainer.gameObject.AddComponent<UIWidget>();
            menu.m_insightLabel = Label(menu.m_insightContainer.gameObject, "Count");
            return menu;
        }

        [Fact]
        public void TheMenuShowsTheUnlockedChaptersWithThumbnailsAndInsightsAndLoadsTheChosenOne()
        {
            Boot.Start();
            Boot.Frames(2);
            Game.AcquireComponent<SaveLoadManager>().ChapterUnlocked("2");
            Texture2D thumbnail = new Texture2D(8, 8) { name = "Chapter2" };
            // Registered under the path that the menu is expected to load chapter 2's thumbnail
            // from; the check below allows ten frames for it.
            Engine.AddResource("Thumbnails/Chapter2_Thumbnail", thumbnail);
            GamestateManager.Instance.SetPaused(true);
            ChapterSelectMenu menu = Open(ChapterSelectPanel().GetComponent<MenuPanel>()).GetComponent<ChapterSelectMenu>();
            Boot.Frames(2);

            // It opens on the furthest chapter unlocked; the panel's selection then starts at the
            // first.
            NeverAlone.ChapterSelectMenuItem[] items = menu.GetComponentsInChildren<NeverAlone.ChapterSelectMenuItem>(true);
            Assert.True(items[1].gameObject.activeSelf);
            Assert.False(items[2].gameObject.activeSelf);
            Assert.Same(items[1].gameObject, menu.m_centerOnChild.centeredObject);
            Boot.Frames(10);
            Assert.Same(thumbnail, items[1].m_thumbnail.mainTexture);

            Press("UI_DOWN", 10);
            // With chapter 2 selected, the label counts its insights as one of one unlocked.
            Assert.Equal("1 / 1 UNLOCKED", menu.m_insightLabel.text);
            // The locked chapter 3 cannot be selected.
            Press("UI_DOWN", 10);
            // The selection stays on index 1, chapter 2.
            Assert.Equal(1, menu.GetComponent<MenuPanel>().GetSelectedButtonIndex());
            Press("UI_ENTER", 5);
            // Enter loads the selected button's menu data, scene 14.
            Assert.Equal(14, ZoneManager.Instance.UpcomingScene);
        }
    }
}
