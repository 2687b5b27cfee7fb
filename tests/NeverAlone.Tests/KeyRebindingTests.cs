/*
 * Tests the key bindings panel reached from a settings panel. Each row takes the next keyboard key
 * pressed, Default puts the bindings back, and Back asks whether to keep the changes. The tests
 * move the focus with UI_DOWN and UI_UP, rebind the Jump row, and check both the label shown and
 * the keyboard device's primary key for Jump. They then check whether keybindings.dat was written:
 * Yes writes it and keeps the new key, while No restores the old binding and writes nothing.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class KeyRebindingTests
    {
        static void Press(string button, int frames = 1)
        {
            Input.PressButton(button);
            Boot.Frames(frames + 1);
        }

        static void PressKey(KeyCode key, int frames = 1)
        {
            Input.PressKey(key);
            Boot.Frames(frames + 1);
        }

        /// <summary>
        /// Row order matters: Jump is index 4, reached from the top by four downs. The options
        /// array puts Default at index 9 and Back at 10, after these nine rows.
        /// </summary>
        static readonly string[] Rows = { "Up", "Down", "Left", "Right", "Jump", "Brace", "Interact", "Switch", "Insight" };

        // The key bindings panel, opened from the settings: a row a bindable action, Default, and
        // Back, which asks to save unsaved changes (Yes applies, No discards).
        static MenuPanel OpenKeyBindings()
        {
            MenuPanel.MenuOption[] options = new MenuPanel.MenuOption[Rows.Length + 2];
            for (int i = 0; i < Rows.Length; ++i)
            {
                options[i] = Option(MenuPanel.MenuOptionAction.RebindKey, Rows[i], MenuPanel.MenuOptionStyle.List);
                options[i].m_listType = MenuList.MenuListAction.KeyBinding;
            }
            options[Rows.Length] = Option(MenuPanel.MenuOptionAction.ResetToDefault, "Default");
            // Back carries a confirm prefab with Yes first and No second, so Enter straight away
            // picks Yes, and one UI_DOWN then Enter picks No.
            MenuPanel.MenuOption back = options[Rows.Length + 1] = Option(MenuPanel.MenuOptionAction.PopMenu, "UI.Back");
            back.m_confirmPrefab = Panel<MenuPanelRuntimeSetup>("Confirm",
                Option(MenuPanel.MenuOptionAction.Ok, "UI.Yes"), Option(MenuPanel.MenuOptionAction.PopMenu, "UI.No")).gameObject;
            back.m_confirmText = "UI.Back";

            MenuPanelRuntimeSetup panel = Panel<MenuPanelRuntimeSetup>("KeyBindings", options);
            // KeyBindingsMenu is given its own panel as m_keyBindingsMenu.
            panel.gameObject.AddComponent<KeyBindingsMenu>().m_keyBindingsMenu = panel;
            MenuPanel.MenuOption push = Option(MenuPanel.MenuOptionAction.PushMenu, "UI.KeyBindings");
            push.m_pushMenu = panel;
            GamestateManager.Instance.SetPaused(true);
            Open(Panel<MenuPanelRuntimeSetup>("Settings", push));
            Boot.Frames(10);
            Press("UI_ENTER", 10);
            // After Enter pushes the panel, the open one is found from the UIManager root through
            // its KeyBindingsMenu.
            return Game.AcquireComponent<UIManager>().m_root.GetComponentInChildren<KeyBindingsMenu>().GetComponent<MenuPanel>();
        }

        static string KeyShown(MenuPanel panel, int row)
        {
            // The key shown for a row is the label of its MenuList's first selection option, such
            // as SPACE for Jump.
            return panel.GetMenuOption<MenuList>(row).m_selectionOptions[0].m_label.text;
        }

        // Enter on a row asks for a key; it is taken once the dialog's input delay is over.
        static void Rebind(KeyCode key)
        {
            // Enter on the focused row opens the key prompt, which counts as ErrorHandler showing.
            Press("UI_ENTER");
            Assert.True(ErrorHandler.IsShowing);
            Boot.Frames(15);
            PressKey(key, 10);
        }

        static void Down(int times)
        {
            for (int i = 0; i < times; ++i)
                Press("UI_DOWN");
        }

        [Fact]
        public void ARowTakesThePressedKeyDefaultPutsTheScriptsBackAndYesOnLeavingSavesThem()
        {
            Boot.Start();
            Boot.Frames(2);
            MouseAndKeyboardInputDevice keyboard = Keyboard();
            MenuPanel panel = OpenKeyBindings();
            Assert.Equal("SPACE", KeyShown(panel, 4));

            // Four downs from row 0 reach Jump at row 4.
            Down(4);
            Rebind(KeyCode.J);
            Assert.False(ErrorHandler.IsShowing);
            Assert.Equal("J", KeyShown(panel, 4));
            Assert.Equal(KeyCode.J, keyboard.FindPrimaryKeyCode(InputAction.Action.Jump));

            // Five more downs reach Default at row 9, and Enter on it puts Jump back to SPACE.
            Down(5);
            Press("UI_ENTER", 2);
            Assert.Equal("SPACE", KeyShown(panel, 4));

            // Five ups return the focus to Jump.
            Press("UI_UP"); Press("UI_UP"); Press("UI_UP"); Press("UI_UP"); Press("UI_UP");
            Rebind(KeyCode.K);
            string saved = Path.Combine(Application.persistentDataPath, "keybindings.dat");
            // CANCEL triggers Back's prompt, and nothing is saved before it is answered.
            Press("CANCEL", 10);
            Assert.False(File.Exists(saved));
            // Enter on Yes saves and closes the panel. The file records the binding as "bind K
            // Jump".
            Press("UI_ENTER", 10);
            Assert.True(panel == null);
            Assert.Contains("bind K Jump", File.ReadAllText(saved));
            Assert.Equal(KeyCode.K, keyboard.FindPrimaryKeyCode(InputAction.Action.Jump));
        }

        [Fact]
        public void TheRightMouseButtonIsNotTakenAndNoOnLeavingPutsTheBindingsBack()
        {
            Boot.Start();
            Boot.Frames(2);
            MouseAndKeyboardInputDevice keyboard = Keyboard();
            MenuPanel panel = OpenKeyBindings();
            Down(4);

            // Only keyboard keys are taken: the prompt waits on after a mouse button.
            Rebind(KeyCode.Mouse1);
            // The prompt still showing and Jump still on Space mean the mouse press was ignored.
            Assert.True(ErrorHandler.IsShowing);
            Assert.Equal(KeyCode.Space, keyboard.FindPrimaryKeyCode(InputAction.Action.Jump));
            PressKey(KeyCode.K, 10);
            Assert.Equal(KeyCode.K, keyboard.FindPrimaryKeyCode(InputAction.Action.Jump));
            Press("CANCEL", 10);
            // Down moves to No in the prompt. Choosing it pops the panel and puts Space back
            // without writing the file.
            Press("UI_DOWN");
            Press("UI_ENTER", 10);
            Assert.True(panel == null);
            Assert.Equal(KeyCode.Space, keyboard.FindPrimaryKeyCode(InputAction.Action.Jump));
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "keybindings.dat")));
        }
    }
}
