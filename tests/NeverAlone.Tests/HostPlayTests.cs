using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    // The game played through the host's own options, as the README's runs do: with a controller
    // and by touch.
    public class HostPlayTests
    {
        // Runs the host with those options on a fresh profile; what it printed.
        static string Host(string options)
        {
            Boot.Reset();
            TextWriter stdout = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Assert.Equal(0, NeverAlone.Host.Program.Main(("--data " + Boot.NewDataFolder() + " " + options).Split(' ')));
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return printed.ToString();
        }

        // Chapter 1, and nothing left of the loading screen and page, which its zone's being
        // ready takes down.
        static void InChapterOne(string printed)
        {
            Assert.Contains("For the best experience", printed);
            Assert.Matches(@"\n-- frame \d+ \(Chapter1\)\n$", printed);
            Assert.Equal(13, Application.loadedLevel);
        }

        [Fact]
        public void AControllersAOnTheTitleTheMessageAndTheLoadingPagePlaysChapterOne()
        {
            // A skips the logos; its first press on the title makes the pad the player's.
            InChapterOne(Host("--frames 500 --pad Pad --press Joystick1Button0@40 --press Joystick1Button0@120 --press Joystick1Button0@150 --press Joystick1Button0@250 --press Joystick1Button0@350"));
        }

        [Fact]
        public void TapsOnTheButtonsOfTheTitleTheMessageAndTheLoadingPagePlayChapterOne()
        {
            InChapterOne(Host("--frames 500 --touch 512,288@40 --touch 512,288@150 --touch 512,288@250 --touch 512,288@350"));
        }

        [Fact]
        public void ATapOnTheTitleWhereNoButtonIsDoesNothing()
        {
            // The first makes the touch pad the player's device, the second is its Jump.
            Assert.EndsWith("(Boot)\n  Text \"Play\"\n", Host("--frames 250 --touch 512,288@40 --touch 100,100@150 --touch 100,100@200"));
        }

        [Fact]
        public void ATapSkipsTheLogos()
        {
            Assert.EndsWith("\n-- frame 41 (Boot)\n", Host("--frames 60 --touch 512,288@40"));
        }
    }
}
