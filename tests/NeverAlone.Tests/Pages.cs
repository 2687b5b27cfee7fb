using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using MIVIRO.UI;

namespace NeverAlone.Tests
{
    // What the page tests share: a pad for player 1 (its keyboard keys: Space Jump, LeftShift
    // Special, E Interact, Q Toggle; its buttons 4 and 5 the previous and next tabs, 7 Pause),
    // the game started to its title, and the page prefabs that the UIManager prefab holds.
    static class Pages
    {
        // The pad connected as the host's --pad has it; its first button press makes it player
        // 1's device through the game's own polling.
        public static InputDevice Pad()
        {
            Input.SetJoystickNames("Pad");
            Press(KeyCode.Joystick1Button0);
            return InputSystem.MasterInputDevice;
        }

        public const KeyCode Pause = KeyCode.Joystick1Button7;

        // The game from its start to the title page, the logos skipped with a key, and the pad
        // connected there.
        public static TitleMenuUIPage ToTitle()
        {
            Boot.Start();
            Boot.Frames(10);
            Press(KeyCode.Space);
            Boot.Frames(60);
            Pad();
            return (TitleMenuUIPage)Game.AcquireComponent<UIManager>().m_uiStack.Peek();
        }

        // The key down for a frame, then up for one.
        public static void Press(KeyCode key)
        {
            Input.PressKey(key);
            Engine.Step(Boot.Dt);
            Engine.Step(Boot.Dt);
        }

        public static UIManager UI { get { return Game.AcquireComponent<UIManager>(); } }
        public static IUIPage Top { get { return UI.m_uiStack.Peek(); } }

        // A uGUI page prefab, faded out as the pages are made.
        public static T Page<T>(string name) where T : MenuUIPage
        {
            GameObject go = Engine.CreatePrefab(name);
            go.AddComponent<CanvasGroup>().alpha = 0f;
            return go.AddComponent<T>();
        }

        // A picker: a scroll rect 100 units square whose content a picker layout group lays out
        // along the axis; its items are added with Item.
        public static PickerScrollRect Picker(GameObject parent, string name, RectTransform.Axis axis)
        {
            GameObject go = MenuPrefabs.Child(parent, name);
            go.AddComponent<RectTransform>();
            PickerScrollRect picker = go.AddComponent<PickerScrollRect>();
            GameObject content = MenuPrefabs.Child(go, "Content");
            content.AddComponent<RectTransform>();
            PickerLayoutGroup layout = content.AddComponent<PickerLayoutGroup>();
            MenuPrefabs.Set(layout, "m_axis", axis);
            picker.content = (RectTransform)content.transform;
            picker.horizontal = axis == RectTransform.Axis.Horizontal;
            picker.vertical = !picker.horizontal;
            picker.movementType = ScrollRect.MovementType.Unrestricted;
            MenuPrefabs.Set(picker, "m_layoutGroup", layout);
            return picker;
        }

        // An item of the picker, 100 units square, with an image that takes the pointer.
        public static T Item<T>(PickerScrollRect picker, string name) where T : PickerItemBehavior
        {
            GameObject go = MenuPrefabs.Child(picker.content.gameObject, name);
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            return go.AddComponent<T>();
        }
    }
}
