using System.Reflection;
using UnityEngine;
using NeverAlone.UI;
using MIVIRO.UI;
using Xunit;

namespace NeverAlone.Tests
{
    // What the page tests share: a pad for player 1 (its keyboard keys: Space Jump, LeftShift
    // Special, E Interact, Q Toggle; its buttons 4 and 5 the previous and next tabs, 7 Pause),
    // the game started to its title, and the page prefabs that the UIManager prefab holds.
    static class Pages
    {
        public static InputDevice Pad()
        {
            Input.SetJoystickNames("Pad");
            InputSystemBase input = Game.Acquire<InputSystem>().InputInterface;
            InputDevice pad = new InputDevice("Pad", 1, input.Bindings);
            pad.MapDeviceByKeyCode(KeyCode.Joystick1Button0);
            input.AddDeviceEx(pad, false);
            Game.Acquire<SessionManager>().AddUser(pad.ID);
            return pad;
        }

        public const KeyCode Pause = KeyCode.Joystick1Button7;

        // The game from its start to the title page, the logos skipped with the pad's Jump.
        public static TitleMenuUIPage ToTitle()
        {
            Boot.Start();
            Boot.Frames(10);
            Pad();
            Press(KeyCode.Space);
            Boot.Frames(60);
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

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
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
            throw new System.MissingFieldException(field);
        }

        // The quit popup: a confirm/deny page.
        public static ConfirmDenyUIPage ConfirmDeny(string name)
        {
            return Page<ConfirmDenyUIPage>(name);
        }
    }

    public class TitleTests
    {
        [Fact]
        public void PlayWithNoSaveShowsTheMessageAndItsDismissalStartsANewGameInSceneThirteen()
        {
            TitleMenuUIPage title = Pages.ToTitle();
            Assert.True(title.Active);

            Pages.Press(KeyCode.Space);
            MessageUIPage message = Assert.IsType<MessageUIPage>(Pages.Top);
            Assert.False(title.Active);
            Assert.False(ZoneManager.Instance.IsLoadingScene);

            Pages.Press(KeyCode.Space);
            Assert.False(message.Active);
            Assert.IsType<LoadingUIPage>(Pages.Top);
            Assert.Equal(13, ZoneManager.Instance.UpcomingScene);
        }

        [Fact]
        public void PlayResumesSlotOneButNotASaveInThePrologue()
        {
            TitleMenuUIPage title = Pages.ToTitle();
            GamestateSerializer save = Game.AcquireComponent<SaveLoadManager>().GetSerializer();
            save.Save("SAVESLOT_INDEX_1", 1);
            save.Save("ZONE_ID_1", 1756512083);
            Pages.Press(KeyCode.Space);
            Assert.IsType<MessageUIPage>(Pages.Top);
            Assert.False(ZoneManager.Instance.IsLoadingScene);
            Pages.UI.m_uiStack.Pop();

            // Chapter 2's zone: its scene, 14, loads with no message.
            save.Save("ZONE_ID_1", 2);
            Pages.Press(KeyCode.Space);
            Assert.IsType<LoadingUIPage>(Pages.Top);
            Assert.Equal(14, ZoneManager.Instance.UpcomingScene);
        }
    }
}
