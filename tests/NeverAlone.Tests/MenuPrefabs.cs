using System.Reflection;
using UnityEngine;

namespace NeverAlone.Tests
{
    // The NGUI menu prefabs that the game's scenes would hold, made with the real components and
    // their inspector values: a panel (fading in and out, its items in a grid), its button, list
    // and slider items.
    static class MenuPrefabs
    {
        public static T Panel<T>(string name, params MenuPanel.MenuOption[] options) where T : MenuPanel
        {
            GameObject go = Engine.CreatePrefab(name);
            go.AddComponent<UIWidget>().alpha = 0f;
            Fade(go);
            Label(go, "Title");
            T panel = go.AddComponent<T>();
            panel.m_menu = Child(go, "Grid").transform;
            panel.m_menu.gameObject.AddComponent<UIGrid>();
            panel.m_menuOptions = options;
            panel.m_title = name;
            panel.m_menuButtonPrefab = Button();
            panel.m_menuListPrefab = List();
            panel.m_menuSliderPrefab = Slider();
            return panel;
        }

        public static MenuPanel.MenuOption Option(MenuPanel.MenuOptionAction type, string name, MenuPanel.MenuOptionStyle style = MenuPanel.MenuOptionStyle.Button)
        {
            return new MenuPanel.MenuOption { m_type = type, m_name = name, m_nameKey = name, m_style = style };
        }

        public static MenuButton Button()
        {
            GameObject go = Engine.CreatePrefab("Button");
            go.AddComponent<UIWidget>();
            MenuButton button = go.AddComponent<MenuButton>();
            button.m_button = go.AddComponent<UIButton>();
            button.m_label = Label(go, "Label");
            return button;
        }

        // A list shows one option at a time from its grid inside a panel, with arrows either side.
        public static MenuList List()
        {
            GameObject go = Engine.CreatePrefab("List");
            go.AddComponent<UIWidget>();
            MenuList list = go.AddComponent<MenuList>();
            list.m_title = Label(go, "Title");
            GameObject view = Child(go, "View");
            view.AddComponent<UIPanel>();
            list.m_grid = Child(view, "Options").AddComponent<UIGrid>();
            list.m_selectionArrows = new[] { Label(go, "Left"), Label(go, "Right") };

            GameObject selection = Engine.CreatePrefab("Selection");
            list.m_selectionPrefab = selection.AddComponent<UIWidget>();
            selection.AddComponent<MenuListSelection>();
            Fade(selection);
            selection.AddComponent<TweenPosition>().enabled = false;
            Label(selection, "Label").gameObject.AddComponent<UILocalize>();
            return list;
        }

        public static MenuSlider Slider()
        {
            GameObject go = Engine.CreatePrefab("Slider");
            go.AddComponent<UIWidget>();
            MenuSlider slider = go.AddComponent<MenuSlider>();
            slider.m_title = Label(go, "Title");
            slider.m_title.gameObject.AddComponent<TweenColor>().enabled = false;
            slider.m_value = Label(go, "Value");
            slider.m_value.gameObject.AddComponent<TweenColor>().enabled = false;
            GameObject bar = Child(go, "Bar");
            slider.m_slider = bar.AddComponent<UISlider>();
            slider.m_slider.numberOfSteps = 11;
            slider.m_slider.value = 0.5f;
            slider.m_slider.backgroundWidget = Child(bar, "Back").AddComponent<UIWidget>();
            slider.m_slider.backgroundWidget.gameObject.AddComponent<TweenColor>().enabled = false;
            slider.m_slider.foregroundWidget = Child(bar, "Fore").AddComponent<UIWidget>();
            slider.m_slider.foregroundWidget.gameObject.AddComponent<TweenColor>().enabled = false;
            return slider;
        }

        // The keyboard as player 1's device, as a PC build's input system has it: the Android
        // port makes none, so the test adds it and its user to the session.
        public static MouseAndKeyboardInputDevice Keyboard()
        {
            InputSystemBase input = Game.Acquire<InputSystem>().InputInterface;
            return Player(new MouseAndKeyboardInputDevice("Keyboard", 0, input.Bindings));
        }

        // A pad on joystick 1 as player 1's device.
        public static InputDevice Pad()
        {
            Input.SetJoystickNames("Pad");
            return Player(new InputDevice("Pad", 1, Game.Acquire<InputSystem>().InputInterface.Bindings));
        }

        // A pad on joystick 2 as player 2's device.
        public static InputDevice SecondPad()
        {
            Input.SetJoystickNames("Pad", "Pad");
            return Player(new InputDevice("Pad", 2, Game.Acquire<InputSystem>().InputInterface.Bindings));
        }

        // Adds the device and its user to the session: the first user is player 1.
        static T Player<T>(T device) where T : InputDevice
        {
            Game.Acquire<InputSystem>().InputInterface.AddDeviceEx(device, true);
            Game.Acquire<SessionManager>().AddUser(device.ID);
            return device;
        }

        // The UIManager's black screen and tooltip, which its menus fade.
        public static UIManager Overlays()
        {
            UIManager ui = Game.AcquireComponent<UIManager>();
            ui.m_simpleBlack = Child(ui.m_root.gameObject, "Black").AddComponent<UITexture>();
            Fade(ui.m_simpleBlack.gameObject);
            GameObject tooltip = Child(ui.m_root.gameObject, "Tooltip");
            tooltip.AddComponent<UIWidget>();
            ui.m_tooltip = Fade(tooltip);
            return ui;
        }

        // Shows a panel prefab under the UIManager's NGUI root, as the menu that opens the stack.
        public static T Open<T>(T prefab) where T : MenuPanel
        {
            UIManager ui = Game.AcquireComponent<UIManager>();
            T panel = NGUITools.AddChild(ui.m_root.gameObject, prefab.gameObject).GetComponent<T>();
            panel.ResetInitShow();
            return panel;
        }

        // The tween that fades a widget in and out; NGUI prefabs keep it off until it is played.
        public static TweenAlpha Fade(GameObject go)
        {
            TweenAlpha fade = go.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.to = 1f;
            fade.duration = 0.1f;
            fade.enabled = false;
            return fade;
        }

        public static UILabel Label(GameObject parent, string name)
        {
            return Child(parent, name).AddComponent<UILabel>();
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // ---- uGUI pages ----

        // A uGUI object of the given size under its parent.
        public static GameObject Rect(GameObject parent, string name, float width, float height)
        {
            GameObject go = parent != null ? Child(parent, name) : Engine.CreatePrefab(name);
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(width, height);
            return go;
        }

        // A page prefab: a screen-sized rectangle that fades as a group.
        public static T Page<T>(string name) where T : Component
        {
            GameObject go = Rect(null, name, 1024f, 576f);
            go.AddComponent<UnityEngine.CanvasGroup>();
            return go.AddComponent<T>();
        }

        // A carousel on a page: a view one item wide whose content lays out its items in a row;
        // the carousel snaps to them itself, so the view does not pull its content back.
        public static NeverAlone.UI.PickerScrollRect Picker(GameObject page)
        {
            GameObject view = Rect(page, "Picker", 400f, 300f);
            NeverAlone.UI.PickerScrollRect picker = view.AddComponent<NeverAlone.UI.PickerScrollRect>();
            GameObject content = Rect(view, "Content", 400f, 300f);
            NeverAlone.UI.PickerLayoutGroup layout = content.AddComponent<NeverAlone.UI.PickerLayoutGroup>();
            picker.content = content.GetComponent<RectTransform>();
            picker.movementType = UnityEngine.UI.ScrollRect.MovementType.Unrestricted;
            Set(picker, "m_layoutGroup", layout);
            return picker;
        }

        // Pushes a page prefab's copy onto the UIManager's stack, under its canvas.
        public static T Push<T>(T prefab) where T : Component, MIVIRO.UI.IUIPage
        {
            UIManager ui = Game.AcquireComponent<UIManager>();
            T page = Object.Instantiate(prefab) as T;
            page.transform.SetParent(ui.m_canvasRoot, false);
            ui.m_uiStack.Push(page);
            return page;
        }

        // The network service keeps its implementation, an object kept over scene loads, in a
        // static field, where the engine's reset leaves the destroyed one: a fresh game needs a
        // fresh service.
        public static void FreshNetworkService()
        {
            typeof(NeverAlone.NetworkService).GetField("m_impl", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        // Sets a serialized field that the inspector shows but the code keeps private.
        public static void Set(object target, string field, object value)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        public static object Get(object target, string field)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Static);
                if (f != null)
                    return f.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }
}
