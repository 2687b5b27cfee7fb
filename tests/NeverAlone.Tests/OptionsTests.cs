using System.IO;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class OptionsTests
    {
        // The pause menu opened on the title, on its options tab.
        public static OptionsUIPage Open()
        {
            Pages.Press(Pages.Pause);
            Boot.Frames(5);
            return Pages.UI.m_canvasRoot.GetComponentInChildren<OptionsUIPage>();
        }

        static int Focused(OptionsUIPage page, string field)
        {
            return ((PickerScrollRect)MenuPrefabs.Get(page, field)).FocusedIndex;
        }

        // Right to the next page of the options.
        static void NextPage()
        {
            Pages.Press(KeyCode.D);
            Boot.Frames(15);
        }

        [Fact]
        public void TheOptionsShowTheSettingsAndTheKeysChangeThemAndTheLanguageAndSaveThem()
        {
            Pages.ToTitle();
            GameSettingsService settings = Game.Acquire<GameSettingsService>();
            settings.ApplyMusicVolumeSetting(0.3f);
            settings.ApplyGameplayHintsSetting(false);
            OptionsUIPage page = Open();
            Assert.Equal(3, Focused(page, "m_musicVolumePicker"));
            Assert.Equal(0, Focused(page, "m_gameplayHintsPicker"));
            Assert.Equal(10, Focused(page, "m_effectsVolumePicker"));

            // On the first page, the first row: Toggle steps the hints on.
            PickerMenuItem hints = page.transform.Find("Carousel/Content/Game/GameplayHints").GetComponent<PickerMenuItem>();
            Assert.True(hints.Selected);
            Pages.Press(KeyCode.Q);
            Boot.Frames(15);
            Assert.True(settings.GameplayHintsActive);

            // Right to the sound page, down to the effects, and Interact turns them down; the music
            // goes up with Toggle.
            NextPage();
            Pages.Press(KeyCode.S);
            Pages.Press(KeyCode.E);
            Boot.Frames(15);
            Assert.Equal(9, Focused(page, "m_effectsVolumePicker"));
            Assert.Equal(0.9f, AudioController.GetCategoryVolume("Master/Game/Sound"), 3);
            Pages.Press(KeyCode.W);
            Pages.Press(KeyCode.Q);
            Boot.Frames(15);
            Assert.Equal(0.4f, AudioController.GetCategoryVolume("Master/Game/Music"), 3);

            // On to the controls: the touch pad's other layout.
            NextPage();
            Pages.Press(KeyCode.Q);
            Boot.Frames(15);
            Assert.Equal(NeverAlone.Mobile.VirtualGamepad.Layout.Alternate, settings.GamepadLayout);

            // The languages: Toggle then Interact within a tenth of a second changes nothing;
            // Interact again wraps round to French, which stays and applies.
            NextPage();
            Toggle[] languages = page.transform.Find("Carousel/Content/Language").GetComponentsInChildren<Toggle>();
            Assert.True(languages[0].isOn);
            Input.PressKey(KeyCode.Q);
            Engine.Step(Boot.Dt);
            Assert.True(languages[1].isOn);
            Engine.Step(Boot.Dt);
            Pages.Press(KeyCode.E);
            Assert.True(languages[0].isOn);
            Boot.Frames(10);
            Assert.Equal("enUS", settings.Language.m_longcode);
            Pages.Press(KeyCode.E);
            Boot.Frames(10);
            Assert.Equal("frFR", settings.Language.m_longcode);
            Assert.Equal("Lire", Game.Acquire<MIVIRO.Localization>().GetString("UI.Play"));

            // The next run reads what was saved.
            settings.Load();
            Assert.Equal(0.4f, settings.MusicVolume, 3);
            Assert.Equal(0.9f, settings.EffectsVolume, 3);
            Assert.True(settings.GameplayHintsActive);
            Assert.Equal("frFR", settings.Language.m_longcode);
        }

        [Fact]
        public void DeletingDataAsksFirstAndSigningOutOfFacebookHidesItsButton()
        {
            Pages.ToTitle();
            OptionsUIPage page = Open();
            PauseMenuUIPage menu = (PauseMenuUIPage)Pages.Top;
            SaveLoadManager saves = Game.AcquireComponent<SaveLoadManager>();
            saves.GetSerializer().Save("SAVESLOT_INDEX_1", 1);
            // The insight videos downloaded so far.
            string cache = Application.temporaryCachePath + "/ci/";
            Directory.CreateDirectory(cache);
            File.WriteAllText(Path.Combine(cache, "Insight1.mp4"), "video");
            for (int i = 0; i < 4; ++i)
                NextPage();

            // Denied, the videos stay; confirmed, they go, and the menu shows again.
            Pages.Press(KeyCode.Space);
            Assert.False(menu.Active);
            Pages.Press(KeyCode.LeftShift);
            Assert.True(Directory.Exists(cache));
            Assert.Same(menu, Pages.Top);
            Pages.Press(KeyCode.Space);
            Pages.Press(KeyCode.Space);
            Assert.False(Directory.Exists(cache));
            Assert.Same(menu, Pages.Top);
            Assert.True(menu.Active);

            Pages.Press(KeyCode.S);
            Pages.Press(KeyCode.Space);
            Pages.Press(KeyCode.Space);
            Assert.Null(saves.GetSavedGame(1));
            Assert.Same(menu, Pages.Top);

            // Facebook: the button goes, and a message asks to sign out of its app too.
            Button facebook = page.transform.Find("Carousel/Content/Data/FacebookSignOut").GetComponent<Button>();
            facebook.gameObject.SetActive(true);
            facebook.onClick.Invoke();
            Assert.False(facebook.gameObject.activeSelf);
            Assert.IsType<ErrorUIPage>(Pages.Top);
            Pages.Press(KeyCode.Space);
            Assert.Same(menu, Pages.Top);
        }
    }
}
