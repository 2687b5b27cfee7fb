/*
 * Checks the ChoiceGUI menu: its title label, its three buttons and its two windows, and that
 * clicking a demo's button loads that scene and removes the menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace AdvTex4.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuDrawsItsButtonsAndWindowsAndLoadsTheChosenScene()
        {
            Demo.Start("ChoiceGUI");
            Engine.Step(0.02f);

            Assert.True(Demo.Drawn("Label", "Advanced Texturing Demo"));
            Assert.Equal(3, GUI.Controls.Count(c => c.Kind == "Button"));
            Assert.True(Demo.Drawn("Window", "How to use"));
            Assert.True(Demo.Drawn("Window", "About this demo"));

            // The click takes effect on the next step, so the loaded scene is checked after it.
            GUI.Click("Run Externally Generated Terrain Demo");
            Engine.Step(0.02f);
            Assert.Equal("ExternallyGeneratedTerrain", Application.loadedLevelName);
            Assert.Null(Demo.Find<ChoiceGUI>());
        }
    }
}
