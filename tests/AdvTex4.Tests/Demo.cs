/*
 * Boots a demo scene the way its host does and gives tests lookups into it. Test parallelization
 * is off because Engine's state is static and shared between tests, and Start resets it before
 * anything else.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdvTex4.Tests
{
    // Starts the demo as its host does, in the scene asked for.
    static class Demo
    {
        public static void Start(string scene)
        {
            Engine.Reset();
            Engine.EchoLog = false;
            AdvTex4.Host.Scenes.Register();
            Engine.LoadScene(scene);
        }

        public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        public static bool Drawn(string kind, string text)
        {
            // EndsWith lets a caller pass only the tail of a caption.
            return GUI.Controls.Any(c => c.Kind == kind && c.Text.EndsWith(text));
        }
    }
}
