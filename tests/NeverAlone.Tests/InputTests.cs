/*
 * Drives the input system and session through simulated keys, axes and joystick names after the
 * logos are skipped. Each test plugs a pad with PlugPad, which makes it the master user's device.
 * It then checks what the bindings report and what the notifier's receivers hear. Ignoring input,
 * saving and loading bindings as commands, recording and playback, debug drawing, and the
 * session's two-user limit are covered. Notes records notifications so a test can compare exact
 * sequences.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class InputTests
    {
        // The game started and its logos skipped: the input system looks for pads from here on.
        static void Started()
        {
            Boot.Start();
            Boot.Frames(2);
            Input.PressKey(KeyCode.Space);
            Boot.Frames(2);
        }

        // A pad in the first slot, made the player's by a press of its first button.
        static InputDevice PlugPad()
        {
            // Naming a joystick only connects it; the press of its first button is what makes it
            // the player's.
            Input.SetJoystickNames("Pad");
            Input.PressKey(KeyCode.Joystick1Button0);
            Engine.Step(Boot.Dt);
            return InputSystem.MasterInputDevice;
        }

        [Fact]
        public void APadButtonMakesThePadTheMasterUsersAndItsBindingsAnswer()
        {
            Started();
            SessionManager session = Game.Acquire<SessionManager>();
            Assert.Null(InputSystem.MasterInputDevice);
            var notes = new Notes();
            SystemNotifier.Instance.Subscribe(notes);

            InputDevice pad = PlugPad();
            Assert.NotNull(pad);
            Assert.Equal("Pad", pad.Name);
            // The press adds one session user, whose device is the pad.
            Assert.Equal(1, session.GetUserCount());
            Assert.Equal(pad.ID, session.GetMasterUser().DeviceID);
            Assert.Contains(SystemConstants.UserAdded, notes.Received);
            Assert.Contains(SystemConstants.ControllerAdded, notes.Received);

            // controller_linux's bindings: button 1 is Special, axis 0 Horizontal past 0.05.
            Input.SetKey(KeyCode.Joystick1Button1, true);
            Input.SetAxis("joystick1analog1", 0.5f);
            Input.PressButton("UI_ENTER");
            Engine.Step(Boot.Dt);
            Assert.True(pad.GetActionDown(InputAction.Action.Special));
            Assert.Equal(0.5f, pad.GetActionValue(InputAction.Action.Horizontal));
            Assert.True(InputSystem.GetButtonDown("UI_ENTER"));
            Assert.Equal(0.5f, InputSystem.GetAxis("joystick1analog1"));
            // 0.04 is under the 0.05 threshold, so Horizontal is not set at all.
            Input.SetAxis("joystick1analog1", 0.04f);
            Engine.Step(Boot.Dt);
            // Special is down only on the frame it was pressed. After that it reads as held.
            Assert.False(pad.GetActionDown(InputAction.Action.Special));
            Assert.True(pad.GetActionHeld(InputAction.Action.Special));
            Assert.False(pad.CurrentInputCmd.IsActionSet(InputAction.Action.Horizontal));
            Assert.False(InputSystem.GetButtonDown("UI_ENTER"));

            // Unplugged: the device and its user go.
            Input.SetJoystickNames();
            Engine.Step(Boot.Dt);
            Assert.Equal(0, InputSystem.GetDeviceCount());
            Assert.Equal(0, session.GetUserCount());
            Assert.Null(InputSystem.MasterInputDevice);
        }

        class Notes : ISystemNotifyReceiver
        {
            /// <summary>
            /// Only the notification number is kept, not the sub-notification or its arguments.
            /// </summary>
            public readonly System.Collections.Generic.List<uint> Received = new System.Collections.Generic.List<uint>();

            public void OnSystemNotification(uint notification, uint subnotification, System.EventArgs args)
            {
                Received.Add(notification);
            }
        }

        [Fact]
        public void IgnoredInputSilencesThePlayer()
        {
            Started();
            InputDevice pad = PlugPad();
            CharacterAnimBase girl = new GameObject("Girl").AddComponent<GirlAnimController>();
            var notes = new Notes();
            SystemNotifier.Instance.Subscribe(notes);
            Engine.Step(Boot.Dt);

            InputSystem.SetPlayerInputIgnored(true);
            Input.PressKey(KeyCode.Joystick1Button0);
            Engine.Step(Boot.Dt);
            // The pad still reports the Jump, but the girl's controller does not take it.
            Assert.True(pad.GetActionDown(InputAction.Action.Jump));
            Assert.False(girl.IsJumpRequested());
            // Setting the flag sends exactly one notification.
            Assert.Equal(new[] { SystemConstants.PlayerInputIgnoreChanged }, notes.Received);

            InputSystem.SetPlayerInputIgnored(false);
            // A step between un-ignoring and pressing lets the change take effect first.
            Engine.Step(Boot.Dt);
            Input.PressKey(KeyCode.Joystick1Button0);
            Engine.Step(Boot.Dt);
            Assert.True(girl.IsJumpRequested());
        }

        [Fact]
        public void SaveInputConfigWritesTheBindingsThatLoadInputConfigRunsAgain()
        {
            Started();
            InputDevice pad = PlugPad();
            InputBindings bindings = Game.Acquire<InputSystem>().InputInterface.Bindings;
            pad.CreateBinding(InputPrefs.Bindset.BIND_DEFAULT, InputAction.Action.Toggle, 1f, KeyCode.JoystickButton9);
            string path = Path.Combine(Application.persistentDataPath, "keybindings.dat");
            InputSystem.SaveInputConfig(path);
            string saved = File.ReadAllText(path);
            // The saved commands begin with unbindall, so loading them replaces every binding
            // instead of adding to them.
            Assert.StartsWith("unbindall", saved);
            Assert.Contains("bind JoystickButton9 Toggle 1", saved);

            bindings.UnbindAll();
            Input.PressKey(KeyCode.Joystick1Button9);
            Engine.Step(Boot.Dt);
            // With every binding gone, the press reaches no action.
            Assert.False(pad.GetActionDown(InputAction.Action.Toggle));

            InputSystem.LoadInputConfig(path);
            Input.PressKey(KeyCode.Joystick1Button9);
            Input.SetAxis("joystick1analog2", -1f);
            Engine.Step(Boot.Dt);
            Assert.True(pad.GetActionDown(InputAction.Action.Toggle));
            // Loading brings back the defaults too: the second analog axis at -1 gives Vertical.
            Assert.Equal(-1f, pad.GetActionValue(InputAction.Action.Vertical));
            // The commands after a load match the file, so a save and a load give back the same
            // bindings.
            Assert.Equal(saved, bindings.GetBindingCommands());
        }

        [Fact]
        public void F1RecordsThePadsInputAndF2PlaysItBack()
        {
            Started();
            InputDevice pad = PlugPad();

            Input.PressKey(KeyCode.F1);
            Engine.Step(Boot.Dt);
            Assert.True(pad.InputRecording.IsRecording());
            Input.SetKey(KeyCode.Joystick1Button0, true);
            Boot.Frames(3);
            Input.SetKey(KeyCode.Joystick1Button0, false);
            Input.PressKey(KeyCode.F1);
            Engine.Step(Boot.Dt);
            // F1 both starts and stops the recording; the second press leaves it idle.
            Assert.True(pad.InputRecording.IsIdle());

            // Played back: the jump comes without the button, for the frames it was held.
            Input.PressKey(KeyCode.F2);
            Engine.Step(Boot.Dt);
            Assert.True(pad.InputRecording.IsPlaying());
            int held = 0;
            for (int i = 0; i < 8; ++i)
            {
                Engine.Step(Boot.Dt);
                if (pad.GetActionHeld(InputAction.Action.Jump))
                    ++held;
            }
            // In 8 steps of playback the Jump is held on exactly the 3 frames it was recorded. The
            // recording then ends on its own.
            Assert.Equal(3, held);
            Assert.True(pad.InputRecording.IsIdle());
        }

        [Fact]
        public void InDebugDrawsEachDeviceAndSessionDebugTheUsers()
        {
            Started();
            PlugPad();
            Boot.Frames(1);
            // Before the console variable is set, no device line is drawn.
            Assert.DoesNotContain(GUI.Controls, c => c.Text.StartsWith("Pad id: 1"));

            DebugConsole console = Game.Acquire<DebugConsole>();
            console.QueueCommand("in_debug 1");
            console.QueueCommand("session_debug 1");
            Boot.Frames(2);
            // in_debug draws a line for each device and the virtual gamepad's master joystick.
            // session_debug draws the user count and each user's device.
            Assert.Contains(GUI.Controls, c => c.Text == "Pad id: 1 Bindset: BIND_DEFAULT");
            Assert.Contains(GUI.Controls, c => c.Text == "Virtual Gamepad Input System - MasterJoystick ID: 1");
            Assert.Contains(GUI.Controls, c => c.Text == "User count: 1");
            Assert.Contains(GUI.Controls, c => c.Text == "[0] - Device ID: 1");

            console.QueueCommand("in_debug 0");
            Boot.Frames(2);
            // Setting in_debug back to 0 stops the device lines.
            Assert.DoesNotContain(GUI.Controls, c => c.Text.StartsWith("Pad id: 1"));
        }

        [Fact]
        public void TheSessionTakesTwoUsersAtMostAndLosingTheMasterEmptiesIt()
        {
            Started();
            InputDevice pad = PlugPad();
            SessionManager session = Game.Acquire<SessionManager>();
            // Adding the pad again does not count twice. Device 7 becomes the second user, and
            // device 8 is turned away at two.
            session.AddUser(pad.ID);
            session.AddUser(7);
            session.AddUser(8);
            Assert.Equal(2, session.GetUserCount());
            Assert.Equal(1, session.GetUserIndexByDeviceId(7));
            Assert.Null(session.FindUserByDeviceId(8));
            Assert.Same(pad, InputSystem.MasterInputDevice);
            // The session's second user does not make a secondary input device.
            Assert.Null(InputSystem.SecondaryInputDevice);

            var notes = new Notes();
            SystemNotifier.Instance.Subscribe(notes);
            session.RemoveUserByDeviceID(7);
            // Removing a user who is not the master sends one notification and leaves the master's
            // pad in place.
            Assert.Equal(new[] { SystemConstants.UserRemoved }, notes.Received);
            Assert.Same(pad, InputSystem.MasterInputDevice);

            session.AddUser(7);
            notes.Received.Clear();
            session.RemoveUserByDeviceID(pad.ID);
            // Losing the master removes both users, one notification each, then sends
            // AllUsersRemoved. The devices go too.
            Assert.Equal(new[] { SystemConstants.UserRemoved, SystemConstants.UserRemoved, SystemConstants.AllUsersRemoved }, notes.Received);
            Assert.Equal(0, session.GetUserCount());
            Assert.Equal(0, InputSystem.GetDeviceCount());
        }
    }
}
