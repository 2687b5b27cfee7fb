using System.Collections.Generic;
using UnityEngine;
using NeverAlone.Mobile;
using Xunit;

namespace NeverAlone.Tests
{
    public class TouchGamepadTests
    {
        // The game started, a new game's first chapter loaded and playing, as its checkpoint
        // leaves it; its UIManager has put the touch pad on screen.
        internal static VirtualGamepad InChapter()
        {
            Boot.Start();
            Boot.Frames(2);
            Input.PressKey(KeyCode.Space);
            Boot.Frames(2);
            Application.LoadLevel(13);
            Boot.Frames(3);
            GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Playing);
            Boot.Frames(1);
            return Object.FindObjectOfType<VirtualGamepad>();
        }

        // One finger on the screen at pos, in the phase given, for one frame.
        internal static void Finger(Vector2 pos, TouchPhase phase, int id = 0)
        {
            Input.SetTouches(new Touch { fingerId = id, position = pos, phase = phase });
            Engine.Step(Boot.Dt);
        }

        internal static void Tap(Vector2 pos)
        {
            Finger(pos, TouchPhase.Began);
            Finger(pos, TouchPhase.Ended);
            Input.SetTouches();
            Engine.Step(Boot.Dt);
        }

        // Where the pad's widget of that name is on the screen (in the active layout).
        internal static Vector2 OnScreen(VirtualGamepad pad, string name)
        {
            foreach (UIWidget w in pad.GetComponentsInChildren<UIWidget>())
                if (w.name == name)
                    return pad.GetComponent<Camera>().WorldToScreenPoint(w.transform.position);
            throw new KeyNotFoundException(name);
        }

        static VirtualGamepadPanel Panel(VirtualGamepad pad, string name)
        {
            foreach (VirtualGamepadPanel p in pad.GetComponentsInChildren<VirtualGamepadPanel>())
                if (p.name == name)
                    return p;
            throw new KeyNotFoundException(name);
        }

        [Fact]
        public void TouchesOnThePadsButtonsAndStickBecomeThePlayersInput()
        {
            VirtualGamepad pad = InChapter();
            PlayerManager.RegisterPlayer(ActorType.Girl, new GameObject("Girl").AddComponent<GirlAnimController>().gameObject);
            Assert.False(Panel(pad, "ActionButtons").isShowing);

            // A first tap makes the touch pad the master user's device, and the pad shows.
            Tap(new Vector2(600f, 300f));
            InputDevice device = InputSystem.MasterInputDevice;
            Assert.IsType<VirtualGamepadInputDevice>(device);
            Assert.Equal(device.ID, Game.Acquire<SessionManager>().GetMasterUser().DeviceID);
            Assert.True(Panel(pad, "ActionButtons").isShowing);
            Boot.Frames(15);

            var buttons = new Dictionary<string, InputAction.Action>
            {
                { "A", InputAction.Action.Jump }, { "B", InputAction.Action.Special },
                { "X", InputAction.Action.Interact }, { "Y", InputAction.Action.Toggle },
            };
            // The device reads the pad in the frame after the touch.
            foreach (var button in buttons)
            {
                Vector2 at = OnScreen(pad, button.Key);
                Finger(at, TouchPhase.Began);
                Finger(at, TouchPhase.Stationary);
                Assert.True(device.GetActionDown(button.Value), button.Key);
                Finger(at, TouchPhase.Ended);
                Assert.True(device.GetActionHeld(button.Value), button.Key);
                Input.SetTouches();
                Engine.Step(Boot.Dt);
                Assert.False(device.GetActionHeld(button.Value), button.Key);
            }

            // A press on the right half away from the buttons is no stick.
            Finger(new Vector2(700f, 300f), TouchPhase.Began);
            Finger(new Vector2(760f, 300f), TouchPhase.Moved);
            Finger(new Vector2(760f, 300f), TouchPhase.Stationary);
            Assert.False(Panel(pad, "DPad").isShowing);
            Assert.False(device.GetActionHeld(InputAction.Action.Horizontal));
            Finger(new Vector2(760f, 300f), TouchPhase.Ended);
            Input.SetTouches();
            Boot.Frames(30);

            // A press on the left half puts the d-pad's stick there; dragging it up moves the
            // player through the sensitivity's curve, sideways at full strength.
            VirtualJoystick stick = pad.GetComponentInChildren<VirtualJoystick>();
            Vector2 start = new Vector2(200f, 150f);
            Finger(start, TouchPhase.Began);
            Assert.True(((Vector2)stick.CenterPoint - start).magnitude < 0.01f);
            Finger(start + new Vector2(0f, 40f), TouchPhase.Moved);
            Finger(start + new Vector2(0f, 40f), TouchPhase.Stationary);
            float half = stick.m_inputCurves[(int)stick.Sensitivity].Evaluate(0.5f);
            Assert.Equal(half, device.GetActionValue(InputAction.Action.Vertical), 3);
            Assert.Equal(0f, device.GetActionValue(InputAction.Action.Horizontal));
            Finger(start + new Vector2(60f, 0f), TouchPhase.Moved);
            Finger(start + new Vector2(60f, 0f), TouchPhase.Stationary);
            Assert.Equal(1f, device.GetActionValue(InputAction.Action.Horizontal), 3);
            // A diagonal past the pull toward horizontal: the curve alone sets the strength.
            Finger(start + new Vector2(48f, 48f), TouchPhase.Moved);
            Finger(start + new Vector2(48f, 48f), TouchPhase.Stationary);
            float diagonal = stick.m_inputCurves[(int)stick.Sensitivity].Evaluate(new Vector2(48f, 48f).magnitude / 80f);
            Assert.Equal(diagonal * Mathf.Sqrt(0.5f), device.GetActionValue(InputAction.Action.Horizontal), 3);
            Finger(start + new Vector2(60f, 0f), TouchPhase.Moved);
            Finger(start + new Vector2(60f, 0f), TouchPhase.Stationary);

            // A second finger presses A while the stick is held.
            Input.SetTouches(new Touch { fingerId = 0, position = start + new Vector2(60f, 0f), phase = TouchPhase.Stationary },
                new Touch { fingerId = 1, position = OnScreen(pad, "A"), phase = TouchPhase.Began });
            Engine.Step(Boot.Dt);
            Input.SetTouches(new Touch { fingerId = 0, position = start + new Vector2(60f, 0f), phase = TouchPhase.Stationary },
                new Touch { fingerId = 1, position = OnScreen(pad, "A"), phase = TouchPhase.Stationary });
            Engine.Step(Boot.Dt);
            Assert.True(device.GetActionDown(InputAction.Action.Jump));
            Assert.Equal(1f, device.GetActionValue(InputAction.Action.Horizontal), 3);

            Input.SetTouches(new Touch { fingerId = 0, position = start + new Vector2(60f, 0f), phase = TouchPhase.Ended },
                new Touch { fingerId = 1, position = OnScreen(pad, "A"), phase = TouchPhase.Ended });
            Engine.Step(Boot.Dt);
            Input.SetTouches();
            Engine.Step(Boot.Dt);
            Assert.False(device.GetActionHeld(InputAction.Action.Horizontal));
            Assert.False(device.GetActionHeld(InputAction.Action.Jump));
        }

        [Fact]
        public void ThePadShowsOnlyInPlayForTheTouchDeviceAndARealPadTakesOver()
        {
            // On the title (the default zone) a tap is the touch device's, but the pad stays away.
            Boot.Start();
            Boot.Frames(2);
            Input.PressKey(KeyCode.Space);
            Boot.Frames(2);
            VirtualGamepad pad = Object.FindObjectOfType<VirtualGamepad>();
            Tap(new Vector2(600f, 300f));
            Assert.IsType<VirtualGamepadInputDevice>(InputSystem.MasterInputDevice);
            Assert.False(Panel(pad, "ActionButtons").isShowing);

            pad = InChapter();
            Tap(new Vector2(600f, 300f));
            Assert.True(Panel(pad, "ActionButtons").isShowing);
            // Hidden while the player respawns without input, shown again when play resumes.
            InputSystem.SetPlayerInputIgnored(true);
            GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Respawning);
            Engine.Step(Boot.Dt);
            Assert.False(Panel(pad, "ActionButtons").isShowing);
            Boot.Frames(60);
            Assert.Equal(GamestateManager.Gamestate.Playing, GamestateManager.Instance.GetGamestate());
            Assert.True(Panel(pad, "ActionButtons").isShowing);

            // A button of the pad in the second slot hands the player over to it.
            int changed = 0;
            GameEventManager.Instance.Subscribe((e, src, a) => ++changed, GameEvent.InputDeviceChanged);
            Input.SetJoystickNames("", "Pad");
            Input.PressKey(KeyCode.Joystick2Button0);
            Engine.Step(Boot.Dt);
            Assert.Equal("Pad", InputSystem.MasterInputDevice.Name);
            Assert.Equal(1, changed);
            Assert.Equal(1, InputSystem.GetDeviceCount());
            Assert.Equal(2, Game.Acquire<SessionManager>().GetMasterUser().DeviceID);
            Assert.True(VirtualGamepadInputSystem.isUsingExternalGameController);
            GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Respawning);
            Engine.Step(Boot.Dt);
            Assert.False(Panel(pad, "ActionButtons").isShowing);
        }

        [Fact]
        public void ThePadsButtonsPulseWhileTheGamePromptsForThem()
        {
            VirtualGamepad pad = InChapter();
            Tap(new Vector2(600f, 300f));
            UIManager ui = Game.AcquireComponent<UIManager>();
            TweenScale a = pad.transform.Find("Default/ActionButtons/A").GetComponent<TweenScale>();
            TweenScale b = pad.transform.Find("Default/ActionButtons/B").GetComponent<TweenScale>();

            ui.HiliteVirtualGamepadButton(PlatformUtils.PlatformizeString("Press (A) to jump"), true);
            Boot.Frames(10);
            Assert.True(a.enabled);
            Assert.False(b.enabled);
            Assert.NotEqual(Vector3.one, a.transform.localScale);

            ui.HiliteVirtualGamepadButton(null, false);
            Boot.Frames(1);
            Assert.False(a.enabled);
        }

        // A drag of the stick from start by the offset: the player's axes the frame after.
        static InputDevice Drag(Vector2 start, Vector2 by)
        {
            Finger(start, TouchPhase.Began);
            Finger(start + by, TouchPhase.Moved);
            Finger(start + by, TouchPhase.Stationary);
            return InputSystem.MasterInputDevice;
        }

        // The finger lifted; the d-pad lingers half a second, then fades out.
        static void Lift()
        {
            Finger(Vector2.zero, TouchPhase.Ended);
            Input.SetTouches();
            Boot.Frames(40);
        }

        [Fact]
        public void TheControlsMenuAndSettingsSwitchTheLayoutAndTheCurveAndTheChoiceIsKept()
        {
            VirtualGamepad pad = InChapter();
            string data = Application.persistentDataPath;
            PlayerManager.RegisterPlayer(ActorType.Girl, new GameObject("Girl").AddComponent<GirlAnimController>().gameObject);
            Tap(new Vector2(600f, 300f));
            Transform alternate = pad.transform.Find("Alternate");
            Assert.False(alternate.gameObject.activeSelf);

            // The controls menu's list picks the second layout.
            ControlsMenuMobile controls = null;
            MenuList list = null;
            Engine.Build(() =>
            {
                GameObject menu = new GameObject("ControlsMenu");
                menu.AddComponent<TweenAlpha>().enabled = false;
                controls = menu.AddComponent<ControlsMenuMobile>();
                controls.m_menuPanel = menu.AddComponent<MenuPanel>();
                list = new GameObject("Layout").AddComponent<MenuList>();
                list.transform.SetParent(menu.transform, false);
                controls.m_layoutOptions = list;
            });
            list.m_index = (int)VirtualGamepad.Layout.Alternate;
            controls.SendMessage("OnListSelected", list);
            Assert.Equal(VirtualGamepad.Layout.Alternate, VirtualGamepad.layoutPref);
            Assert.True(alternate.gameObject.activeSelf);
            Assert.False(pad.transform.Find("Default").gameObject.activeSelf);
            Boot.Frames(15);
            Vector2 a = OnScreen(pad, "A");
            Assert.Equal(pad.transform.Find("Alternate/ActionButtons/A").position, pad.GetComponent<Camera>().ScreenToWorldPoint(a));
            Finger(a, TouchPhase.Began);
            Finger(a, TouchPhase.Stationary);
            Assert.True(InputSystem.MasterInputDevice.GetActionDown(InputAction.Action.Jump));
            Finger(a, TouchPhase.Ended);
            Input.SetTouches();
            Engine.Step(Boot.Dt);

            // The new layout's stick, shown where it rests, pulls a push of two thirds sideways to
            // full strength as the first did; the settings' high sensitivity takes it to full
            // strength at half its travel upwards.
            VirtualJoystick stick = alternate.GetComponentInChildren<VirtualJoystick>();
            Assert.Equal(1f, Drag(stick.CenterPoint, new Vector2(56f, 5f)).GetActionValue(InputAction.Action.Horizontal), 3);
            Lift();
            Game.Acquire<NeverAlone.GameSettingsService>().ApplyJoystickSensitivitySetting(VirtualGamepad.JoystickSensitivity.High);
            Assert.Equal(VirtualGamepad.JoystickSensitivity.High, stick.Sensitivity);
            Assert.Equal(1f, Drag(new Vector2(200f, 150f), new Vector2(0f, 40f)).GetActionValue(InputAction.Action.Vertical), 3);
            Lift();

            // The switch button shows the girl while she plays, the companion after a switch.
            Transform y = alternate.Find("ActionButtons/Y");
            Assert.True(y.Find("Girl").gameObject.activeSelf);
            GamestateManager.Instance.SetActivePlayer(ActorType.Companion);
            Assert.True(y.Find("Companion").gameObject.activeSelf);
            Assert.False(y.Find("Girl").gameObject.activeSelf);

            // The game started again keeps both choices.
            Engine.Reset();
            Engine.EchoLog = false;
            NeverAlone.Host.Scenes.Register(data);
            Engine.LoadScene(0);
            Boot.Frames(5);
            pad = Object.FindObjectOfType<VirtualGamepad>();
            Assert.True(pad.transform.Find("Alternate").gameObject.activeSelf);
            Assert.Equal(VirtualGamepad.JoystickSensitivity.High, pad.transform.Find("Alternate").GetComponentInChildren<VirtualJoystick>().Sensitivity);

            // The debug button toggles back to the first layout, and says so.
            UILabel label = null;
            Engine.Build(() =>
            {
                label = new GameObject("Toggle").AddComponent<UILabel>();
                label.gameObject.AddComponent<ToggleControlLayoutButton>();
            });
            Engine.Step(Boot.Dt);
            Assert.Equal("CTRLS: Alternate", label.text);
            label.GetComponent<ToggleControlLayoutButton>().ToggleEnabled();
            Assert.Equal("CTRLS: Default", label.text);
            Assert.True(pad.transform.Find("Default").gameObject.activeSelf);
            Assert.Equal(VirtualGamepad.Layout.Default, Game.Acquire<NeverAlone.GameSettingsService>().GamepadLayout);
        }

        // The girl, the active player, with her bola: each throw makes a copy of the bola's prefab
        // flying from her along the aim.
        static GirlAnimController GirlWithBola(Vector3 at)
        {
            GameObject bola = Engine.CreatePrefab("Bola");
            bola.AddComponent<Rigidbody>();
            GirlAnimController girl = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Girl");
                go.transform.position = at;
                go.AddComponent<BolaAttack>().m_bolaPrefab = bola;
                girl = go.AddComponent<GirlAnimController>();
            });
            PlayerManager.RegisterPlayer(ActorType.Girl, girl.gameObject);
            // The level's camera stays put, so that a screen point stays the same place.
            Camera.main.GetComponent<DynamicCamera>().Follow = false;
            return girl;
        }

        // The directions the bola flies off in, one per throw.
        static List<Vector3> Throws()
        {
            var throws = new List<Vector3>();
            GameEventManager.Instance.Subscribe((e, src, a) =>
            {
                foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                    if (body.name == "Bola(Clone)")
                        throws.Add(body.velocity.normalized);
            }, GameEvent.BolaAttack);
            return throws;
        }

        // Where a throw from the girl at a screen point goes: across the screen, at her depth.
        static Vector3 Towards(GirlAnimController girl, Vector2 screen)
        {
            Vector3 target = Camera.main.ScreenToWorldPoint(new Vector3(screen.x, screen.y, girl.transform.position.z - Camera.main.transform.position.z));
            Vector3 dir = target - girl.transform.position;
            dir.z = 0f;
            return dir.normalized;
        }

        [Fact]
        public void TheBolaButtonThenATapThrowsTheBolaAtThatPoint()
        {
            VirtualGamepad pad = InChapter();
            GirlAnimController girl = GirlWithBola(new Vector3(0f, 0f, 10f));
            Tap(new Vector2(600f, 300f));
            Boot.Frames(15);
            List<Vector3> throws = Throws();

            Vector2 bolaButton = OnScreen(pad, "Bola");
            Finger(bolaButton, TouchPhase.Began);
            Finger(bolaButton, TouchPhase.Ended);
            Input.SetTouches();
            Boot.Frames(2);
            Assert.True(VirtualGamepad.bolaAim);
            Assert.True(girl.BolaAimMode);
            Assert.Equal("BolaWaitingForTargetState", pad.activeStateName);
            Assert.False(Panel(pad, "ActionButtons").isShowing);

            // The tap sets the target and the release; she throws in the same frame.
            Vector2 target = new Vector2(900f, 500f);
            Finger(target, TouchPhase.Began);
            Assert.Single(throws);
            Assert.True((throws[0] - Towards(girl, target)).magnitude < 0.01f);
            Finger(target, TouchPhase.Ended);
            Input.SetTouches();
            Engine.Step(Boot.Dt);
            Assert.False(girl.BolaAimMode);
            Assert.Equal("DefaultState", pad.activeStateName);
            Assert.False(VirtualGamepad.bolaAim);
            Assert.False(VirtualGamepad.bolaRelease);
            Assert.True(Panel(pad, "ActionButtons").isShowing);
        }

        [Fact]
        public void TestBolasButtonRunsAimsAndThrowsThroughThePad()
        {
            VirtualGamepad pad = InChapter();
            GirlAnimController girl = GirlWithBola(new Vector3(0f, 0f, 10f));
            Tap(new Vector2(600f, 300f));
            new GameObject("TestBola").AddComponent<TestBola>();
            Engine.Step(Boot.Dt);
            List<Vector3> throws = Throws();

            GUI.Click("RUN/AIM/THROW/RESUME");
            bool ran = false;
            for (int i = 0; i < 60; ++i)
            {
                Engine.Step(Boot.Dt);
                ran |= InputSystem.MasterInputDevice.GetActionValue(InputAction.Action.Horizontal) == 1f;
            }
            // A second after the run, the bola button: she aims; a second later the fake tap at
            // the top right throws there.
            Assert.True(ran);
            Assert.DoesNotContain(GUI.Controls, c => c.Text == "RUN/AIM/THROW/RESUME");
            Assert.True(girl.BolaAimMode);
            Assert.Empty(throws);
            Boot.Frames(60);
            Assert.Single(throws);
            Vector2 start = new Vector2(Screen.width, Screen.height) * 0.98f;
            Assert.True((throws[0] - Towards(girl, start)).magnitude < 0.01f);
            Boot.Frames(200);
            Assert.Contains(GUI.Controls, c => c.Text == "RUN/AIM/THROW/RESUME");
        }
    }
}
