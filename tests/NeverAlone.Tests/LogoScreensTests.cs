/*
 * Checks the startup logos frame by frame: which textures the immediate-mode GUI draws and at what
 * alpha, and the game states passed once the logos end. The second test checks that a Space key, a
 * UI_ENTER button or a Jump on the touch pad each removes the logos within one step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.Mobile;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class LogoScreensTests
    {
        /// <summary>
        /// Reads the last control drawn with that texture, so of the two Background draws it reads
        /// the later one. Last throws if no control uses the texture, which fails the test.
        /// </summary>
        static float Alpha(string texture)
        {
            return GUI.Controls.Last(c => c.Text == texture).Color.a;
        }

        [Fact]
        public void LogosFadeInTurnOverTheBackgroundThenTheTitleShows()
        {
            Boot.Start();
            var states = new List<GamestateManager.Gamestate>();
            // Records the state as it is each time a GamestateChange event fires.
            GameEventManager.Instance.Subscribe((e, s, a) => states.Add(GamestateManager.Instance.GetGamestate()), GameEvent.GamestateChange);

            // At 25 frames the background is about half faded in and the publisher logo nearly
            // full.
            Boot.Frames(25);
            Assert.Equal(new[] { "Background", "Background", "PublisherLogo" }, GUI.Controls.Select(c => c.Text));
            Assert.InRange(Alpha("Background"), 0.3f, 0.7f);
            Assert.InRange(Alpha("PublisherLogo"), 0.9f, 1f);
            Boot.Frames(70);
            Assert.InRange(Alpha("PublisherLogo"), 0f, 0.5f);
            // By 110 frames the developer logo has replaced the publisher logo and the background
            // is fully opaque, yet no state change has fired.
            Boot.Frames(15);
            Assert.Equal("DeveloperLogo", GUI.Controls.Last().Text);
            Assert.Equal(1f, Alpha("Background"));
            Assert.Empty(states);

            // At 320 frames the controls are gone, the LogoScreens object is destroyed, and the
            // states Starting, IntroMovie and Playing have passed in that order.
            Boot.Frames(210);
            Assert.Empty(GUI.Controls);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LogoScreens>());
            Assert.Equal(new[] { GamestateManager.Gamestate.Starting, GamestateManager.Gamestate.IntroMovie, GamestateManager.Gamestate.Playing }, states);

            // Sixty frames later the title page is on top of the stack, under the uGUI canvas
            // root, and shows "Play".
            Boot.Frames(60);
            UIManager ui = Game.AcquireComponent<UIManager>();
            TitleMenuUIPage title = Assert.IsType<TitleMenuUIPage>(ui.m_uiStack.Peek());
            Assert.Same(ui.m_canvasRoot, title.transform.parent);
            Assert.Equal("Play", title.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AKeyUiEnterOrJumpSkipsTheLogos()
        {
            // The third way to skip: a virtual gamepad added as non-master, a session user for it,
            // then Jump.
            Action jumpOnTouchPad = () =>
            {
                Game.Acquire<InputSystem>().InputInterface.AddDeviceEx(new VirtualGamepadInputDevice(), false);
                Game.Acquire<SessionManager>().AddUser(2);
                VirtualGamepad.InputState.SetAction(InputAction.Action.Jump);
            };
            // Each press gets a fresh Boot.Start. One step after the press, LogoScreens is gone
            // and the state is not Loading.
            foreach (Action press in new[] { () => Input.PressKey(KeyCode.Space), () => Input.PressButton("UI_ENTER"), jumpOnTouchPad })
            {
                Boot.Start();
                Boot.Frames(10);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<LogoScreens>());
                press();
                Engine.Step(Boot.Dt);
                Assert.Null(UnityEngine.Object.FindObjectOfType<LogoScreens>());
                Assert.NotEqual(GamestateManager.Gamestate.Loading, GamestateManager.Instance.GetGamestate());
            }
        }
    }
}
