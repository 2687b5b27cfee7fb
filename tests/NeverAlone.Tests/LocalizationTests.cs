/*
 * Tests the game's localization from start to label. A fresh engine starts on a chosen device
 * language, loads a string table, shows the strings on uGUI and NGUI labels, and writes button
 * prompts that depend on which input device is master. Each test resets the engine through StartIn
 * or Boot.Start, so the language and the master device start over. It then runs frames with
 * Boot.Frames or Engine.Step, reads label text, and switches language with Load. After each Load
 * it fires LanguageChanged before it checks any label's text.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.Mobile;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class LocalizationTests
    {
        // Starts the game as Boot.Start does, on a device set to that language.
        static void StartIn(SystemLanguage language)
        {
            // Reset comes first so that no language, scene list or device from an earlier test
            // carries over. The system language is set before LoadScene(0) because the first test
            // expects frFR to be current right after this returns.
            Engine.Reset();
            Engine.EchoLog = false;
            Application.systemLanguage = language;
            // Registers the scenes against a new directory for each call, named with a fresh GUID,
            // so no two runs share one.
            NeverAlone.Host.Scenes.Register(Path.Combine(Path.GetTempPath(), "neveralone-test-" + System.Guid.NewGuid().ToString("N")));
            Engine.LoadScene(0);
        }

        /// <summary>
        /// The Text is added before T, so it is already on the object when T is added; the method
        /// returns T.
        /// </summary>
        static T Label<T>(string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.AddComponent<Text>();
            return go.AddComponent<T>();
        }

        [Fact]
        public void TheSystemLanguageLoadsAtStartAndLoadSwitchesTheTitlesText()
        {
            StartIn(SystemLanguage.French);
            MIVIRO.Localization loc = Game.Acquire<MIVIRO.Localization>();
            Assert.Equal("frFR", loc.CurrentLanguage);
            Assert.Equal("Lire", loc.GetString("UI.Play"));
            Assert.Equal("Lire", global::Localization.Get("UI.Play"));
            // A key with no entry comes back as the key itself, not as null or an empty string.
            Assert.Equal("UI.NoSuchKey", loc.GetString("UI.NoSuchKey"));
            Assert.Equal(new[] { "enUS", "frFR" }, loc.GetAvailableLanguages().Select(l => l.m_longcode));
            Assert.Equal("UI.Language.French", loc.LanguageForLongCode("frFR").m_key);
            // Long codes are matched case-sensitively: "frFR" finds the French entry, but "frfr"
            // finds nothing.
            Assert.Null(loc.LanguageForLongCode("frfr"));

            // The title's LocalizeText shows the French text, and the English after a switch.
            Boot.Frames(2);
            Input.PressKey(KeyCode.Space);
            Boot.Frames(60);
            Text title = ((Component)Game.AcquireComponent<UIManager>().m_uiStack.Peek()).GetComponentInChildren<Text>();
            Assert.Equal("Lire", title.text);
            Assert.True(loc.Load("enUS"));
            Assert.Equal("Play", global::Localization.Get("UI.Play"));
            // Load changes what Get returns at once. The title's text is checked only after
            // LanguageChanged has been fired.
            GameEventManager.Instance.FireEvent(GameEvent.LanguageChanged);
            Assert.Equal("Play", title.text);

            // A language with no file keeps the table it had.
            Assert.False(loc.Load("xxXX"));
            Assert.Equal("enUS", loc.CurrentLanguage);
            Assert.Equal("Play", loc.GetString("UI.Play"));
        }

        [Fact]
        public void LabelsTakeTheirTextAndFontAndFollowTheLanguage()
        {
            StartIn(SystemLanguage.French);
            UIManager ui = Game.AcquireComponent<UIManager>();
            // Each font is a distinct new object, so Assert.Same can tell which of the UIManager's
            // fonts a label took.
            ui.m_fontTtfUI = new Font();
            ui.m_fontTtfSubtitle = new Font();

            // This label is made outside Engine.Build and the others inside it. All of them are
            // checked after the same single frame.
            LocalizeText text = Label<LocalizeText>("Text");
            text.LocalizationId = "UI.Back";
            LocalizeText subtitle = null;
            Engine.Build(() =>
            {
                subtitle = Label<LocalizeText>("Subtitle");
                // A Subtitle FontSettings takes the UIManager's subtitle font instead of the UI
                // font. Its key is missing, so it shows the key itself.
                subtitle.gameObject.AddComponent<FontSettings>().m_type = FontSettings.FontType.Subtitle;
                subtitle.LocalizationId = "UI.Missing";
                MobilePlatformLocalizeText mobile = Label<MobilePlatformLocalizeText>("Mobile");
                // The Android key is a private field set by reflection. The test only checks that
                // the key was replaced by some text, not what the French wording is.
                MenuPrefabs.Set(mobile, "m_androidLocId", "UI.Mobile.TapToContinue");
                LocalizeTextExplicit explicitText = Label<LocalizeTextExplicit>("Explicit");
                Font french = new Font();
                // Explicit labels carry their own text and font for each language instead of a
                // key. With French loaded, "Bonjour" is expected.
                MenuPrefabs.Set(explicitText, "m_enUS", new LocalizeTextExplicit.LocalizationPair { m_text = "Hello", m_font = new Font() });
                MenuPrefabs.Set(explicitText, "m_frFR", new LocalizeTextExplicit.LocalizationPair { m_text = "Bonjour", m_font = french });
            });
            Boot.Frames(1);
            Assert.Equal("Retour", text.GetComponent<Text>().text);
            Assert.Same(ui.m_fontTtfUI, text.GetComponent<Text>().font);
            Assert.Equal("UI.Missing", subtitle.GetComponent<Text>().text);
            Assert.Same(ui.m_fontTtfSubtitle, subtitle.GetComponent<Text>().font);
            Text mobileText = GameObject.Find("Mobile").GetComponent<Text>();
            Assert.NotEqual("UI.Mobile.TapToContinue", mobileText.text);
            Text explicitLabel = GameObject.Find("Explicit").GetComponent<Text>();
            Assert.Equal("Bonjour", explicitLabel.text);
            Assert.NotNull(explicitLabel.font);

            // LocalizeUpperCase: the key in capitals after its platformized prefix.
            UILabel label = new GameObject("Upper").AddComponent<UILabel>();
            LocalizeUpperCase upper = label.gameObject.AddComponent<LocalizeUpperCase>();
            upper.m_uppercase = true;
            // The prefix is platformized and the translation is uppercased: "(A) " plus "Retour"
            // becomes "xb1-A RETOUR".
            upper.Localize("UI.Back", "(A) ");
            Assert.Equal("xb1-A RETOUR", label.text);

            // Kept so the switch to English can be shown to change the mobile text.
            string tapFrench = mobileText.text;
            Game.Acquire<MIVIRO.Localization>().Load("enUS");
            GameEventManager.Instance.FireEvent(GameEvent.LanguageChanged);
            Assert.Equal("Back", text.GetComponent<Text>().text);
            Assert.Equal("Tap to continue", mobileText.text);
            Assert.NotEqual(tapFrench, mobileText.text);
            // The uppercase label is refreshed by a direct UpdateLanguage call. Afterwards its
            // text is "BACK", with no prefix.
            upper.UpdateLanguage();
            Assert.Equal("BACK", label.text);
        }

        [Fact]
        public void PromptsNameTheButtonsOfTheMastersDevice()
        {
            Boot.Start();
            Boot.Frames(2);
            Input.PressKey(KeyCode.Space);
            Boot.Frames(2);
            const string prompt = "(A) Jump, xb1-SPECIAL Insight";
            // With the default master, "(A)" becomes "xb1-A" and the SPECIAL token becomes
            // "xb1-X".
            Assert.Equal("xb1-A Jump, xb1-X Insight", PlatformUtils.PlatformizeString(prompt));

            // A touch on the pad makes it the master: its own symbols, and its tooltips.
            VirtualGamepad.InputState.SetAction(InputAction.Action.Jump);
            // One step after a touch, the virtual gamepad is master. "(A)" then becomes "vgp-A",
            // but "xb1-SPECIAL" stays as written, and tooltip keys have XboxOne replaced by
            // Mobile.
            Engine.Step(Boot.Dt);
            Assert.IsType<VirtualGamepadInputDevice>(InputSystem.MasterInputDevice);
            Assert.Equal("vgp-A Jump, xb1-SPECIAL Insight", PlatformUtils.PlatformizeString(prompt));
            Assert.Equal("Tooltip.Mobile.BolaThrow", PlatformUtils.PrePlatformizeString("Tooltip.XboxOne.BolaThrow"));
            // Actions are read back from vgp- symbols in the order they appear.
            Assert.Equal(new[] { InputAction.Action.Left, InputAction.Action.Right }, PlatformUtils.GetInputActions("vgp-L / vgp-R"));
            UILabel label = new GameObject("Prompt").AddComponent<UILabel>();
            UILocalize uiloc = label.gameObject.AddComponent<UILocalize>();
            uiloc.key = "UI.PressAToContinue";
            PlatformUtils.PlatformLocalize(label);
            Assert.Equal("Press vgp-A to continue", label.text);
            // PlatformLocalize writes the text itself, and the test expects the UILocalize to be
            // switched off.
            Assert.False(uiloc.enabled);

            // A pad's button hands over to the pad: the gamepad's names again.
            VirtualGamepad.InputState.Reset();
            // The virtual pad's state is cleared so that button 0 on a joystick named Pad can take
            // over as master.
            Input.SetJoystickNames("Pad");
            Input.PressKey(KeyCode.Joystick1Button0);
            Engine.Step(Boot.Dt);
            Assert.Equal("Pad", InputSystem.MasterInputDevice.Name);
            Assert.Equal("xb1-A Jump, xb1-X Insight", PlatformUtils.PlatformizeString(prompt));
            Assert.Equal("Tooltip.XboxOne.BolaThrow", PlatformUtils.PrePlatformizeString("Tooltip.XboxOne.BolaThrow"));

            // The keyboard as master: its keys, unless the gamepad's are asked for.
            InputSystem.RemoveAllDevices();
            // With every device removed, the keyboard added with true becomes master, and prompts
            // use pc- names. Passing true as the third argument asks for the gamepad names
            // instead.
            InputSystemBase input = Game.Acquire<InputSystem>().InputInterface;
            input.AddDeviceEx(new MouseAndKeyboardInputDevice("Keyboard", 0, input.Bindings), true);
            Assert.Equal("pc-jump Jump, pc-insight Insight", PlatformUtils.PlatformizeString(prompt));
            Assert.Equal("xb1-A Jump, xb1-X Insight", PlatformUtils.PlatformizeString(prompt, false, true));
        }
    }
}
