/*
 * Tests the language picker. LanguagePicker builds a vertical PickerScrollRect with an item per
 * language code and wires Confirm to the options page's SetLanguage. The test drags the list with
 * the mouse, cancels, then confirms. Confirming changes GameSettingsService's language, reloads
 * the title's strings, and still holds after the settings are loaded again.
 */
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class LanguageTests
    {
        // The language list: a vertical picker of the two languages with its cancel and confirm
        // buttons, in the middle of the screen; confirming sets the options page's language.
        static LanguagePickerBehavior LanguagePicker(OptionsUIPage options)
        {
            GameObject go = Engine.CreatePrefab("LanguagePicker");
            go.AddComponent<RectTransform>();
            LanguagePickerBehavior behaviour = go.AddComponent<LanguagePickerBehavior>();
            PickerScrollRect picker = Pages.Picker(go, "Picker", RectTransform.Axis.Vertical);
            foreach (string code in new[] { "enUS", "frFR" })
                MenuPrefabs.Set(Pages.Item<LanguagePickerItemBehavior>(picker, code), "m_languageLongCode", code);
            MenuPrefabs.Set(behaviour, "m_pickerRect", picker);
            MenuPrefabs.Set(behaviour, "m_cancelButton", MenuPrefabs.Child(go, "Cancel").AddComponent<Button>());
            MenuPrefabs.Set(behaviour, "m_confirmButton", MenuPrefabs.Child(go, "Confirm").AddComponent<Button>());
            // A persistent listener is stored on the component, so the clone made by
            // Object.Instantiate keeps the link to SetLanguage.
            Engine.AddPersistentListener(behaviour.onConfirm, options, "SetLanguage");
            return behaviour;
        }

        static void Drag(Vector2 from, Vector2 by)
        {
            Input.mousePosition = from;
            Input.SetKey(KeyCode.Mouse0, true);
            Engine.Step(Boot.Dt);
            // Five steps each move the pointer a fifth of by: for (0, 120) that is 24, 48, 72, 96
            // and 120.
            for (int i = 1; i <= 5; ++i)
            {
                Input.mousePosition = from + by * (i / 5f);
                Engine.Step(Boot.Dt);
            }
            // Held still until the content has all but stopped, then let go.
            Boot.Frames(10);
            Input.SetKey(KeyCode.Mouse0, false);
            Engine.Step(Boot.Dt);
        }

        [Fact]
        public void ThePickerShowsTheLanguageInUseAndConfirmingTheOneDraggedToReloadsTheStrings()
        {
            TitleMenuUIPage title = Pages.ToTitle();
            OptionsUIPage options = OptionsTests.Open();
            LanguagePickerBehavior languages = Object.Instantiate(LanguagePicker(options), Pages.UI.m_canvasRoot);
            languages.OnShow();
            Boot.Frames(5);
            PickerScrollRect picker = languages.GetComponentInChildren<PickerScrollRect>();
            // The picker opens on the language in use, enUS at index 0.
            Assert.Equal(0, picker.FocusedIndex);

            // Dragged up by an item, the list settles on French; cancel changes nothing.
            Drag(new Vector2(Screen.width / 2f, Screen.height / 2f), new Vector2(0f, 120f));
            Boot.Frames(15);
            Assert.Equal(PickerScrollRect.State.Idle, picker.CurrentState);
            Assert.Equal(1, picker.FocusedIndex);
            // The 120-unit drag settles one item on, at y = 100, checked to one decimal place.
            Assert.Equal(100f, picker.content.anchoredPosition.y, 1);
            Assert.Equal("frFR", languages.HighlightedLanguage.m_longcode);
            languages.transform.Find("Cancel").GetComponent<Button>().onClick.Invoke();
            // Cancel leaves the setting at enUS.
            Assert.Equal("enUS", Game.Acquire<GameSettingsService>().Language.m_longcode);

            languages.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            GameSettingsService settings = Game.Acquire<GameSettingsService>();
            Assert.Equal("frFR", settings.Language.m_longcode);
            Assert.Equal("Lire", title.GetComponentInChildren<Text>(true).text);
            // Loading the settings again still gives frFR, so confirming also stored the choice.
            settings.Load();
            Assert.Equal("frFR", settings.Language.m_longcode);
        }
    }
}
