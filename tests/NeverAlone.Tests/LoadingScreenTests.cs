using UnityEngine;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class LoadingScreenTests
    {
        [Fact]
        public void ANewGameShowsChapterOnesQuoteWaitsForJumpThenLaunchesItsScene()
        {
            Pages.ToTitle();
            Pages.Press(KeyCode.Space);
            Input.PressKey(KeyCode.Space);
            Engine.Step(Boot.Dt);
            UIManager ui = Pages.UI;
            LoadingUIPage page = Assert.IsType<LoadingUIPage>(Pages.Top);
            Assert.Equal(1, ui.m_uiStack.Count);
            Assert.True(ui.LoadScreenDisplayed);
            Assert.True(InputSystem.IsPlayerInputIgnored());
            // Chapter 1 has an insight: its quote and caption with the insight's picture.
            Assert.Equal(1f, ui.m_loadingInsight.alpha);
            Assert.Equal(0f, ui.m_loadingNoInsight.alpha);
            MIVIRO.Localization strings = Game.Acquire<MIVIRO.Localization>();
            Assert.Equal(strings.GetString("LoadingScreen.Chapter1.Description.01"), ui.m_loadingQuoteInsight.text);
            Assert.Equal(strings.GetString("LoadingScreen.Chapter1.Description.02"), ui.m_loadingCaption.text);
            // Not loaded yet: the launch button does nothing.
            page.LaunchScene();
            Assert.Equal(13, ZoneManager.Instance.UpcomingScene);
            Assert.Equal(1f, Time.timeScale);

            // Loaded: time stops, the dots give way to the buttons, and Jump launches the scene.
            CanvasGroup buttons = page.transform.Find("Buttons").GetComponent<CanvasGroup>();
            Boot.Frames(3);

            Assert.Equal(0f, Time.timeScale);
            Assert.False(page.transform.Find("InProgress").gameObject.activeSelf);
            Boot.Frames(55);
            Assert.Equal(1f, buttons.alpha);
            Assert.Equal(13, ZoneManager.Instance.UpcomingScene);
            Pages.Press(KeyCode.Space);
            Assert.Equal(13, Application.loadedLevel);
            Assert.False(ZoneManager.Instance.IsLoadingScene);
        }

        [Fact]
        public void WhenTheMainMenusZoneIsReadyTimeRunsAgainAndTheLoadingScreenFadesOut()
        {
            Pages.ToTitle();
            Game.QuitToMainMenu();
            Engine.Step(Boot.Dt);
            Assert.IsType<LoadingUIPage>(Pages.Top);
            Assert.True(Pages.UI.LoadScreenDisplayed);
            Boot.Frames(2);
            Assert.Equal(1, Application.loadedLevel);
            // The loading screen stays up until the main menu's zone is ready, which takes it down;
            // the title shows.
            UIManager ui = Pages.UI;
            Boot.Frames(60);

            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0f, ui.m_loadingScreen.alpha);
            Assert.Equal(1, ui.m_uiStack.Count);
            Assert.IsType<TitleMenuUIPage>(ui.m_uiStack.Peek());
        }
    }
}
