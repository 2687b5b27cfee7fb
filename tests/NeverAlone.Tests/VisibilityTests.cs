/*
 * Checks that UI objects show or hide by the player's input device, by cinematic mode, by zone and
 * by the title screen, that a HUD hint follows its target, and that the demo loop reacts to jumps.
 * Each test sets its components up inside Engine.Build callbacks and then steps frames with
 * Boot.Frames. It then checks activeSelf, enabled flags, positions or label text. Pages sends key
 * presses and changes menus, and Game.Acquire returns the game's systems.
 */
using UnityEngine;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class VisibilityTests
    {
        /// <summary>
        /// Makes an object named after the device and sets its EnableForInputDeviceBehavior's
        /// m_inputDevice through MenuPrefabs.Set. The tests read this object's own activeSelf to
        /// see whether the rule kept it or hid it.
        /// </summary>
        static GameObject ForDevice(EnableForInputDeviceBehavior.InputDevice device)
        {
            GameObject go = new GameObject(device.ToString());
            Engine.Build(() => MenuPrefabs.Set(go.AddComponent<EnableForInputDeviceBehavior>(), "m_inputDevice", device));
            return go;
        }

        // A display with a localized label, for the external-controller or the touch rule.
        static GameObject Display<T>(string key) where T : MonoBehaviour
        {
            GameObject display = new GameObject("Display");
            GameObject label = MenuPrefabs.Child(display, "Label");
            label.AddComponent<UILabel>();
            label.AddComponent<UILocalize>().key = key;
            // The owner is named after T so that the first test can find it again with
            // GameObject.Find.
            GameObject owner = new GameObject(typeof(T).Name);
            // GetField with only a name searches public instance fields, so T needs a public
            // m_display, or SetValue is called on null. The helper returns the display, not its
            // owner, because the tests check the display's activeSelf.
            Engine.Build(() => typeof(T).GetField("m_display").SetValue(owner.AddComponent<T>(), display));
            return display;
        }

        [Fact]
        public void TouchAndControllerElementsFollowThePlayersDevice()
        {
            // Player 1 joins on the touch pad: no device of their own yet.
            Boot.Start();
            Boot.Frames(10);
            Game.Acquire<SessionManager>().AddUser(1);
            Pages.Press(KeyCode.Space);
            Boot.Frames(60);
            // The device objects and displays are made only after player 1 has joined with no pad,
            // so their first check sees the touch state.
            GameObject touch = ForDevice(EnableForInputDeviceBehavior.InputDevice.Touch);
            GameObject pad = ForDevice(EnableForInputDeviceBehavior.InputDevice.ExternalController);
            GameObject padHelp = Display<NeverAlone.DisplayUIWhenUsingExternalController>("UI.PressAToContinue");
            GameObject touchHelp = Display<NeverAlone.DisplayUIWhenUsingTouch>("UI.Mobile.TapToContinue");
            Assert.True(touch.activeSelf);
            Assert.False(pad.activeSelf);
            Assert.False(padHelp.activeSelf);
            Assert.True(touchHelp.activeSelf);
            // The text comes from UILocalize resolving the key, so this also shows that the touch
            // display's label was localized.
            Assert.Equal("Tap to continue", touchHelp.GetComponentInChildren<UILabel>().text);

            // A pad's button makes it player 1's device.
            Input.SetJoystickNames("Pad");
            Pages.Press(KeyCode.Joystick1Button0);
            // MasterInputDevice becoming an InputDevice is the change that the device-rule objects
            // follow: touch and pad swap with no other step.
            Assert.IsType<InputDevice>(InputSystem.MasterInputDevice);
            Assert.False(touch.activeSelf);
            Assert.True(pad.activeSelf);
            GameObject owner = GameObject.Find("DisplayUIWhenUsingExternalController");
            // The display's owner is switched off and on again before padHelp is checked, so the
            // check follows the owner's re-enable.
            owner.SetActive(false);
            owner.SetActive(true);
            Assert.True(padHelp.activeSelf);
        }

        [Fact]
        public void ZoneCinematicAndTitleRulesHideTheirObjectsAtTheStart()
        {
            Pages.ToTitle();
            GamestateManager.Instance.CinematicMode = true;
            GameObject cinematic = new GameObject("NotInCinematics");
            cinematic.AddComponent<HideInCinematicModeBehavior>();
            GameObject zone = new GameObject("NotOnTheTitle");
            zone.AddComponent<HideInDefaultZoneBehavior>();
            GameObject title = new GameObject("TitleOnly");
            title.AddComponent<NeverAlone.DisplayOnTitleScreenOnly>();
            // One frame lets the three new components run their first check under the state set
            // above.
            Boot.Frames(1);
            Assert.False(cinematic.activeSelf);
            Assert.False(zone.activeSelf);
            Assert.True(title.activeSelf);

            // Out of the cinematic and in a chapter's zone, the opposite.
            GamestateManager.Instance.CinematicMode = false;
            ZoneManager.Instance.ActiveZone = 2;
            // A fresh set of objects is made under the new state rather than reusing the first
            // set, so each rule is seen only at its start.
            cinematic = new GameObject("NotInCinematics");
            cinematic.AddComponent<HideInCinematicModeBehavior>();
            zone = new GameObject("NotOnTheTitle");
            zone.AddComponent<HideInDefaultZoneBehavior>();
            title = new GameObject("TitleOnly");
            title.AddComponent<NeverAlone.DisplayOnTitleScreenOnly>();
            Boot.Frames(1);
            Assert.True(cinematic.activeSelf);
            Assert.True(zone.activeSelf);
            Assert.False(title.activeSelf);
        }

        [Fact]
        public void TheTitleShowsWhenNoMenuIsOpenAndAHintFollowsItsTargetUntilItGoes()
        {
            Pages.ToTitle();
            // The title's letters, drawn by a renderer each, which fade in again each time it
            // shows; and the system that plays them.
            GameObject letters = new GameObject("Title");
            // The letters start inactive, so letters.activeSelf later shows that
            // ShowTitleWhenNoMenusOpen switched them on.
            letters.SetActive(false);
            MeshRenderer letter = MenuPrefabs.Child(letters, "N").AddComponent<MeshRenderer>();
            TimedAlphaMorpher fade = letter.gameObject.AddComponent<TimedAlphaMorpher>();
            // The fade starts at 1, so a slider value of 0 afterwards shows that the fade was
            // restarted when the title showed.
            fade.m_Percentage = 1f;
            CauseAndEffectSystem ces = new GameObject("TitleSystem").AddComponent<CauseAndEffectSystem>();
            GameObject go = new GameObject("ShowTitle");
            Engine.Build(() =>
            {
                NeverAlone.ShowTitleWhenNoMenusOpen show = go.AddComponent<NeverAlone.ShowTitleWhenNoMenusOpen>();
                show.m_title = letters;
                show.m_ces = ces;
            });
            Boot.Frames(2);
            Assert.True(letters.activeSelf);
            Assert.True(letter.enabled);
            Assert.Equal(0f, fade.GetSliderValue());

            // A hint marks a thing in the world on the HUD, dims while paused and goes with it.
            GameObject thing = new GameObject("Thing");
            // Ten units along the camera's forward axis, offset by (1, 2). The hint's x and y must
            // match the thing's to three places, and its z must be 0.
            thing.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 10f + new Vector3(1f, 2f, 0f);
            GameObject hintObject = new GameObject("Hint");
            hintObject.AddComponent<UIWidget>();
            HintItemInHUD hint = hintObject.AddComponent<HintItemInHUD>();
            hint.Target = thing.transform;
            Boot.Frames(2);
            Assert.Equal(thing.transform.position.x, hint.transform.position.x, 3);
            Assert.Equal(thing.transform.position.y, hint.transform.position.y, 3);
            Assert.Equal(0f, hint.transform.position.z);
            GamestateManager.Instance.SetPaused(true);
            Assert.True(hint.GetComponent<TweenAlpha>().enabled);
            Assert.False(hint.GetComponent<TweenColor>().enabled);
            GamestateManager.Instance.SetPaused(false);
            Assert.True(hint.GetComponent<TweenColor>().enabled);
            // Ten units behind the camera, the widget is disabled but the hint stays.
            thing.transform.position = Camera.main.transform.position - Camera.main.transform.forward * 10f;
            Boot.Frames(1);
            Assert.False(hint.GetComponent<UIWidget>().enabled);
            Object.Destroy(thing);
            Boot.Frames(2);
            // Unity's overloaded equality makes a destroyed object compare equal to null, so this
            // shows that the hint went with its target.
            Assert.True(hint == null);
        }

        [Fact]
        public void InTheDemoLoopTheFirstJumpShowsThePromptAndASecondWithinThreeSecondsResetsTheDemo()
        {
            Pages.ToTitle();
            UIWidget prompt = Engine.CreatePrefab("PressToConfirm").AddComponent<UIWidget>();
            prompt.gameObject.AddComponent<TweenAlpha>().from = 0f;
            MenuPrefabs.Child(prompt.gameObject, "Label").AddComponent<UILabel>();
            GameObject go = new GameObject("AttractMode");
            Engine.Build(() => go.AddComponent<AttractMode>().m_pressToConfirmPrefab = prompt);
            Boot.Frames(1);
            // The first UILabel under the UI's UICamera is taken as the prompt's label.
            UILabel label = Pages.UI.GetComponentInChildren<UICamera>().GetComponentInChildren<UILabel>();
            Assert.EndsWith(Game.Acquire<MIVIRO.Localization>().GetString("UI.ResumeGame"), label.text);

            // Jump, then nothing for three seconds: the prompt goes and the demo goes on.
            Pages.UI.m_uiStack.PopAll();

            Pages.Press(KeyCode.Space);
            // The label's parent is the prompt root, whose TweenAlpha turns on at the first jump.
            Assert.True(label.transform.parent.GetComponent<TweenAlpha>().enabled);
            // These 160 frames are expected to outlast the three-second window, so the next Space
            // counts as a first jump again and the demo object survives.
            Boot.Frames(160);
            Pages.Press(KeyCode.Space);
            Boot.Frames(3);
            Assert.True(go != null);
            // This Space comes three frames after the last one, inside the window. Level 1 loads,
            // and the AttractMode object is gone.
            Pages.Press(KeyCode.Space);
            Boot.Frames(3);
            Assert.Equal(1, Application.loadedLevel);
            Assert.True(go == null);
        }
    }
}
