using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class OptionsTests
    {
        // The options page prefab: a carousel of three pages of rows (game, sound, controls), each
        // row a picker whose change the page applies; the sign-out and delete-data buttons with
        // their popups.
        public static OptionsUIPage OptionsPage()
        {
            GameObject go = Engine.CreatePrefab("Options");
            go.AddComponent<RectTransform>();
            OptionsUIPage page = go.AddComponent<OptionsUIPage>();
            MenuPrefabs.Set(page, "m_parentPage", page);
            PickerScrollRect carousel = Pages.Picker(go, "Carousel", RectTransform.Axis.Horizontal);
            MenuPrefabs.Set(page, "m_scrollRect", carousel);
            var rows = new[]
            {
                new[] { "GameplayHints", "GameSubtitles", "InsightSubtitles" },
                new[] { "MusicVolume", "EffectsVolume", "VoiceVolume" },
                new[] { "GamepadLayout", "GamepadSensitivity" },
            };
            string[] fields = { "m_gameplayHintsPicker", "m_gameSubtitlesPicker", "m_insightsSubtitlesPicker", "m_musicVolumePicker",
                "m_effectsVolumePicker", "m_voiceVolumePicker", "m_gamepadLayoutPicker", "m_joystickSensitivityPicker" };
            int field = 0;
            foreach (string[] group in rows)
            {
                OptionsCarouselPickerItem carouselPage = Pages.Item<OptionsCarouselPickerItem>(carousel, group[0] + "Page");
                MenuPrefabs.Set(carouselPage, "m_parentPage", page);
                MenuPrefabs.Set(carouselPage, "m_canvasGroup", carouselPage.gameObject.AddComponent<CanvasGroup>());
                var items = new List<MenuItemBehavior>();
                foreach (string row in group)
                {
                    GameObject rowObject = MenuPrefabs.Child(carouselPage.gameObject, row);
                    PickerMenuItem item = rowObject.AddComponent<PickerMenuItem>();
                    MenuPrefabs.Set(item, "m_parentPage", page);
                    MenuPrefabs.Set(item, "m_selectionObject", MenuPrefabs.Child(rowObject, "Selection"));
                    int count = row.EndsWith("Volume") ? 11 : row == "GamepadSensitivity" ? 3 : 2;
                    PickerScrollRect picker = Pages.IntPicker(rowObject, "Picker", Pages.Range(count));
                    MenuPrefabs.Set(item, "m_scrollRect", picker);
                    MenuPrefabs.Set(page, fields[field++], picker);
                    string apply = row == "GamepadLayout" ? "ApplyGamepadLayout" : row == "GamepadSensitivity" ? "ApplyGamepadSensitivity"
                        : row == "InsightSubtitles" ? "ApplyInsightSubtitlesSetting" : "Apply" + row + "Setting";
                    Engine.AddPersistentListener(picker.OnFocusedItemChanged, page, apply);
                    items.Add(item);
                }
                MenuPrefabs.Set(carouselPage, "m_menuItems", items);
            }
            foreach (string name in new[] { "Twitter", "Facebook" })
            {
                Button button = MenuPrefabs.Child(go, name + "SignOut").AddComponent<Button>();
                MenuPrefabs.Set(page, "m_" + name.ToLower() + "SignOutButton", button);
                Engine.AddPersistentListener(button.onClick, page, "SignOutOf" + name);
            }
            MenuPrefabs.Set(page, "m_insightDataPopupPrefab", Pages.Page<ConfirmDenyUIPage>("DeleteInsightData"));
            MenuPrefabs.Set(page, "m_saveDataPopupPrefab", Pages.Page<ConfirmDenyUIPage>("DeleteSaveData"));
            MenuPrefabs.Set(page, "m_facebookAppSignoutPrefab", Pages.Page<ErrorUIPage>("FacebookAppSignout"));
            return page;
        }

        public static OptionsUIPage Open()
        {
            UIManager ui = Pages.UI;
            OptionsUIPage page = Object.Instantiate(OptionsPage());
            page.transform.SetParent(ui.m_canvasRoot, false);
            ui.m_uiStack.Push(page);
            Boot.Frames(5);
            return page;
        }

        static int Focused(OptionsUIPage page, string field)
        {
            return ((PickerScrollRect)typeof(OptionsUIPage).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page)).FocusedIndex;
        }

        [Fact]
        public void TheOptionsShowTheSettingsAndTheKeysChangeAndSaveThem()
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
            PickerMenuItem hints = page.transform.Find("Carousel/Content/GameplayHintsPage/GameplayHints").GetComponent<PickerMenuItem>();
            Assert.True(hints.Selected);
            Pages.Press(KeyCode.Q);
            Boot.Frames(15);
            Assert.True(settings.GameplayHintsActive);

            // Right to the sound page, down to the effects, and Interact turns them down; the music
            // goes up with Toggle.
            Pages.Press(KeyCode.D);
            Boot.Frames(15);
            Pages.Press(KeyCode.S);
            Pages.Press(KeyCode.E);
            Boot.Frames(15);
            Assert.Equal(9, Focused(page, "m_effectsVolumePicker"));
            Assert.Equal(0.9f, settings.EffectsVolume, 3);
            Assert.Equal(0.9f, AudioController.GetCategoryVolume("Master/Game/Sound"), 3);
            Pages.Press(KeyCode.W);
            Pages.Press(KeyCode.Q);
            Boot.Frames(15);
            Assert.Equal(0.4f, AudioController.GetCategoryVolume("Master/Game/Music"), 3);

            // On to the controls: the touch pad's other layout.
            Pages.Press(KeyCode.D);
            Boot.Frames(15);
            Pages.Press(KeyCode.Q);
            Boot.Frames(15);
            Assert.Equal(NeverAlone.Mobile.VirtualGamepad.Layout.Alternate, settings.GamepadLayout);

            // The next run reads what was saved.
            settings.Load();
            Assert.Equal(0.4f, settings.MusicVolume, 3);
            Assert.Equal(0.9f, settings.EffectsVolume, 3);
            Assert.True(settings.GameplayHintsActive);
        }

        [Fact]
        public void DeletingDataAsksFirstAndSigningOutOfFacebookHidesItsButton()
        {
            Pages.ToTitle();
            OptionsUIPage page = Open();
            SaveLoadManager saves = Game.AcquireComponent<SaveLoadManager>();
            saves.GetSerializer().Save("SAVESLOT_INDEX_1", 1);
            // The insight videos downloaded so far.
            string cache = Application.temporaryCachePath + "/ci/";
            Directory.CreateDirectory(cache);
            File.WriteAllText(Path.Combine(cache, "Insight1.mp4"), "video");

            // Denied, the videos stay; confirmed, they go, and the options show again.
            page.DeleteInsightData();
            Assert.False(page.Active);
            Pages.Press(KeyCode.LeftShift);
            Assert.True(Directory.Exists(cache));
            Assert.Same(page, Pages.Top);
            page.DeleteInsightData();
            Pages.Press(KeyCode.Space);
            Assert.False(Directory.Exists(cache));
            Assert.Same(page, Pages.Top);
            Assert.True(page.Active);

            page.DeleteSaveData();
            Pages.Press(KeyCode.Space);
            Assert.Null(saves.GetSavedGame(1));
            Assert.Same(page, Pages.Top);

            // Facebook: the button goes, and a message asks to sign out of its app too.
            Button facebook = page.transform.Find("FacebookSignOut").GetComponent<Button>();
            facebook.gameObject.SetActive(true);
            facebook.onClick.Invoke();
            Assert.False(facebook.gameObject.activeSelf);
            Assert.IsType<ErrorUIPage>(Pages.Top);
            Pages.Press(KeyCode.Space);
            Assert.Same(page, Pages.Top);
        }
    }
}
