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

        // Chapter 2 (scene 14, zone 2) is unlocked, played and saved in slot 1; the keyboard is
        // player 1's.
        static void PlayChapter2()
        {
            Boot.Start();
            Boot.Frames(2);
            ZoneManager.Instance.LoadScene(14, true, false);
            Boot.Frames(5);
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            slm.ChapterUnlocked("2");
            slm.HardSave();
            Keyboard();
        }

        static ChapterSelectCarouselItem Chapter(GameObject content, UIPageBehavior pause, int index, int zone, bool always)
        {
            GameObject go = Rect(content, "Chapter" + index, 400f, 300f);
            ChapterSelectCarouselItem item = go.AddComponent<ChapterSelectCarouselItem>();
            Set(item, "m_parentPage", pause);
            Set(item, "m_chapterIndex", index);
            Set(item, "m_zoneId", zone);
            Set(item, "m_alwaysUnlocked", always);
            Set(item, "m_loadConfirmationPrefab", ConfirmPage("LoadConfirm"));
            GameObject reset = Rect(go, "Reset", 40f, 40f);
            reset.SetActive(false);
            Set(item, "m_resetButtonObject", reset);
            GameObject icons = Rect(go, "Insights", 200f, 20f);
            Set(item, "m_insightDisplayLayoutGroup", icons.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>());
            GameObject icon = Rect(null, "InsightIcon", 20f, 20f);
            ChapterSelectInsightIconBehavior iconBehaviour = icon.AddComponent<ChapterSelectInsightIconBehavior>();
            Set(iconBehaviour, "m_image", icon.AddComponent<UnityEngine.UI.Image>());
            Set(iconBehaviour, "m_unlockedSprite", new Sprite { name = "Unlocked" });
            Set(iconBehaviour, "m_lockedSprite", new Sprite { name = "Locked" });
            Set(item, "m_insightIconPrefab", iconBehaviour);
            return item;
        }

        // The pause menu page with its chapter select tab: a carousel of the three chapters.
        static ChapterSelectUIPage OpenChapterSelect()
        {
            MenuUIPage pause = Page<MenuUIPage>("PauseMenu");
            GameObject chapters = Rect(pause.gameObject, "Chapters", 1024f, 576f);
            chapters.SetActive(false);
            ChapterSelectUIPage page = chapters.AddComponent<ChapterSelectUIPage>();
            PickerScrollRect picker = Picker(chapters);
            Set(page, "m_scrollRect", picker);
            Set(page, "m_parentPage", pause);
            Set(page, "m_resetConfirmationPrefab", ConfirmPage("ResetConfirm"));
            Set(page, "m_pageControl", PageControl(chapters, picker, 3));
            GameObject content = picker.content.gameObject;
            Chapter(content, pause, 13, 1756512083, true);
            Chapter(content, pause, 14, 2, false);
            Chapter(content, pause, 15, 1538092569, false);
            ToolbarTabBehavior tab = Child(pause.gameObject, "ChapterTab").AddComponent<ToolbarTabBehavior>();
            Set(tab, "m_uiPage", page);
            Set(tab, "m_type", ToolbarTabBehavior.TabType.ChapterSelect);

            GamestateManager.Instance.SetPaused(true);
            MenuUIPage open = Push(pause);
            open.GetComponentInChildren<ToolbarTabBehavior>().OnValueChanged(true);
            Boot.Frames(5);
            return open.GetComponentInChildren<ChapterSelectUIPage>();
        }

        [Fact]
        public void TheCarouselShowsTheUnlockedChaptersStartsAtTheSavedOneAndLoadsTheChosenChapter()
        {
            PlayChapter2();
            ChapterSelectUIPage page = OpenChapterSelect();
            ChapterSelectCarouselItem[] items = page.GetComponentsInChildren<ChapterSelectCarouselItem>(true);
            PickerScrollRect picker = page.GetComponentInChildren<PickerScrollRect>();
            DynamicPageControl dots = page.GetComponentInChildren<DynamicPageControl>();

            Assert.True(items[0].gameObject.activeSelf);
            Assert.True(items[1].gameObject.activeSelf);
            Assert.False(items[2].gameObject.activeSelf);
            Assert.Equal(1f, dots.maxValue);
            Assert.False(dots.Icons[2].gameObject.activeSelf);
            Assert.Equal(1, picker.FocusedIndex);
            Assert.True(items[1].Focused);
            Assert.True(Assert.Single(items[1].GetComponentsInChildren<ChapterSelectInsightIconBehavior>()).Unlocked);

            // To chapter 1; Interact there is refused, as it is not the zone being played.
            PressKey(KeyCode.A, 20);
            Assert.True(items[0].Focused);
            PressKey(KeyCode.E, 5);
            Assert.Equal(1, Game.AcquireComponent<UIManager>().m_uiStack.Count);

            PressKey(KeyCode.Space, 5);
            ConfirmDenyUIPage confirm = Object.FindObjectOfType<ConfirmDenyUIPage>();
            Assert.NotNull(confirm);
            PressKey(KeyCode.Space, 5);
            Assert.Equal(13, ZoneManager.Instance.UpcomingScene);
            Assert.False(GamestateManager.Instance.IsGamePaused());
        }
            [Fact]
        public void InteractOnTheChapterBeingPlayedConfirmsAndRestartsItFromItsCheckpoint()
        {
            PlayChapter2();
            int restarts = 0;
            GameEventManager.Instance.Subscribe((e, s, a) => ++restarts, GameEvent.GameRestart);
            ChapterSelectUIPage page = OpenChapterSelect();
            ChapterSelectCarouselItem current = page.GetComponentsInChildren<ChapterSelectCarouselItem>()[1];
            Assert.True(current.transform.Find("Reset").gameObject.activeSelf);

            PressKey(KeyCode.E, 5);
            Assert.NotNull(Object.FindObjectOfType<ConfirmDenyUIPage>());
            PressKey(KeyCode.Space, 5);
            Assert.Equal(1, restarts);
            Assert.Equal(0, Game.AcquireComponent<UIManager>().m_uiStack.Count);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.Equal(-1, ZoneManager.Instance.UpcomingScene);
        }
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
            Assert.Equal("1 / 1 UNLOCKED", menu.m_insightLabel.text);
            // The locked chapter 3 cannot be selected.
            Press("UI_DOWN", 10);
            Assert.Equal(1, menu.GetComponent<MenuPanel>().GetSelectedButtonIndex());
            Press("UI_ENTER", 5);
            Assert.Equal(14, ZoneManager.Instance.UpcomingScene);
        }
    }
}
