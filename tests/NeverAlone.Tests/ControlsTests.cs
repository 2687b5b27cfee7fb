/*
 * Tests the controls screen. With the keyboard it shows the keyboard picture for the game's
 * language and writes a key name into each action label. With a pad it shows the pad picture,
 * empties and hides those labels, and uses the first listed language when the game's language has
 * no entry. OpenControls builds the panel in code, wires every label and picture, pauses the game
 * and opens the panel.
 */
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Builds one language entry whose three textures are named by kind and language, so an
        /// assertion can tell which picture was chosen.
        /// </summary>
        static ControlsMenu.LocalizedControl Pictures(string language)
        {
            return new ControlsMenu.LocalizedControl
            {
                m_longCode = language,
                m_keyboardMouse = new Texture2D(4, 4) { name = "Keyboard " + language },
                m_xbox360 = new Texture2D(4, 4) { name = "Pad " + language },
                m_xboxoneAltControls = new Texture2D(4, 4) { name = "Pad alt " + language },
            };
        }

        // The controls screen: its picture and a label for each action's key.
        static ControlsMenu OpenControls(params string[] languages)
        {
            MenuPanel panel = Panel<MenuPanel>("Controls");
            ControlsMenu controls = panel.gameObject.AddComponent<ControlsMenu>();
            // The component's panel reference is the panel it sits on, which is also what Init is
            // later called on.
            controls.m_controlsMenu = panel;
            controls.m_controlTexture = Child(panel.gameObject, "Picture").AddComponent<UITexture>();
            GameObject keys = Child(panel.gameObject, "Keys");
            controls.m_up = Label(keys, "Up");
            controls.m_down = Label(keys, "Down");
            controls.m_left = Label(keys, "Left");
            controls.m_right = Label(keys, "Right");
            controls.m_jump = Label(keys, "Jump");
            controls.m_brace = Label(keys, "Brace");
            controls.m_interact = Label(keys, "Interact");
            controls.m_switch = Label(keys, "Switch");
            controls.m_insight = Label(keys, "Insight");
            controls.m_pause = Label(keys, "Pause");
            // ConvertAll keeps the argument order, which matters because the first entry is the
            // one used when no language matches.
            controls.m_localizedControls = System.Array.ConvertAll(languages, Pictures);
            GamestateManager.Instance.SetPaused(true);
            // The component is read back from the panel that Open returns rather than from the
            // object built above.
            return Open(panel).GetComponent<ControlsMenu>();
        }

        [Fact]
        public void TheKeyboardGetsThePictureOfTheLanguageAndTheNamesOfItsKeys()
        {
            Boot.Start();
            Boot.Frames(2);
            // Keyboard and Pad come from MenuPrefabs and set the input device before the screen
            // opens.
            Keyboard();
            ControlsMenu controls = OpenControls("frFR", "enUS");

            // Of "frFR" and "enUS", the enUS keyboard picture is the one shown.
            Assert.Equal("Keyboard enUS", controls.m_controlTexture.mainTexture.name);
            // The expected names follow the label order up, down, left, right, jump, brace,
            // interact, switch, insight, pause; for example, jump is SPACE.
            Assert.Equal(new[] { "W", "S", "A", "D", "SPACE", "LEFT SHIFT", "E", "Q", "I", "ESCAPE" }, new[]
            {
                controls.m_up.text, controls.m_down.text, controls.m_left.text, controls.m_right.text, controls.m_jump.text,
                controls.m_brace.text, controls.m_interact.text, controls.m_switch.text, controls.m_insight.text, controls.m_pause.text,
            });
            Assert.True(controls.m_jump.gameObject.activeSelf);
        }

        [Fact]
        public void APadGetsItsPictureWithoutKeyNamesAndALanguageWithNoneTheFirst()
        {
            Boot.Start();
            Boot.Frames(2);
            Pad();
            ControlsMenu controls = OpenControls("frFR", "deDE");

            // deDE lists pictures but frFR is first, and the pad gets frFR's picture.
            Assert.Equal("Pad frFR", controls.m_controlTexture.mainTexture.name);
            // With a pad each key label is hidden and its text cleared.
            Assert.False(controls.m_jump.gameObject.activeSelf);
            Assert.Equal("", controls.m_jump.text);

            // Shown again for a second player on the keyboard, the key names come back.
            Keyboard();
            // Marking the panel as the second player's and running Init again redraws the screen
            // for the keyboard now in use.
            controls.m_controlsMenu.m_isMenuPlayer2 = true;
            controls.m_controlsMenu.Init();
            Assert.True(controls.m_jump.gameObject.activeSelf);
            Assert.Equal("SPACE", controls.m_jump.text);
        }
    }
}
