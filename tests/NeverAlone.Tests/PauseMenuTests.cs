/*
 * Drives the pause menu from the title page with the pad's buttons, each held down for one frame
 * and let up for one, and checks the gamestate, the time scale and the top of the UI stack after
 * each press. The first test walks the toolbar tabs and closes the menu with Special and with
 * Pause. The second steps past the last tab into a quit confirmation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class PauseMenuTests
    {
        [Fact]
        public void PauseOpensTheMenuItsTabsChangeWithTheShoulderButtonsAndSpecialOrPauseCloseIt()
        {
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            GamestateManager game = GamestateManager.Instance;
            Assert.Equal(GamestateManager.Gamestate.Playing, game.GetGamestate());

            Pages.Press(Pages.Pause);
            Assert.True(game.IsGamePaused());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(ui.IsPauseMenuShowing);
            PauseMenuUIPage menu = Assert.IsType<PauseMenuUIPage>(Pages.Top);
            // Only toggles that carry a ToolbarTabBehavior count as tabs, in hierarchy order.
            // Index 2 is the options tab, which is on when the menu opens.
            Toggle[] tabs = menu.GetComponentsInChildren<Toggle>().Where(t => t.GetComponent<ToolbarTabBehavior>()).ToArray();
            Assert.Equal(new[] { false, false, true }, tabs.Select(t => t.isOn));
            Assert.True(menu.GetComponentInChildren<OptionsUIPage>().gameObject.activeSelf);

            // Previous tab: chapter select shows, the options go, the cycle icons follow.
            Pages.Press(KeyCode.Joystick1Button4);
            Assert.Equal(new[] { false, true, false }, tabs.Select(t => t.isOn));
            Assert.True(menu.GetComponentInChildren<ChapterSelectUIPage>().gameObject.activeSelf);
            // GetComponentInChildren skips inactive objects, so null here means the options page
            // is either off or gone.
            Assert.Null(menu.GetComponentInChildren<OptionsUIPage>());
            Assert.Same(tabs[1].transform, menu.transform.Find("Toolbar/ChapterSelectTab/CycleIcons").parent);
            Pages.Press(KeyCode.Joystick1Button5);
            Assert.True(tabs[2].isOn);

            // Special closes it and resumes the game; Pause opens it again, and closes it.
            Pages.Press(KeyCode.LeftShift);
            Assert.False(game.IsGamePaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(ui.IsPauseMenuShowing);
            Assert.False(menu.Active);
            Pages.Press(Pages.Pause);
            Assert.True(ui.IsPauseMenuShowing);
            Assert.True(game.IsGamePaused());
            // The top is read again because the reopened menu may be a different instance from the
            // one closed above.
            menu = Assert.IsType<PauseMenuUIPage>(Pages.Top);
            Pages.Press(Pages.Pause);
            Assert.False(game.IsGamePaused());
            Assert.False(ui.IsPauseMenuShowing);
            Assert.False(menu.Active);
        }

        [Fact]
        public void NextPastTheLastTabAsksToQuitDenyingKeepsTheGameAndPauseIsIgnoredMeanwhile()
        {
            Pages.ToTitle();
            Pages.Press(Pages.Pause);
            PauseMenuUIPage menu = Assert.IsType<PauseMenuUIPage>(Pages.Top);

            // Next from the last tab (index 2) has no tab to move to, so it raises the quit popup
            // instead.
            Pages.Press(KeyCode.Joystick1Button5);
            ConfirmDenyUIPage popup = Assert.IsType<ConfirmDenyUIPage>(Pages.Top);
            Pages.Press(Pages.Pause);
            Assert.Same(popup, Pages.Top);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            // Special answers deny and returns to the menu with the game still paused. Jump,
            // further down, answers confirm.
            Pages.Press(KeyCode.LeftShift);
            Assert.Same(menu, Pages.Top);
            Assert.True(Pages.UI.IsPauseMenuShowing);
            Assert.False(Engine.QuitRequested);

            Pages.Press(KeyCode.Joystick1Button5);
            Pages.Press(KeyCode.Space);
            Assert.True(Engine.QuitRequested);
        }
    }
}
