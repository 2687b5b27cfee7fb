/*
 * Drives the title menu through key presses and checks what the UI stack and ZoneManager do. Space
 * is Play: with no usable save it pushes a message page, and the scene load begins only when that
 * page is dismissed. E opens the pause menu from the title, and the pause key closes it and puts
 * the title back on top.
 */
using UnityEngine;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class TitleTests
    {
        [Fact]
        public void PlayWithNoSaveShowsTheMessageAndItsDismissalStartsANewGameInSceneThirteen()
        {
            TitleMenuUIPage title = Pages.ToTitle();
            Assert.True(title.Active);

            Pages.Press(KeyCode.Space);
            MessageUIPage message = Assert.IsType<MessageUIPage>(Pages.Top);
            Assert.False(title.Active);
            // Nothing loads while the message is up.
            Assert.False(ZoneManager.Instance.IsLoadingScene);

            Pages.Press(KeyCode.Space);
            Assert.False(message.Active);
            Assert.IsType<LoadingUIPage>(Pages.Top);
            Assert.Equal(13, ZoneManager.Instance.UpcomingScene);
        }

        [Fact]
        public void PlayResumesSlotOneButNotASaveInThePrologue()
        {
            TitleMenuUIPage title = Pages.ToTitle();
            GamestateSerializer save = Game.AcquireComponent<SaveLoadManager>().GetSerializer();
            // Slot one holds a save, but with this zone id Play still shows the message and loads
            // nothing.
            save.Save("SAVESLOT_INDEX_1", 1);
            save.Save("ZONE_ID_1", 1756512083);
            Pages.Press(KeyCode.Space);
            Assert.IsType<MessageUIPage>(Pages.Top);
            Assert.False(ZoneManager.Instance.IsLoadingScene);
            // The message is popped by hand so the next press reaches the title again.
            Pages.UI.m_uiStack.Pop();

            // Chapter 2's zone: its scene, 14, loads with no message.
            save.Save("ZONE_ID_1", 2);
            Pages.Press(KeyCode.Space);
            Assert.IsType<LoadingUIPage>(Pages.Top);
            Assert.Equal(14, ZoneManager.Instance.UpcomingScene);
        }

        [Fact]
        public void InteractOnTheTitleOpensThePauseMenuAndPauseClosesIt()
        {
            TitleMenuUIPage title = Pages.ToTitle();
            Pages.Press(KeyCode.E);
            // Opening the pause menu from the title also pauses the game state, and closing it
            // unpauses.
            Assert.True(GamestateManager.Instance.IsGamePaused());
            Assert.True(Pages.UI.IsPauseMenuShowing);
            Assert.IsType<PauseMenuUIPage>(Pages.Top);
            Assert.False(title.Active);

            Pages.Press(Pages.Pause);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.False(Pages.UI.IsPauseMenuShowing);
            Assert.Same(title, Pages.Top);
        }
    }
}
