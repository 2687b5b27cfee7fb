using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
            Engine.Reset();
            Engine.EchoLog = false;
            // The game's NGUI menus keep their stack in a static field: a new game starts with none.
            MenuPanel.ClearMenuStack();
            NeverAlone.Host.Scenes.Register(data);
            if (setup != null)
                setup();
            Engine.LoadScene(0);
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
}
