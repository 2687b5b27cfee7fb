using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class PauseMenuTests
    {
        // The pause menu prefab: a toolbar of two tabs (options, then chapters), each showing its
        // page, the cycle icons on the selected tab, and the side buttons pressed past either end.
        public static PauseMenuUIPage PauseMenu()
        {
            PauseMenuUIPage page = Pages.Page<PauseMenuUIPage>("PauseMenu");
            GameObject toolbar = MenuPrefabs.Child(page.gameObject, "Toolbar");
            ToggleGroup group = toolbar.AddComponent<ToggleGroup>();
            ToolbarBehavior bar = toolbar.AddComponent<ToolbarBehavior>();
            MenuPrefabs.Set(bar, "m_parentPage", page);
            MenuPrefabs.Set(bar, "m_cycleIconsObject", MenuPrefabs.Child(toolbar, "CycleIcons").AddComponent<RectTransform>());
            MenuPrefabs.Set(bar, "m_leftButton", SideButton(toolbar, "Left"));
            MenuPrefabs.Set(bar, "m_rightButton", SideButton(toolbar, "Right"));
            string[] tabs = { "Options", "ChapterSelect" };
            for (int i = 0; i < tabs.Length; ++i)
            {
                MenuUIPage tabPage = Pages.Page<MenuUIPage>(tabs[i] + "Page");
                tabPage.transform.SetParent(page.transform, false);
                tabPage.gameObject.SetActive(i == 0);
                GameObject go = MenuPrefabs.Child(toolbar, tabs[i] + "Tab");
                Toggle toggle = go.AddComponent<Toggle>();
                toggle.isOn = i == 0;
                toggle.group = group;
                ToolbarTabBehavior tab = go.AddComponent<ToolbarTabBehavior>();
                MenuPrefabs.Set(tab, "m_uiPage", tabPage);
                MenuPrefabs.Set(tab, "m_type", (ToolbarTabBehavior.TabType)System.Enum.Parse(typeof(ToolbarTabBehavior.TabType), tabs[i]));
                Engine.AddPersistentListener(toggle.onValueChanged, tab, "OnValueChanged");
            }
            return page;
        }

        static Button SideButton(GameObject parent, string name)
        {
            GameObject go = MenuPrefabs.Child(parent, name);
            Button button = go.AddComponent<Button>();
            button.image = go.AddComponent<Image>();
            return button;
        }

        static GameObject TabPage(PauseMenuUIPage menu, string name)
        {
            return menu.transform.Find(name + "Page").gameObject;
        }

        [Fact]
        public void PauseOpensTheMenuItsTabsChangeWithTheShoulderButtonsAndSpecialOrPauseCloseIt()
        {
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            ui.m_pauseMenuPrefab = PauseMenu().transform;
            GamestateManager game = GamestateManager.Instance;
            Assert.Equal(GamestateManager.Gamestate.Playing, game.GetGamestate());

            Pages.Press(Pages.Pause);
            Assert.True(game.IsGamePaused());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(ui.IsPauseMenuShowing);
            PauseMenuUIPage menu = Assert.IsType<PauseMenuUIPage>(Pages.Top);
            Toggle[] tabs = menu.GetComponentsInChildren<Toggle>();
            int rightPresses = 0;
            menu.GetComponentsInChildren<Button>().Single(b => b.name == "Right").onClick.AddListener(() => ++rightPresses);

            // Next tab: the chapters' page shows, the options' fades out; past the last tab the
            // right button is pressed.
            Pages.Press(KeyCode.Joystick1Button5);
            Assert.Equal(new[] { false, true }, tabs.Select(t => t.isOn));
            Boot.Frames(55);
            Assert.False(TabPage(menu, "Options").activeSelf);
            Assert.True(TabPage(menu, "ChapterSelect").activeSelf);
            Pages.Press(KeyCode.Joystick1Button5);
            Assert.Equal(1, rightPresses);
            Assert.True(tabs[1].isOn);
            Pages.Press(KeyCode.Joystick1Button4);
            Assert.Equal(new[] { true, false }, tabs.Select(t => t.isOn));

            // Special closes it and resumes the game; Pause opens it again, and closes it.
            Pages.Press(KeyCode.LeftShift);
            Assert.False(game.IsGamePaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(ui.IsPauseMenuShowing);
            Assert.False(menu.Active);
            Pages.Press(Pages.Pause);
            Assert.True(ui.IsPauseMenuShowing);
            Assert.True(game.IsGamePaused());
            menu = Assert.IsType<PauseMenuUIPage>(Pages.Top);
            Pages.Press(Pages.Pause);
            Assert.False(game.IsGamePaused());
            Assert.False(ui.IsPauseMenuShowing);
            Assert.False(menu.Active);
        }

        [Fact]
        public void QuitAsksFirstDenyingKeepsTheGameAndPauseIsIgnoredMeanwhile()
        {
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            ui.m_pauseMenuPrefab = PauseMenu().transform;
            ui.m_confirmQuitPagePrefab = Pages.Page<ConfirmDenyUIPage>("ConfirmQuit");
            Pages.Press(Pages.Pause);
            PauseMenuUIPage menu = Assert.IsType<PauseMenuUIPage>(Pages.Top);

            menu.ShowQuitPopup();
            ConfirmDenyUIPage popup = Assert.IsType<ConfirmDenyUIPage>(Pages.Top);
            Pages.Press(Pages.Pause);
            Assert.Same(popup, Pages.Top);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            Pages.Press(KeyCode.LeftShift);
            Assert.Same(menu, Pages.Top);
            Assert.False(Engine.QuitRequested);

            menu.ShowQuitPopup();
            Pages.Press(KeyCode.Space);
            Assert.True(Engine.QuitRequested);
        }
    }
}
