using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class MenuPanelTests
    {
        static void Press(string button, int frames = 1)
        {
            Input.PressButton(button);
            Boot.Frames(frames);
        }

        [Fact]
        public void TheMenuStackMovesTheSelectionPushesAndPopsPanelsAndChangesTheItemsValues()
        {
            Boot.Start();
            Boot.Frames(2);
            MenuPanel.ClearMenuStack();
            var options = Panel<MenuPanelRuntimeSetup>("Options",
                Option(MenuPanel.MenuOptionAction.Nothing, "UI.Volume", MenuPanel.MenuOptionStyle.Slider),
                Option(MenuPanel.MenuOptionAction.Nothing, "UI.Subtitles", MenuPanel.MenuOptionStyle.List),
                Option(MenuPanel.MenuOptionAction.PopMenu, "UI.Back"));
            options.m_menuOptions[1].m_listType = MenuList.MenuListAction.OnOff;
            var pushOptions = Option(MenuPanel.MenuOptionAction.PushMenu, "UI.Options");
            pushOptions.m_pushMenu = options;
            var main = Panel<MenuPanelRuntimeSetup>("Pause", Option(MenuPanel.MenuOptionAction.Resume, "UI.ResumeGame"), pushOptions);

            GamestateManager gsm = GamestateManager.Instance;
            gsm.SetPaused(true);
            MenuPanel pause = Open(main);
            Boot.Frames(10);
            Assert.True(2 == pause.m_menu.childCount, string.Join("\n", Engine.Log));

            Press("UI_DOWN");
            Assert.Equal(1, pause.GetSelectedButtonIndex());
            Press("UI_ENTER", 10);
            Assert.False(pause.gameObject.activeSelf);
            UIManager ui = Game.AcquireComponent<UIManager>();
            MenuPanel sub = ui.m_root.GetComponentInChildren<MenuPanelRuntimeSetup>();
            Assert.Equal("Options", sub.m_title);
            MenuSlider slider = sub.GetMenuOption<MenuSlider>(0);
            Press("UI_RIGHT");
            Assert.Equal(0.6f, slider.m_slider.value, 3);
            Assert.Equal("60%", slider.m_value.text);
            Press("UI_DOWN");
            MenuList list = sub.GetMenuOption<MenuList>(1);
            Press("UI_RIGHT");
            Assert.Equal(1, list.m_index);
            Press("UI_DOWN");
            Press("UI_ENTER", 10);
            Assert.True(sub == null);
            Assert.True(pause.gameObject.activeSelf);
            Assert.True(gsm.IsGamePaused());

            Press("UI_UP");
            Press("UI_ENTER", 10);
            Assert.False(gsm.IsGamePaused());
            Assert.True(pause == null);
        }
    }
}
