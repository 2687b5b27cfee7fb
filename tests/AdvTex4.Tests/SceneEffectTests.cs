/*
 * Checks the SimpleTerrain scene effects: GrowMoss spreading moss up its splat texture and
 * resetting on Restart, LightFlicker fading or jumping between light states within their ranges,
 * and the benchmark text's title and closing figures. Each test sets a component's chance field
 * right after Start, so the outcome can be asserted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace AdvTex4.Tests
{
    public class SceneEffectTests
    {
        // GrowMoss's rows count from the top; the prototype's moss is the bottom row (y = 31).
        static Color Pixel(Texture2D tex, int x, int y) { return tex.GetPixel(x, tex.height - 1 - y); }

        [Fact]
        public void MossSproutsAboveMossThenGrowsAndRestartPutsThePrototypeBack()
        {
            Demo.Start("SimpleTerrain");
            GrowMoss moss = Demo.Find<GrowMoss>();
            // With a likelihood of 1, every chance to change is taken.
            moss.m_likelihoodOfChange = 1f;
            Engine.Step(0.05f);
            Assert.Equal(Pixel(moss.m_splatTexturePrototype, 3, 31), Pixel(moss.m_splatTexture, 3, 31));

            Engine.Step(0.05f);
            Engine.Step(0.05f);
            // Two more steps put 0.1 of green in the row just above the moss, taken from red
            // (which drops to 0.9), while the row above that stays bare.
            Assert.Equal(0.1f, Pixel(moss.m_splatTexture, 3, 30).g, 3);
            Assert.Equal(0.9f, Pixel(moss.m_splatTexture, 3, 30).r, 3);
            Assert.Equal(0f, Pixel(moss.m_splatTexture, 3, 29).g);

            // Three more 0.05 s steps add another 0.1, bringing green to 0.2, and the moss still
            // does not skip ahead to row 29.
            Engine.Run(0.15f, 0.05f);
            Assert.Equal(0.2f, Pixel(moss.m_splatTexture, 3, 30).g, 3);
            Assert.Equal(0f, Pixel(moss.m_splatTexture, 3, 29).g);

            // Restart is a GUI button; one step later the texture is the prototype again and row
            // 30 is bare.
            GUI.Click("Restart");
            Engine.Step(0.01f);
            Assert.Equal(0f, Pixel(moss.m_splatTexture, 3, 30).g);
        }

        [Fact]
        public void LightsFadeBetweenRandomStatesWithinTheirRanges()
        {
            Demo.Start("SimpleTerrain");
            LightFlicker flicker = Demo.Find<LightFlicker>();
            // With no chance of a flicker, every frame is part of a fade.
            flicker.m_flickerChance = 0f;
            var seen = new System.Collections.Generic.HashSet<float>();
            for (int i = 0; i < 50; ++i)
            {
                Engine.Step(0.02f);
                foreach (Light light in flicker.m_lights)
                {
                    Assert.InRange(light.intensity, flicker.m_minLuminance, flicker.m_maxLuminance);
                    Assert.InRange(light.color.r, flicker.m_darkColour.r, flicker.m_brightColour.r);
                    Assert.InRange(light.color.g, flicker.m_darkColour.g, flicker.m_brightColour.g);
                }
                seen.Add(flicker.m_lights[0].intensity);
            }
            // More than 30 distinct intensities in 50 frames shows the fade moves the light on
            // most frames rather than stepping.
            Assert.True(seen.Count > 30);
        }

        [Fact]
        public void AFlickerJumpsAndHoldsInsteadOfFading()
        {
            Demo.Start("SimpleTerrain");
            LightFlicker flicker = Demo.Find<LightFlicker>();
            // With a chance of 1, every change is a flicker jump.
            flicker.m_flickerChance = 1f;
            var seen = new System.Collections.Generic.HashSet<float>();
            for (int i = 0; i < 50; ++i)
            {
                Engine.Step(0.02f);
                seen.Add(flicker.m_lights[0].intensity);
            }
            // About one state each 0.1 to 0.3 s over one second.
            Assert.InRange(seen.Count, 3, 12);
        }

        [Fact]
        public void BenchmarkTitlesItselfThenShowsTheFpsFigures()
        {
            Demo.Start("SimpleTerrain");
            Engine.Step(0.1f);
            GUIText text = Demo.Find<GUIText>();
            Assert.Equal("Advanced Texturing Demo\nParallax Occlusion Mapping", text.text);

            // 43 s of 0.1 s steps is 430 frames at 10 FPS each, so the minimum and maximum are
            // both 10.00 once the run ends.
            Engine.Run(43f, 0.1f);
            Assert.StartsWith("Thank you for watching.\nAverage FPS:", text.text);
            Assert.Contains("Minimum FPS:10.00\nMaximum FPS:10.00", text.text);
            // Medium quality puts the terrain on relief mapping, not POM.
            Assert.EndsWith("and so the fallback was used.", text.text);

            // At High the terrain uses POM, so the fallback sentence is dropped.
            Demo.Find<AdvTex4.QualityManager>().qualityLevel = AdvTex4.QualityTypes.Quality._High;
            Engine.Step(0.1f);
            Assert.EndsWith("Maximum FPS:10.00", text.text);
        }

        [Fact]
        public void BenchmarkTitleNamesTheFallbackOrTheMobileDemo()
        {
            Demo.Start("SimpleTerrain");
            SystemInfo.graphicsShaderLevel = 20;
            Engine.Step(0.1f);
            Assert.Contains("not supported", Demo.Find<GUIText>().text);

            // Start resets the engine, so the shader level is set again before the Android case.
            Demo.Start("SimpleTerrain");
            SystemInfo.graphicsShaderLevel = 20;
            Application.platform = RuntimePlatform.Android;
            Engine.Step(0.1f);
            Assert.Equal("Advanced Texturing Mobile Demo", Demo.Find<GUIText>().text);
        }
    }
}
