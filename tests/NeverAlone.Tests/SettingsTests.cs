/*
 * Checks that the settings service applies options at once and that a second start on the same
 * data folder reloads them. Options are changed both through NGUI options pages and through the
 * service's Apply methods. Page builds a MenuPanel with one OnOff MenuList per option array, lets
 * a binder attach the page's settings component and point it at those lists, then calls Init.
 * Choose acts as a player would: set the index, then confirm it on the panel. The restarts happen
 * without a clean quit, so each change has to be saved as it is made.
 */
using System;
using UnityEngine;
using NeverAlone.Mobile;
using Xunit;

namespace NeverAlone.Tests
{
    public class SettingsTests
    {
        static GameSettingsService Start(string data)
        {
            Boot.Start(data);
            // Two frames after boot pass before the service is fetched.
            Boot.Frames(2);
            return Game.Acquire<GameSettingsService>();
        }

        // An NGUI options page as the menus hold it: the panel over a grid of lists, each list with
        // one option widget per entry; binder adds the page's binder and sets its fields.
        static MenuPanel Page(Action<MenuPanel, MenuList[]> binder, params MenuList.MenuListOption[][] lists)
        {
            MenuPanel panel = null;
            // Everything is built inside Engine.Build, and the binder runs last so the settings
            // component gets the finished lists; Init runs only after the build.
            Engine.Build(() =>
            {
                GameObject go = new GameObject("OptionsPage");
                go.AddComponent<TweenAlpha>();
                panel = go.AddComponent<MenuPanel>();
                GameObject grid = MenuPrefabs.Child(go, "Grid");
                grid.AddComponent<UIGrid>();
                panel.m_menu = grid.transform;
                MenuList[] made = new MenuList[lists.Length];
                for (int i = 0; i < lists.Length; ++i)
                {
                    GameObject item = MenuPrefabs.Child(grid, "List" + i);
                    made[i] = item.AddComponent<MenuList>();
                    made[i].m_type = MenuList.MenuListAction.OnOff;
                    made[i].m_grid = grid.GetComponent<UIGrid>();
                    made[i].m_selectionOptions = lists[i];
                    // Entry j of the option array pairs with the child named SelectionOption_j.
                    for (int j = 0; j < lists[i].Length; ++j)
                    {
                        GameObject option = MenuPrefabs.Child(item, "SelectionOption_" + j);
                        option.AddComponent<UIWidget>();
                        option.AddComponent<TweenAlpha>();
                        option.AddComponent<TweenPosition>();
                        option.AddComponent<MenuListSelection>();
                    }
                }
                binder(panel, made);
            });
            panel.Init();
            return panel;
        }

        static MenuList.MenuListOption[] OnOff()
        {
            // The first entry is On, with m_yes set; Off leaves m_yes unset.
            return new[] { new MenuList.MenuListOption { m_title = "On", m_yes = true }, new MenuList.MenuListOption { m_title = "Off" } };
        }

        static MenuList.MenuListOption[] Languages()
        {
            // Each language entry carries its long code in m_dataString; choosing index 1 is
            // expected to make frFR current.
            return new[] { new MenuList.MenuListOption { m_title = "English", m_dataString = "enUS" }, new MenuList.MenuListOption { m_title = "Français", m_dataString = "frFR" } };
        }

        // The player picks an entry of a list and confirms it.
        static void Choose(MenuPanel page, MenuList list, int entry)
        {
            // SetSelectedIndex only moves the selection; SelectMenuItem on the list's object is
            // the confirming step.
            list.SetSelectedIndex(entry);
            page.SelectMenuItem(list.gameObject);
        }

        static MenuPanel GameplayPage()
        {
            return Page((panel, lists) =>
            {
                MenuPrefabs.Set(panel.gameObject.AddComponent<GameplayHintsSettings>(), "m_hintsList", lists[0]);
                RumbleSettings rumble = panel.gameObject.AddComponent<RumbleSettings>();
                rumble.m_settingsMenu = panel;
                // The rumble list is chosen by index 1, the page's second list, while the hints
                // list is handed over directly.
                rumble.m_rumbleIndex = 1;
            }, OnOff(), OnOff());
        }

        static MenuPanel LanguagePage()
        {
            return Page((panel, lists) => panel.gameObject.AddComponent<LanguageSettings>().m_languageOptions = lists[0], Languages());
        }

        static MenuPanel VideoPage()
        {
            // Both lists are OnOff; the test expects the first one to switch game subtitles.
            return Page((panel, lists) => panel.gameObject.AddComponent<VideoSettings>().m_videoSettings = panel, OnOff(), OnOff());
        }

        [Fact]
        public void TheOptionsPagesShowTheSettingsAndSaveWhatThePlayerChanges()
        {
            string data = Boot.NewDataFolder();
            Start(data);
            MenuPanel language = LanguagePage();
            Assert.Equal(0, language.GetMenuOption<MenuList>(0).m_index);
            Choose(language, language.GetMenuOption<MenuList>(0), 1);
            Assert.Equal("frFR", Game.Acquire<MIVIRO.Localization>().CurrentLanguage);

            MenuPanel video = VideoPage();
            Choose(video, video.GetMenuOption<MenuList>(0), 1);

            MenuPanel gameplay = GameplayPage();
            MenuList hints = gameplay.GetMenuOption<MenuList>(0);
            MenuList rumble = gameplay.GetMenuOption<MenuList>(1);
            Assert.Equal(0, hints.m_index);
            Assert.Equal(0, rumble.m_index);
            // The hints change is a single right step with no confirm, yet the next run still
            // finds hints off.
            hints.RightSelection();
            Choose(gameplay, rumble, 1);
            Assert.False(Game.Acquire<RumbleSystem>().Enabled);

            // The next run, without a clean quit.
            GameSettingsService settings = Start(data);
            Assert.False(settings.GameplayHintsActive);
            Assert.False(Game.Acquire<RumbleSystem>().Enabled);
            Assert.Equal("frFR", settings.Language.m_longcode);
            Assert.False(settings.ShowSubtitlesGame);
            Assert.Equal(1, GameplayPage().GetMenuOption<MenuList>(0).m_index);
            Assert.Equal(1, GameplayPage().GetMenuOption<MenuList>(1).m_index);
            Assert.Equal(1, LanguagePage().GetMenuOption<MenuList>(0).m_index);
            Assert.Equal(1, VideoPage().GetMenuOption<MenuList>(0).m_index);
        }

        [Fact]
        public void TheOptionsApplyAtOnceAndTheNextRunLoadsThem()
        {
            string data = Boot.NewDataFolder();
            GameSettingsService settings = Start(data);
            Assert.True(settings.GameplayHintsActive);
            // Volumes start at 1.
            Assert.Equal(1f, AudioController.GetCategoryVolume("Master/Game/Music"));
            MIVIRO.Language french = Game.Acquire<MIVIRO.Localization>().LanguageForLongCode("frFR");

            settings.ApplyGameplayHintsSetting(false);
            settings.ApplyGameSubtitlesSetting(false);
            // Music at 0.25 is expected on the game, menu and title music categories. Effects at
            // 0.5 are expected on game sound and ambient, and voice at 0.75 on game voice.
            settings.ApplyMusicVolumeSetting(0.25f);
            settings.ApplyEffectsVolumeSetting(0.5f);
            settings.ApplyVoiceVolumeSetting(0.75f);
            settings.ApplyLanguageSetting(french);
            settings.ApplyJoystickSensitivitySetting(VirtualGamepad.JoystickSensitivity.Low);
            settings.ApplyGamepadLayoutSetting(VirtualGamepad.Layout.Alternate);
            Assert.Equal(0.25f, AudioController.GetCategoryVolume("Master/Menu/Music"));
            Assert.Equal(0.5f, AudioController.GetCategoryVolume("Master/Game/Sound"));
            Assert.Equal(0.75f, AudioController.GetCategoryVolume("Master/Game/Voice"));
            Assert.Equal("frFR", Game.Acquire<MIVIRO.Localization>().CurrentLanguage);

            // The next run, without a clean quit.
            settings = Start(data);
            Assert.False(settings.GameplayHintsActive);
            Assert.False(settings.ShowSubtitlesGame);
            // Only game subtitles were turned off, so insight subtitles keep showing.
            Assert.True(settings.ShowSubtitlesInsights);
            Assert.Equal(0.25f, settings.MusicVolume);
            Assert.Equal(0.25f, AudioController.GetCategoryVolume("Master/Title/Music"));
            Assert.Equal(0.5f, AudioController.GetCategoryVolume("Master/Game/Ambient"));
            Assert.Equal(0.75f, AudioController.GetCategoryVolume("Master/Game/Voice"));
            Assert.Equal("frFR", settings.Language.m_longcode);
            Assert.Equal(VirtualGamepad.JoystickSensitivity.Low, settings.JoystickSensitivity);
            Assert.Equal(VirtualGamepad.Layout.Alternate, settings.GamepadLayout);
        }
    }
}
