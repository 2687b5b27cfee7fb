using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The engine is one per process: the tests run one after another, in the same order each run.
[assembly: TestCollectionOrderer("NeverAlone.Tests.ByName", "NeverAlone.Tests")]
[assembly: TestCaseOrderer("NeverAlone.Tests.ByName", "NeverAlone.Tests")]

namespace NeverAlone.Tests
{
    // Starts the game as its host does: a fresh engine and profile folder, the host's build list,
    // the boot scene; then runs its frames.
    static class Boot
    {
        public const float Dt = 0.02f;

        public static void Start()
        {
            Start(NewDataFolder());
        }

        // Starts the game on that profile folder (a second start on the same folder is the
        // player's next run); setup may first set the platform or add resources.
        public static void Start(string data, System.Action setup = null)
        {
            Reset();
            NeverAlone.Host.Scenes.Register(data);
            if (setup != null)
                setup();
            Engine.LoadScene(0);
        }

        // A fresh engine, and none of the last game's static state: as a new run of the program.
        public static void Reset()
        {
            Engine.Reset();
            Engine.EchoLog = false;
            // The game's NGUI menus keep their stack in a static field: a new game starts with none.
            MenuPanel.ClearMenuStack();
            // Nor the touch presses that its static list still holds from the last game's frames.
            System.Reflection.FieldInfo pressed = typeof(NeverAlone.Mobile.VirtualInput).GetField("m_pressAndReleaseButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            pressed.SetValue(null, System.Activator.CreateInstance(pressed.FieldType, 16));
        }

        public static string NewDataFolder()
        {
            return Path.Combine(Path.GetTempPath(), "neveralone-test-" + System.Guid.NewGuid().ToString("N"));
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; ++i)
                Engine.Step(Dt);
        }
    }

    public class ByName : ITestCollectionOrderer, ITestCaseOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
        }

        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : ITestCase
        {
            return cases.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
        }
    }
}
