/*
 * Drives the game's quality, build-filter, framerate and debug-display code through the test
 * engine, then checks what each one leaves in the scene, in the render settings and in the static
 * quality state. Most tests boot or reset the engine first. They then step it with fixed frame
 * times through Engine.Step or Boot.Frames, and those step sizes set the framerates the monitor
 * measures. A Listener subscribed to SystemNotifier collects what the framerate monitor announces.
 * StartOn gives each screen-size case a fresh engine and its own scene folder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NeverAlone.Mobile;
using Xunit;

namespace NeverAlone.Tests
{
    public class QualityTests
    {
        // Hears the system notifications, as the UIManager does.
        class Listener : ISystemNotifyReceiver
        {
            /// <summary>
            /// Every notification id received, in order of arrival, whatever its arguments.
            /// </summary>
            public readonly List<uint> Heard = new List<uint>();
            /// <summary>
            /// Only the arguments that are InadequateFramerateArgs, so a test can read the reported
            /// rate and whether it came from the title.
            /// </summary>
            public readonly List<InadequateFramerateArgs> Framerates = new List<InadequateFramerateArgs>();

            public void OnSystemNotification(uint notification, uint subnotification, System.EventArgs args)
            {
                Heard.Add(notification);
                if (args is InadequateFramerateArgs)
                    Framerates.Add((InadequateFramerateArgs)args);
            }
        }

        // The game started on a device with that screen.
        static void StartOn(int width, int height)
        {
            // Reset comes first so statics from an earlier start, such as the screen and the
            // quality modes, do not leak into the assertions that follow.
            Engine.Reset();
            Engine.EchoLog = false;
            Screen.SetResolution(width, height, true);
            // Each call registers a new folder under the temp path, named with a 32-digit hex
            // Guid, so repeated starts never share scene data.
            NeverAlone.Host.Scenes.Register(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "neveralone-test-" + System.Guid.NewGuid().ToString("N")));
            Engine.LoadScene(0);
        }

        [Fact]
        public void AtTheStartTheQualityManagerSetsTheModesAndSizesTheScreenAndALevelTakesTheHighQualityVersions()
        {
            // The test expects 3200 x 2000 to come out at 1024 x 640, a factor of 0.32 on both
            // sides that keeps the 16:10 aspect.
            StartOn(3200, 2000);
            Boot.Frames(1);
            Assert.Equal(new Vector2(1024f, 640f), new Vector2(Screen.width, Screen.height));
            Assert.Equal(new Vector2(1024f, 640f), Game.Acquire<QualityManager>().renderScreenSize);
            Assert.Equal(QualityManager.QualityLevel.BEAUTIFUL, QualityManager.qualityLevel);
            Assert.False(QualityManager.forceFogDisabled);
            Assert.Equal(OptimizeCameras.VignetteMode.GEOMETRY, OptimizeCameras.vignetteMode);
            Assert.Equal(OptimizeCameras.DepthMode.SOFT_FOG, OptimizeCameras.depthMode);
            Assert.Equal(NeverAlone.ColorCorrectionCamera.Mode.LinearToGamma, NeverAlone.ColorCorrectionCamera.mode);
            // The UIManager and the touch pad came from the device's resources.
            Assert.NotNull(Game.AcquireComponent<UIManager>());
            Assert.NotNull(Object.FindObjectOfType<VirtualGamepad>());

            // A tall screen is halved.
            StartOn(1000, 1900);
            Boot.Frames(1);
            // A 1000 x 1900 screen is expected at exactly half on each side, 500 x 950.
            Assert.Equal(new Vector2(500f, 950f), new Vector2(Screen.width, Screen.height));

            // The level's multiplexed objects: the high quality one stays.
            Transform zone = ZoneManager.Instance.ActiveZoneObject.transform;
            OptimizeByMultiplexing multiplexer = new GameObject("Water").AddComponent<OptimizeByMultiplexing>();
            multiplexer.transform.SetParent(zone, false);
            multiplexer.m_lowQuality = new[] { new GameObject("Flat") };
            multiplexer.m_midQuality = new[] { new GameObject("Waves") };
            multiplexer.m_highQuality = new[] { new GameObject("Reflective") };
            // Each tier holds one fresh object. Even with fog forced off, only the high tier's
            // object is expected to stay active, matching the BEAUTIFUL level found at start.
            QualityManager.ForceFogDisabled(true);
            Assert.Equal(new[] { false, false, true }, new[] { multiplexer.m_lowQuality[0], multiplexer.m_midQuality[0], multiplexer.m_highQuality[0] }.Select(o => o.activeSelf));

            // Its render settings.
            GameObject settings = new GameObject("RenderSettings");
            // The object is deactivated before the component is added, so Unity defers the
            // component's Awake and OnEnable until it is reactivated. By then the fog and light
            // fields are filled in; on an active object those calls would run on the default
            // values.
            settings.SetActive(false);
            RenderSettingsSetup setup = settings.AddComponent<RenderSettingsSetup>();
            setup.m_fog = true;
            setup.m_fogColor = Color.grey;
            setup.m_fogMode = FogMode.Linear;
            setup.m_linearFogStart = 5f;
            setup.m_linearFogEnd = 80f;
            setup.m_ambientLight = Color.blue;
            settings.SetActive(true);
            Assert.True(RenderSettings.fog);
            Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
            Assert.Equal(80f, RenderSettings.fogEndDistance);
            Assert.Equal(Color.blue, RenderSettings.ambientLight);
        }

        [Fact]
        public void DemoAndReleaseObjectsGoByTheBuild()
        {
            // With the default build, demo objects are expected to be destroyed, full-game objects
            // kept and release-disabled objects deactivated.
            Boot.Start();
            Boot.Frames(1);
            GameObject demo = new GameObject("DemoSign");
            demo.AddComponent<DemoObject>();
            GameObject full = new GameObject("FullGameOnly");
            full.AddComponent<NonDemoObject>();
            GameObject debug = new GameObject("DebugOnly");
            debug.AddComponent<DisableOnRelease>();
            // One frame lets the new components run their start-up before the checks.
            Boot.Frames(1);
            // Comparing with null uses Unity's overloaded equality, so a destroyed object reads as
            // null even though the variable still holds a reference.
            Assert.True(demo == null);
            Assert.True(full != null);
            Assert.False(debug.activeSelf);

            // The command is only queued, so the next frame is what applies demo mode. The same
            // two objects are then made again so the filter runs under the new mode, and the
            // results reverse.
            Game.Acquire<DebugConsole>().QueueCommand("demomode 1");
            Boot.Frames(1);
            demo = new GameObject("DemoSign");
            demo.AddComponent<DemoObject>();
            full = new GameObject("FullGameOnly");
            full.AddComponent<NonDemoObject>();
            Boot.Frames(1);
            Assert.True(demo != null);
            Assert.True(full == null);
        }

        [Fact]
        public void TheFramerateMonitorHandsOnSpikesAndALowFramerateInALevel()
        {
            Pages.ToTitle();
            Listener listener = new Listener();
            SystemNotifier.Instance.Subscribe(listener);

            // More than a hundred spikes within ten seconds: four quick frames, then a slow one.
            for (int spike = 0; spike < 101; ++spike)
            {
                // Each spike is four 10 ms frames and one 40 ms frame, 80 ms in all, so 101 spikes
                // span 8.08 seconds: more than a hundred spikes inside ten seconds.
                for (int i = 0; i < 4; ++i)
                    Engine.Step(0.01f);
                Engine.Step(0.04f);
            }
            Assert.Contains((uint)SystemNotification.INADEQUATE_PERFORMANCE, listener.Heard);
            // Besides the notification, the title page's UI is expected to show its performance
            // warning.
            Assert.True(Pages.UI.PerformanceWarning);

            // In a chapter's zone, ten seconds at 20 frames a second.
            ZoneManager.Instance.ActiveZone = 2;
            // At 0.05 s a step, 190 steps are 9.5 seconds, short of ten seconds, so no
            // low-framerate report is expected yet.
            for (int i = 0; i < 190; ++i)
                Engine.Step(0.05f);
            Assert.Empty(listener.Framerates);
            // Twenty more steps pass ten seconds, and exactly one report is expected. It should
            // have m_title false, because zone 2 is a chapter's, and a rate of 20, which is 1 /
            // 0.05, to one decimal place.
            for (int i = 0; i < 20; ++i)
                Engine.Step(0.05f);
            InadequateFramerateArgs low = Assert.Single(listener.Framerates);
            Assert.False(low.m_title);
            Assert.Equal(20f, low.m_rate, 1);
        }

        [Fact]
        public void TheFramerateModulatorStallsItsFramesAndTheDisplayAndMemoryToolsDraw()
        {
            Pages.ToTitle();
            GameObject go = new GameObject("Modulator");
            // The curve is flat at 1 from 0 to 1, the insertion frequency is 1 and the maximum
            // delay 0.01 s, each set by field name inside Engine.Build.
            Engine.Build(() =>
            {
                FrameRateModulator modulator = go.AddComponent<FrameRateModulator>();
                MenuPrefabs.Set(modulator, "m_framerateCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
                MenuPrefabs.Set(modulator, "m_insertionFrequency", 1);
                MenuPrefabs.Set(modulator, "m_maxDelay", 0.01f);
            });
            // The first step lets the modulator start; only the second step is timed.
            Engine.Step(Boot.Dt);
            PerfCounter counter = new PerfCounter();
            counter.Start();
            Engine.Step(Boot.Dt);
            counter.Stop();
            // 0.01 s is 10000 microseconds, so the timed frame must stall for at least the maximum
            // delay and for at most one second.
            Assert.InRange(counter.MicrosecondsElapsed, 10000, 1000000);
            Object.Destroy(go);

            // The resolutions seen, the current one last.
            new GameObject("DisplayInfo").AddComponent<DisplayInfo>();
            Engine.Step(Boot.Dt);
            Screen.SetResolution(800, 600, true);
            Engine.Step(Boot.Dt);
            // One step before and one after SetResolution give three labels: 1024 x 576 first,
            // then 800 x 600 twice.
            Assert.Equal(new[] { "(1024 x 576)", "(800 x 600)", "(800 x 600)" }, GUI.Controls.Select(c => c.Text));

            // The memory tools: a kill of the girl, and the game's speed from the slider.
            PlayerManager.RegisterPlayer(ActorType.Girl, new GameObject("Girl"));
            QuickUtils tools = new GameObject("QuickUtils").AddComponent<QuickUtils>();
            GUI.Click("Kill Them!");
            // Two steps after the click; one kill loop is expected to be counted and the Mono
            // memory line drawn.
            Engine.Step(Boot.Dt);
            Engine.Step(Boot.Dt);
            Assert.Contains(GUI.Controls, c => c.Text == "Kill Loops: 1");
            Assert.Contains(GUI.Controls, c => c.Text.StartsWith("Mono Used: "));
            // Setting the slider's field directly and stepping once is expected to carry it into
            // Time.timeScale.
            tools.m_timescale = 0.5f;
            Engine.Step(Boot.Dt);
            Assert.Equal(0.5f, Time.timeScale);
        }
    }
}
