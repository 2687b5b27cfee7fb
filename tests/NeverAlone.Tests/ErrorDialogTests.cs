/*
 * Checks the error dialogs on a damaged save. A profile file holding text that cannot be read
 * raises the damaged-save dialog on boot. The dialog pauses the game, blocks menu input, and
 * ignores Enter until its delay has passed. After that, Enter deletes the profile and takes the
 * dialog down. A second test pushes dialogs directly and checks that a repeated type is dropped.
 * It also checks that the top dialog answers only the buttons it labels.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class ErrorDialogTests
    {
        /// <summary>
        /// Presses the button, then runs one frame more than asked, so the press is read and its
        /// effect has a frame to show.
        /// </summary>
        static void Press(string button, int frames = 1)
        {
            Input.PressButton(button);
            Boot.Frames(frames + 1);
        }

        [Fact]
        public void ADamagedProfileShowsTheCorruptSaveDialogWhichAfterItsDelayEnterDeletesTheProfile()
        {
            string data = Boot.NewDataFolder();
            Directory.CreateDirectory(data);
            string profile = Path.Combine(data, "profile.dat");
            // Anything that is not a valid profile will do; it only has to fail to load.
            File.WriteAllText(profile, "not a profile");
            Boot.Start(data);
            Boot.Frames(2);
            ErrorDialog dialog = ErrorHandler.Instance.m_errorRootNode.GetComponentInChildren<ErrorDialog>();
            Assert.Equal("DAMAGED SAVE", dialog.m_title.GetComponent<UILabel>().text);
            Assert.Equal("Your saved game is damaged and cannot be loaded. Delete it to start again.", dialog.m_subtitle.GetComponent<UILabel>().text);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            Assert.True(MenuPanel.m_blockInputDueToError);

            // Enter at once is too soon: the press that raised the dialog must not answer it.
            Press("UI_ENTER");
            Assert.True(ErrorHandler.IsShowing);
            Assert.True(File.Exists(profile));

            // Fifteen frames let the dialog's delay pass. An Enter two frames after boot was
            // refused; one after these frames is taken.
            Boot.Frames(15);
            Press("UI_ENTER", 10);
            Assert.False(ErrorHandler.IsShowing);
            // A Unity object that has been destroyed compares equal to null with ==. So this
            // proves the dialog was destroyed, where Assert.Null would not.
            Assert.True(dialog == null);
            Assert.False(MenuPanel.m_blockInputDueToError);
            Assert.False(File.Exists(profile));
        }
            [Fact]
        public void DialogsStackOneOfATypeAndTheTopOneAnswersOnlyWhatItOffers()
        {
            Boot.Start();
            Boot.Frames(2);
            ErrorHandler errors = ErrorHandler.Instance;
            errors.PushError(ErrorHandler.ErrorDialogType.NoFreeSpace);
            errors.PushError(ErrorHandler.ErrorDialogType.CorruptSave);
            // The repeated NoFreeSpace is ignored while one is already stacked, which leaves two
            // dialogs.
            errors.PushError(ErrorHandler.ErrorDialogType.NoFreeSpace);
            ErrorDialog[] dialogs = errors.m_errorRootNode.GetComponentsInChildren<ErrorDialog>();
            Assert.Equal(2, dialogs.Length);
            Assert.Equal("xb1-A DELETE", dialogs[1].m_confirm.GetComponent<UILabel>().text);
            // An empty cancel label is how this dialog shows it offers no cancel.
            Assert.Equal("", dialogs[1].m_cancel.GetComponent<UILabel>().text);

            // Cancel does nothing on a dialog that has none; Enter closes it, and the one below
            // fades in again.
            Boot.Frames(15);
            Press("CANCEL", 10);
            Assert.True(dialogs[1] != null);
            Press("UI_ENTER", 10);
            Assert.True(dialogs[1] == null);
            // The dialog left below is fully opaque again once the top one has closed.
            Assert.Equal(1f, dialogs[0].GetComponent<UIWidget>().alpha);
            Boot.Frames(15);
            Press("UI_ENTER", 10);
            Assert.False(ErrorHandler.IsShowing);
        }
    }
}
