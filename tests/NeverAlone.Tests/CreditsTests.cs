using NeverAlone.UI;
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class CreditsTests
    {
        const string Text = "NEVER ALONE\nA game made by many\nThank you for playing";

        // The credits panel: its text asset in a label that rolls up over two seconds.
        static MenuPanel CreditsPanel()
        {
            MenuPanel panel = Panel<MenuPanel>("Credits");
            CreditsMenu credits = panel.gameObject.AddComponent<CreditsMenu>();
            credits.m_credits = new TextAsset(Text);
            credits.m_creditsLabel = Label(panel.gameObject, "Text");
            credits.m_creditsLabel.fontSize = 40;
            credits.m_creditsLabel.height = 600;
            TweenAnchoredPosition roll = credits.m_creditsLabel.gameObject.AddComponent<TweenAnchoredPosition>();
            roll.enabled = false;
            Set(credits, "m_tween", roll);
            credits.m_duration = 2f;
            return panel;
        }

        // The NGUI root the UIManager's menus sit under, and where it shows the credits.
        static UIManager CreditsUI()
        {
            UIManager ui = Overlays();
            ui.gameObject.AddComponent<UIRoot>();
            ui.m_creditsMenuPrefab = CreditsPanel();
            ui.m_creditsContainer = Child(ui.gameObject, "Credits");
            return ui;
        }

        [Fact]
        public void TheCreditsMenuRollsItsTextUpOverItsDurationThenPopsBack()
        {
            Boot.Start();
            Boot.Frames(2);
            UIManager ui = CreditsUI();
            MenuPanel.MenuOption credits = Option(MenuPanel.MenuOptionAction.PushMenu, "UI.Credits");
            credits.m_pushMenu = ui.m_creditsMenuPrefab;
            GamestateManager.Instance.SetPaused(true);
            MenuPanel main = Open(Panel<MenuPanelRuntimeSetup>("Main", credits));
            Boot.Frames(10);

            Input.PressButton("UI_ENTER");
            Boot.Frames(2);
            CreditsMenu roll = Object.FindObjectOfType<CreditsMenu>();
            Assert.Equal(Text, roll.m_creditsLabel.text);
            float scale = Screen.height / 1080f;
            Assert.Equal((int)(40 * scale), roll.m_creditsLabel.fontSize);

            // Halfway through its time the label is on its way up, a screen and its height; at the
            // end the menu pops back.
            TweenAnchoredPosition tween = roll.m_creditsLabel.GetComponent<TweenAnchoredPosition>();
            Boot.Frames(Mathf.RoundToInt(scale * 2f / 2f / Boot.Dt));
            Assert.True(tween.to > Screen.height);
            Assert.InRange(roll.m_creditsLabel.topAnchor.absolute, tween.to * 0.3f, tween.to * 0.7f);
            Boot.Frames(Mathf.RoundToInt(scale * 2f / 2f / Boot.Dt) + 10);
            Assert.True(roll == null);
            Assert.True(main.gameObject.activeSelf);
        }
            [Fact]
        public void TheCreditsItemOpensTheCreditsPageWhichAnyKeySkips()
        {
            Boot.Start();
            Boot.Frames(2);
            Keyboard();
            UIManager ui = CreditsUI();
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
            Assert.Equal(Text, Object.FindObjectOfType<CreditsMenu>().m_creditsLabel.text);
            // Credits asked for again while they show are refused.
            Assert.Null(ui.ShowCredits());
            Assert.Single(Object.FindObjectsOfType<CreditsMenu>());

            Input.PressKey(KeyCode.K);
            Boot.Frames(5);
            Assert.False(ui.CreditsShowing);
            Assert.Null(Object.FindObjectOfType<CreditsMenu>());
            Assert.IsType<MenuUIPage>(ui.m_uiStack.Peek());
        }
    }
}
