using NeverAlone.UI;
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class CreditsTests
    {
        [Fact]
        public void TheCreditsMenuRollsItsTextUpOverItsDurationThenPopsBack()
        {
            Boot.Start();
            Boot.Frames(2);
            UIManager ui = Game.AcquireComponent<UIManager>();
            MenuPanel.MenuOption credits = Option(MenuPanel.MenuOptionAction.PushMenu, "UI.Credits");
            credits.m_pushMenu = ui.m_creditsMenuPrefab;
            GamestateManager.Instance.SetPaused(true);
            MenuPanel main = Open(Panel<MenuPanelRuntimeSetup>("Main", credits));
            Boot.Frames(10);

            Input.PressButton("UI_ENTER");
            Boot.Frames(2);
            CreditsMenu roll = Object.FindObjectOfType<CreditsMenu>();
            Assert.Equal(roll.m_credits.text, roll.m_creditsLabel.text);
            float scale = Screen.height / 1080f;
            Assert.Equal((int)(ui.m_creditsMenuPrefab.GetComponent<CreditsMenu>().m_creditsLabel.fontSize * scale), roll.m_creditsLabel.fontSize);

            // Halfway through its time, shorter on a lower screen, the label is on its way up, a
            // screen and its height; at the end the menu pops back.
            TweenAnchoredPosition tween = roll.m_creditsLabel.GetComponent<TweenAnchoredPosition>();
            Engine.Run(scale * roll.m_duration / 2f, 0.25f);
            Assert.True(tween.to > Screen.height);
            Assert.InRange(roll.m_creditsLabel.topAnchor.absolute, tween.to * 0.3f, tween.to * 0.7f);
            Engine.Run(scale * roll.m_duration / 2f + 1f, 0.25f);
            Assert.True(roll == null);
            Assert.True(main.gameObject.activeSelf);
        }
            [Fact]
        public void TheCreditsItemOpensTheCreditsPageWhichAnyKeySkips()
        {
            Boot.Start();
            Boot.Frames(2);
            Keyboard();
            UIManager ui = Game.AcquireComponent<UIManager>();
            MenuUIPage pause = Page<MenuUIPage>("PauseMenu");
            PickerScrollRect picker = Picker(pause.gameObject);
            CreditsCarouselItem item = Rect(picker.content.gameObject, "Credits", 400f, 300f).AddComponent<CreditsCarouselItem>();
            Set(item, "m_parentPage", pause);
            Set(item, "m_creditsUIPagePrefab", Page<CreditsUIPage>("CreditsPage"));
            GamestateManager.Instance.SetPaused(true);
            Push(pause);
            Boot.Frames(5);

            Input.PressKey(KeyCode.Space);
            Boot.Frames(2);
            Assert.True(ui.CreditsShowing);
            Assert.IsType<CreditsUIPage>(ui.m_uiStack.Peek());
            CreditsMenu roll = Object.FindObjectOfType<CreditsMenu>();
            Assert.Equal(roll.m_credits.text, roll.m_creditsLabel.text);
            // Credits asked for again while they show are refused.
            Assert.Null(ui.ShowCredits());
            Assert.Single(Object.FindObjectsOfType<CreditsMenu>());

            Input.PressKey(KeyCode.K);
            Boot.Frames(5);
            Assert.False(ui.CreditsShowing);
            Assert.Null(Object.FindObjectOfType<CreditsMenu>());
            Assert.IsType<MenuUIPage>(ui.m_uiStack.Peek());
            // The black screen shows over the skip and fades away.
            Assert.InRange(ui.m_simpleBlack.alpha, 0.01f, 0.99f);
        }
    }
}
