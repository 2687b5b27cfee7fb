/*
 * Drives the HUD's UIManager from the title page and checks what it shows and what it does to the
 * game. The tooltip, insight icon, save icon and cinematic skip button are checked against the
 * prompt flags, the events they fire and the time scale. The coop popup and tutorial pause must
 * hold the game until the right player presses the right key. Console variables, system
 * notifications and the credits are checked through their effects on saves, pages, labels and
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class HudTests
    {
        /// <summary>
        /// Subscribes one handler per event type, all adding to the same list. The list holds the
        /// events in the order they fired, filtered to these types.
        /// </summary>
        static List<GameEvent> Heard(params GameEvent[] events)
        {
            var heard = new List<GameEvent>();
            foreach (GameEvent e in events)
                GameEventManager.Instance.Subscribe((evt, s, a) => heard.Add(evt), e);
            return heard;
        }

        [Fact]
        public void TooltipsInsightIconSaveIconAndSkipButtonShowWhatTheyAreGiven()
        {
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            List<GameEvent> heard = Heard(GameEvent.InputActionPromptFlagsUpdated, GameEvent.ForceShowVirtualDpad);

            // On the keyboard the tooltip shows its key caps; on a pad its own text. The actions
            // it names become prompt flags.
            InputDevice keyboard = new MouseAndKeyboardInputDevice("Keyboard", 0, Game.Acquire<InputSystem>().InputInterface.Bindings);
            // The tooltip on a keyboard device shows its key caps and its mouse-and-key text. The
            // Jump it names is set as a prompt flag.
            ui.ShowTooltip("xb1-A Jump", keyboard, "", "A", "D", false);
            Assert.True(ui.m_tooltipBtnL.gameObject.activeSelf);
            Assert.Equal("/", ui.m_tooltipBtnCText.text);
            Assert.True(ui.m_tooltipTextMouseKey.gameObject.activeSelf);
            Assert.True(InputAction.IsSet(InputAction.Action.Jump, ui.inputActionPromptFlags));
            ui.ShowTooltip("xb1-Y Swap", InputSystem.MasterInputDevice);
            Assert.False(ui.m_tooltipBtnL.gameObject.activeSelf);
            Assert.Equal("xb1-Y Swap", ui.m_tooltipTextGamepad.text);
            Assert.True(InputAction.IsSet(InputAction.Action.Toggle, ui.inputActionPromptFlags));
            // A new tooltip replaces the flags: Toggle is set and Jump is gone.
            Assert.False(InputAction.IsSet(InputAction.Action.Jump, ui.inputActionPromptFlags));
            ui.HideTooltip();
            Assert.Equal(0, ui.inputActionPromptFlags);
            ui.ForceShowVirtualGamepadDpad();
            // Two shows and one hide each fire a flags update, three in all. The forced d-pad then
            // adds its own event.
            Assert.Equal(new[] { GameEvent.InputActionPromptFlagsUpdated, GameEvent.InputActionPromptFlagsUpdated,
                GameEvent.InputActionPromptFlagsUpdated, GameEvent.ForceShowVirtualDpad }, heard);

            // The insight icon names the insight; its call to action shows its picture and stops
            // time until Jump.
            Texture2D picture = new Texture2D(64, 64);
            Insight.InsightEntry insight = Game.AcquireComponent<SaveLoadManager>().GetInsight("1");
            // Registers the picture at the thumbnail path built from the insight's entry, so the
            // icon can load it.
            Engine.AddResource("Thumbnails/" + insight.m_thumbnail + "_Unlocked_Thumbnail", picture);
            ui.ShowInsightIcon("1", true);
            MIVIRO.Localization strings = Game.Acquire<MIVIRO.Localization>();
            Assert.Equal(strings.GetString("UI.Watch") + " \"" + strings.GetString(insight.m_title).ToUpper() + "\"", ui.m_insightIconTitle.text);
            Assert.Same(picture, ui.m_insightTexture.mainTexture);
            // The call to action stops time. LeftShift leaves it stopped; only Space, the Jump
            // key, starts it again.
            Assert.Equal(0f, Time.timeScale);
            Pages.Press(KeyCode.LeftShift);
            Assert.Equal(0f, Time.timeScale);
            Pages.Press(KeyCode.Space);
            Assert.Equal(1f, Time.timeScale);

            ui.OnSave(true);
            // A hard save shows the hard-save texture and spins the icon.
            Assert.Same(ui.m_hardSaveIcon, ui.m_savingIcon.mainTexture);
            Assert.True(ui.m_savingIcon.GetComponent<TweenRotation>().enabled);

            // The skip button goes again two and a half seconds after it shows.
            ui.ShowCinematicSkip();
            Assert.True(ui.IsShowingCinematicSkip());
            Boot.Frames(120);
            // After 120 frames the button can still be pressed; ten frames later it has gone.
            Assert.True(ui.CinematicSkipButton.GetComponent<CanvasGroup>().interactable);
            Boot.Frames(10);
            Assert.False(ui.IsShowingCinematicSkip());
            Assert.False(ui.CinematicSkipButton.GetComponent<CanvasGroup>().interactable);
        }

        [Fact]
        public void TheCoopPopupAndTheTutorialPauseHoldTheGameUntilTheirKeys()
        {
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            GamestateManager game = GamestateManager.Instance;
            // A second pad, for player 2.
            Input.SetJoystickNames("Pad", "Pad2");
            InputSystemBase input = Game.Acquire<InputSystem>().InputInterface;
            // Player 2's pad with ID 2, mapped to the second joystick's first button. It is added
            // to the input system and as a session user.
            InputDevice pad2 = new InputDevice("Pad2", 2, input.Bindings);
            pad2.MapDeviceByKeyCode(KeyCode.Joystick2Button0);
            input.AddDeviceEx(pad2, false);
            Game.Acquire<SessionManager>().AddUser(pad2.ID);

            ui.ShowCoopPopup();
            Assert.True(game.IsGamePaused());
            Assert.True(ui.isWaitingForControllerInput);
            Assert.True(InputAction.IsSet(InputAction.Action.Toggle, ui.inputActionPromptFlags));
            // Player 1's Jump is not the answer; player 2's is.
            Pages.Press(KeyCode.Joystick1Button0);
            Assert.True(game.IsGamePaused());
            Pages.Press(KeyCode.Joystick2Button0);
            Assert.False(game.IsGamePaused());
            Assert.False(ui.isWaitingForControllerInput);
            Assert.Equal(0, ui.inputActionPromptFlags);
            // Answering the popup unpauses without leaving the pause menu up.
            Assert.False(ui.IsPauseMenuShowing);

            ui.PauseForTutorial(true, InputAction.Action.Jump);
            Assert.True(game.IsGamePaused());
            Pages.Press(KeyCode.LeftShift);
            // The tutorial pause waits for the action it was given, Jump. LeftShift does not
            // release it; Space does.
            Assert.True(game.IsGamePaused());
            Pages.Press(KeyCode.Space);
            Assert.False(game.IsGamePaused());
            Assert.False(ui.IsPauseMenuShowing);
        }

        [Fact]
        public void TheConsoleVariablesActOnceAndTheSystemNotificationsReachTheHud()
        {
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            SaveLoadManager saves = Game.AcquireComponent<SaveLoadManager>();
            DebugConsole console = Game.Acquire<DebugConsole>();
            // A saved game in slot 1 gives the clear command something to delete.
            saves.GetSerializer().Save("SAVESLOT_INDEX_1", 1);
            Assert.DoesNotContain("2", saves.GetUnlockedChapterIds());
            console.QueueCommand("chaptersunlock 1");
            Boot.Frames(2);
            Assert.Contains("2", saves.GetUnlockedChapterIds());
            console.QueueCommand("clearallsavedData 1");
            Boot.Frames(2);
            Assert.Null(saves.GetSavedGame(1));
            Assert.DoesNotContain("2", saves.GetUnlockedChapterIds());
            // Once the command has acted, the variable is back to 0, so it does not run again.
            Assert.Equal(0, new ConsoleVariable("clearallsavedData").Integer);

            // A lost controller pauses the game on the disconnected page.
            SystemNotifier.Instance.Notify((uint)SystemNotification.PLAYERS, 0u, null);
            Assert.True(ui.IsPauseMenuShowing);
            Assert.True(GamestateManager.Instance.IsGamePaused());
            // The disconnected page sits on top. Space dismisses it, leaving the pause menu page.
            Assert.IsType<ErrorUIPage>(Pages.Top);
            Pages.Press(KeyCode.Space);
            Assert.IsType<PauseMenuUIPage>(Pages.Top);

            // A new region relabels the HUD's localized labels.
            GameObject back = MenuPrefabs.Child(ui.gameObject, "Back");
            // A label with a localize key is added under the HUD, so the region change has
            // something to relabel.
            UILabel label = back.AddComponent<UILabel>();
            back.AddComponent<UILocalize>().key = "UI.Back";
            SystemNotifier.Instance.Notify((uint)SystemNotification.REGION, 0u, null);
            Assert.Equal(Game.Acquire<MIVIRO.Localization>().GetString("UI.Back"), label.text);

            SystemNotifier.Instance.Notify((uint)SystemNotification.INADEQUATE_PERFORMANCE, 0u, null);

            Assert.True(ui.PerformanceWarning);
            SystemNotifier.Instance.Notify((uint)SystemNotification.FRAMERATE, 0u, new InadequateFramerateArgs(true, 31f));
            // The framerate carried by the notification's arguments is kept by the error handler.
            Assert.Equal(31f, ErrorHandler.Instance.TitleScreenFramerate);
        }

        [Fact]
        public void TheCreditsRollOnceThenGo()
        {
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            MenuPanel shown = ui.ShowCredits();
            Assert.Same(ui.m_creditsContainer.transform, shown.transform.parent);
            Assert.True(ui.CreditsShowing);
            // While the credits are showing, a second call returns null and adds nothing.
            Assert.Null(ui.ShowCredits());
            Boot.Frames(2);
            CreditsMenu credits = shown.GetComponent<CreditsMenu>();
            Assert.Equal(credits.m_credits.text, credits.m_creditsLabel.text);
            // They roll for their duration, shorter on a lower screen.
            Engine.Run(credits.m_duration * Screen.height / 1080f + 1f, 0.25f);
            Assert.False(ui.CreditsShowing);
            // Destroyed when done; the == null check works because of Unity's null comparison.
            Assert.True(shown == null);
        }
    }
}
