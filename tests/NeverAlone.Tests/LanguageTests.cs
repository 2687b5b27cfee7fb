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
            Engine.AddPersistentListener(behaviour.onConfirm, options, "SetLanguage");
            return behaviour;
        }

        static void Drag(Vector2 from, Vector2 by)
        {
            Input.mousePosition = from;
            Input.SetKey(KeyCode.Mouse0, true);
            Engine.Step(Boot.Dt);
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
            Assert.Equal(0, picker.FocusedIndex);

            // Dragged up by an item, the list settles on French; cancel changes nothing.
            Drag(new Vector2(Screen.width / 2f, Screen.height / 2f), new Vector2(0f, 120f));
            Boot.Frames(15);
            Assert.Equal(PickerScrollRect.State.Idle, picker.CurrentState);
            Assert.Equal(1, picker.FocusedIndex);
            Assert.Equal(100f, picker.content.anchoredPosition.y, 1);
            Assert.Equal("frFR", languages.HighlightedLanguage.m_longcode);
            languages.transform.Find("Cancel").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("enUS", Game.Acquire<GameSettingsService>().Language.m_longcode);

            languages.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            GameSettingsService settings = Game.Acquire<GameSettingsService>();
            Assert.Equal("frFR", settings.Language.m_longcode);
            Assert.Equal("Lire", title.GetComponentInChildren<Text>(true).text);
            settings.Load();
            Assert.Equal("frFR", settings.Language.m_longcode);
        }

        [Fact]
        public void OnTheCarouselInteractAndToggleCycleTheLanguagesAndOneHeldForATenthOfASecondApplies()
        {
            Pages.ToTitle();
            MenuUIPage page = Object.Instantiate(Pages.Page<MenuUIPage>("Languages"), Pages.UI.m_canvasRoot);
            PickerScrollRect carousel = Pages.Picker(page.gameObject, "Carousel", RectTransform.Axis.Horizontal);
            Engine.Build(() =>
            {
                LanguageCarouselPickerItem item = Pages.Item<LanguageCarouselPickerItem>(carousel, "Language");
                MenuPrefabs.Set(item, "m_parentPage", page);
                MenuPrefabs.Set(item, "m_canvasGroup", item.gameObject.AddComponent<CanvasGroup>());
                ToggleGroup group = item.gameObject.AddComponent<ToggleGroup>();
                Transform indicator = MenuPrefabs.Child(item.gameObject, "Indicator").transform;
                for (int i = 0; i < 2; ++i)
                {
                    GameObject go = MenuPrefabs.Child(item.gameObject, i == 0 ? "enUS" : "frFR");
                    go.transform.localPosition = new Vector3(0f, -40f * i, 0f);
                    go.AddComponent<Toggle>().group = group;
                    LanguageToggleBehavior toggle = go.AddComponent<LanguageToggleBehavior>();
                    MenuPrefabs.Set(toggle, "m_languageLongCode", go.name);
                    MenuPrefabs.Set(toggle, "m_selectionIndicator", indicator);
                }
            });
            Pages.UI.m_uiStack.Push(page);
            Boot.Frames(5);
            Toggle[] toggles = page.GetComponentsInChildren<Toggle>();
            Assert.True(toggles[0].isOn);

            // Toggle then Interact within a tenth of a second: back where it was, nothing applied.
            GameSettingsService settings = Game.Acquire<GameSettingsService>();
            Input.PressKey(KeyCode.Q);
            Engine.Step(Boot.Dt);
            Assert.True(toggles[1].isOn);
            Assert.False(toggles[0].isOn);
            Engine.Step(Boot.Dt);
            Pages.Press(KeyCode.E);
            Assert.True(toggles[0].isOn);
            Boot.Frames(10);
            Assert.Equal("enUS", settings.Language.m_longcode);

            // Interact again wraps round to French, which stays and applies.
            Pages.Press(KeyCode.E);
            Transform indicator = page.transform.Find("Carousel/Content/Language/Indicator");
            Assert.Equal(toggles[1].transform.position, indicator.position);
            Boot.Frames(10);
            Assert.Equal("frFR", settings.Language.m_longcode);
            Assert.Equal("Lire", Game.Acquire<MIVIRO.Localization>().GetString("UI.Play"));
        }
    }
}
