/*
 * Covers three pieces of plumbing: the game events fired when the gamestate changes, the system
 * notifier's broadcast to its receivers, and the timers that count game, real and fixed time.
 * Test-local receivers record, as text, each notification they get. Each test boots the game, runs
 * a few frames, subscribes, and then compares the exact sequence that was heard. The last test
 * also checks that a pad plugged in while paused is noticed on real time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class EventTests
    {
        /// <summary>
        /// Writes each notification as its name, then the notification and sub-notification numbers
        /// joined by a dot. The shared log shows the order in which receivers were called.
        /// </summary>
        class Receiver : ISystemNotifyReceiver
        {
            readonly List<string> m_log;
            readonly string m_name;

            public Receiver(List<string> log, string name)
            {
                m_log = log;
                m_name = name;
            }

            public void OnSystemNotification(uint notification, uint subnotification, EventArgs args)
            {
                m_log.Add(m_name + " " + notification + "." + subnotification);
            }
        }

        [Fact]
        public void APauseReachesTheEventsSubscribersAndNothingWithoutAGamestateManager()
        {
            Boot.Start();
            Boot.Frames(1);
            var heard = new List<string>();
            OnGameEventFn any = (e, src, a) => heard.Add("any " + e);
            OnGameEventFn pause = (e, src, a) => heard.Add("pause " + src.name);
            // Subscribed with no event, so it hears every event. The second subscription hears
            // only GamePause.
            GameEventManager.Instance.Subscribe(any);
            GameEventManager.Instance.Subscribe(pause, GameEvent.GamePause);

            GamestateManager.Instance.SetPaused(true);
            // One SetPaused fires GamestateChange before GamePause. The pause-only handler sees
            // the gamestate manager's object as the source.
            Assert.Equal(new[] { "any GamestateChange", "any GamePause", "pause " + GamestateManager.Instance.name }, heard);

            heard.Clear();
            GameEventManager.Instance.Unsubscribe(pause, GameEvent.GamePause);
            GamestateManager.Instance.SetPaused(false);
            GamestateManager.Instance.SetPaused(true);
            // Pausing again still fires events, but the removed handler gets none of them.
            Assert.DoesNotContain(heard, h => h.StartsWith("pause"));

            heard.Clear();
            UnityEngine.Object.Destroy(GamestateManager.Instance.gameObject);
            // Unity's Destroy takes effect at the end of the frame, so a step is needed before the
            // manager is really gone.
            Engine.Step(Boot.Dt);
            GameEventManager.Instance.FireEvent(GameEvent.GamePause);
            Assert.Empty(heard);
        }

        [Fact]
        public void SystemNotifierTellsItsReceiversNewestFirstAndTheInputSystemDropsARemovedUsersDevice()
        {
            Boot.Start();
            Boot.Frames(2);
            // Space skips the logos, so the pad pressed next is picked up as a device.
            Input.PressKey(KeyCode.Space);
            Boot.Frames(2);
            Input.SetJoystickNames("Pad");
            Input.PressKey(KeyCode.Joystick1Button0);
            Engine.Step(Boot.Dt);
            Assert.Equal(1, InputSystem.GetDeviceCount());

            var log = new List<string>();
            var first = new Receiver(log, "first");
            SystemNotifier.Instance.Subscribe(first);
            SystemNotifier.Instance.Subscribe(new Receiver(log, "second"));
            // Removing the users sends two notifications. Each goes to the newest receiver first,
            // then the older one.
            Game.Acquire<SessionManager>().RemoveAllUsers();
            Assert.Equal(new[] { "second 1.0", "first 1.0", "second 2.0", "first 2.0" }, log);
            // The removed user's pad goes with it, so no device is left.
            Assert.Equal(0, InputSystem.GetDeviceCount());

            log.Clear();
            SystemNotifier.Instance.Unsubscribe(first);
            SystemNotifier.Instance.Notify(SystemConstants.InputSettingsChanged);
            // Only the receiver still subscribed logs. The sub-notification defaults to 0.
            Assert.Equal(new[] { "second 23.0" }, log);
        }

        [Fact]
        public void TimersMeasureGameRealAndFixedTimeAndPadsAreCountedOnRealTime()
        {
            Boot.Start();
            Boot.Frames(1);
            Timer game = new Timer();
            TimerReal real = new TimerReal();
            TimerFixed fixedTimer = new TimerFixed();
            game.StartTiming();
            real.StartTiming();
            fixedTimer.StartTiming();
            Assert.False(InputSystem.IsGamepadConnected());

            // Ten steps of 0.05 give 0.5 seconds on all three timers.
            Engine.Run(0.5f, 0.05f);
            Assert.Equal(0.5f, game.GetElapsed(), 3);
            Assert.Equal(0.5f, real.GetElapsed(), 3);
            Assert.Equal(0.5f, fixedTimer.GetElapsed(), 3);
            Engine.Step(0.03f);
            // After the 0.03 step the fixed timer reads 0.52. The game timer shows 0.53 below,
            // because its time stands still from here on.
            Assert.Equal(0.52f, fixedTimer.GetElapsed(), 3);

            // Paused, game and fixed time stand still; the pad plugged in shows after a second of
            // real time.
            GamestateManager.Instance.SetPaused(true);
            Input.SetJoystickNames("Pad");
            Engine.Run(0.25f, 0.05f);
            // A quarter second after the pad is named it is not yet seen; it shows up after the
            // second quarter.
            Assert.False(InputSystem.IsGamepadConnected());
            Engine.Run(0.25f, 0.05f);
            Assert.Equal(0.53f, game.GetElapsed(), 3);
            Assert.Equal(0.52f, fixedTimer.GetElapsed(), 3);
            // Real time keeps counting through the pause: 0.53 + 0.5 = 1.03.
            Assert.Equal(1.03f, real.GetElapsed(), 3);
            Assert.True(real.HasElapsed(1f));
            Assert.True(InputSystem.IsGamepadConnected());

            game.Pause();
            GamestateManager.Instance.SetPaused(false);
            Engine.Run(1f, 0.05f);
            // The timer's own Pause holds it at 0.53 even though the game is running.
            Assert.Equal(0.53f, game.GetElapsed(), 3);
            game.Resume();
            Engine.Run(0.1f, 0.05f);
            // After Resume only the 0.1 seconds that follow are added: 0.53 + 0.1 = 0.63.
            Assert.Equal(0.63f, game.GetElapsed(), 3);
        }
    }
}
