using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class ErrorDialogTests
    {
        static void Press(string button, int frames = 1)
        {
            Input.PressButton(button);
            Boot.Frames(frames + 1);
        }

        [Fact]
        public void ACorruptSaveDialogPausesAndAfterItsDelayEnterDeletesTheProfile()
        {
            Boot.Start();
            Boot.Frames(2);
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            slm.ChapterUnlocked("2");
            ErrorHandler errors = ErrorDialogs(Error(ErrorHandler.ErrorDialogType.CorruptSave, MenuPanel.MenuOptionAction.DeleteCorruptedData, MenuPanel.MenuOptionAction.Cancel));

            errors.PushError(ErrorHandler.ErrorDialogType.CorruptSave);
            ErrorDialog dialog = errors.m_errorRootNode.GetComponentInChildren<ErrorDialog>();
            Assert.Equal("PLAY", dialog.m_title.GetComponent<UILabel>().text);
            Assert.Equal("For the best experience, play with a game controller.", dialog.m_subtitle.GetComponent<UILabel>().text);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            Assert.True(ErrorHandler.IsShowing);
            Assert.True(MenuPanel.m_blockInputDueToError);

            // Enter at once is too soon: the press that raised the dialog must not answer it.
            Press("UI_ENTER");
            Assert.True(ErrorHandler.IsShowing);
            Assert.Contains("2", slm.GetUnlockedChapterIds());

            Boot.Frames(15);
            Press("UI_ENTER", 10);
            Assert.False(ErrorHandler.IsShowing);
            Assert.True(dialog == null);
            Assert.False(MenuPanel.m_blockInputDueToError);
            Assert.Empty(slm.GetUnlockedChapterIds());
        }
            [Fact]
        public void DialogsStackAndTheTopOneAnswersSignInChangeQuitsToTheMenuAndRefusesCancel()
        {
            Boot.Start();
            Boot.Frames(2);
            ErrorHandler errors = ErrorDialogs(
                Error(ErrorHandler.ErrorDialogType.NoFreeSpace, MenuPanel.MenuOptionAction.Resume, MenuPanel.MenuOptionAction.Nothing),
                Error(ErrorHandler.ErrorDialogType.SignInChange, MenuPanel.MenuOptionAction.QuitToMenu, MenuPanel.MenuOptionAction.Nothing));
            errors.PushError(ErrorHandler.ErrorDialogType.SignInChange);
            errors.PushError(ErrorHandler.ErrorDialogType.NoFreeSpace);
            errors.PushError(ErrorHandler.ErrorDialogType.SignInChange);
            ErrorDialog[] dialogs = errors.m_errorRootNode.GetComponentsInChildren<ErrorDialog>();
            Assert.Equal(2, dialogs.Length);
            Assert.Equal("xb1-A YES", dialogs[1].m_confirm.GetComponent<UILabel>().text);
            Assert.Equal("", dialogs[1].m_cancel.GetComponent<UILabel>().text);

            // The top one answers: it closes, and the one below fades in again.
            Boot.Frames(15);
            Press("UI_ENTER", 10);
            Assert.True(dialogs[1] == null);
            Assert.Equal(1f, dialogs[0].GetComponent<UIWidget>().alpha);

            // Cancel does nothing on a dialog that has none; Enter quits to the menu.
            Boot.Frames(15);
            Press("CANCEL", 10);
            Assert.True(dialogs[0] != null);
            Assert.Equal(0, Application.loadedLevel);
            Press("UI_ENTER", 10);
            Assert.Equal(1, Application.loadedLevel);
        }
            [Fact]
        public void ResumingAControllerDisconnectFromPlayer1DropsTheOtherPlayer()
        {
            Boot.Start();
            Boot.Frames(2);
            Keyboard();
            SecondPad();
            Boot.Frames(2);
            // With players in, pausing opens the UIManager's pause menu page.
            Game.AcquireComponent<UIManager>().m_pauseMenuPrefab = Page<NeverAlone.UI.MenuUIPage>("PauseMenu").transform;
            ErrorHandler errors = ErrorDialogs(Error(ErrorHandler.ErrorDialogType.ControllerDisconnect, MenuPanel.MenuOptionAction.Resume, MenuPanel.MenuOptionAction.Nothing));

            errors.PushError(ErrorHandler.ErrorDialogType.ControllerDisconnect);
            Boot.Frames(15);
            Input.PressKey(KeyCode.Space);
            Boot.Frames(10);
            Assert.False(ErrorHandler.IsShowing);
            Assert.Equal(1, Game.Acquire<SessionManager>().GetUserCount());
            Assert.False(PlayerManager.IsTwoPlayer);
        }
    }
}
