/*
 * Checks that QualityManager reads its levels from a settings file and pushes each level to the
 * terrain's TextureBlending and material, both at start and whenever qualityLevel or
 * useFallbackShader is set. The tests also cover a missing or unparsable file, a manager built
 * before its terrain, the on-screen panel and the popup opened with Q. Each test starts from a
 * reset Engine. Any per-test setting, such as the shader level or the file, is changed after Start
 * but before the first Step, so the first push already sees it.
 */
using System.Linq;
using AdvTex4;
using UnityEngine;
using Xunit;

namespace AdvTex4.Tests
{
    public class QualityTests
    {
        /// <summary>
        /// Reads the renderer's shared material, where the keywords and displacement cutoff sent
        /// for each level are checked.
        /// </summary>
        static Material TerrainMaterial() { return Demo.Find<TextureBlending>().GetComponent<Renderer>().sharedMaterial; }

        [Fact]
        public void LevelsFromTheFileReachTheTerrainAtStartAndOnEachChange()
        {
            Demo.Start("SimpleTerrain");
            Engine.Step(0.02f);

            // DemoPopup starts at Medium: relief mapping with depth blending.
            TextureBlending terrain = Demo.Find<TextureBlending>();
            Assert.Equal(TextureBlending.Displacement.Relief, terrain.m_displacement);
            Assert.True(TerrainMaterial().IsKeywordEnabled("DISPLACEMENT_RELIEF"));
            Assert.Equal(75f, TerrainMaterial().GetFloat("_DisplacementCutoff"));
            Assert.True(TerrainMaterial().IsKeywordEnabled("DEPTH_BLENDING"));
            Assert.False(TerrainMaterial().IsKeywordEnabled("SELF_SHADOWING"));

            QualityManager manager = Demo.Find<QualityManager>();
            // Setting the property pushes the new level at once, since no Step runs before the
            // asserts. High swaps relief mapping for POM and turns on self-shadowing.
            manager.qualityLevel = QualityTypes.Quality._High;
            Assert.Equal(TextureBlending.Displacement.POM, terrain.m_displacement);
            Assert.True(TerrainMaterial().IsKeywordEnabled("SELF_SHADOWING"));
            Assert.False(TerrainMaterial().IsKeywordEnabled("DISPLACEMENT_RELIEF"));

            // The fallback forces Parallax on the same High level, with its own cutoff of 100.
            manager.useFallbackShader = true;
            Assert.Equal(TextureBlending.Displacement.Parallax, terrain.m_displacement);
            Assert.Equal(100f, TerrainMaterial().GetFloat("_DisplacementCutoff"));
        }

        [Fact]
        public void WithoutPomSupportTheTerrainFallsBackToParallax()
        {
            Demo.Start("SimpleTerrain");
            // A shader level of 20 is set before the first Step. At Very High, which otherwise
            // gives tessellation, POM is then unsupported and the terrain falls back to Parallax
            // with a cutoff of 150.
            SystemInfo.graphicsShaderLevel = 20;
            Engine.Step(0.02f);
            Demo.Find<QualityManager>().qualityLevel = QualityTypes.Quality._VeryHigh;

            Assert.Equal(TextureBlending.Displacement.Parallax, Demo.Find<TextureBlending>().m_displacement);
            Assert.Equal(150f, TerrainMaterial().GetFloat("_DisplacementCutoff"));
        }

        [Fact]
        public void TextThatIsNotXmlIsLoggedAndTheDefaultsAreSent()
        {
            Demo.Start("ExternallyGeneratedTerrain");
            // The file is swapped in before the manager's first Step reads it, so parsing fails.
            // The terrain still gets the default level, with displacement None.
            Demo.Find<QualityManager>().m_qualitySettingsXML = new TextAsset("not xml");
            Engine.Step(0.02f);

            Assert.Contains("Error in quality file, quality cannot be changed.", Engine.Log);
            Assert.Equal(TextureBlending.Displacement.None, Demo.Find<TextureBlending>().m_displacement);
            Assert.True(TerrainMaterial().IsKeywordEnabled("DISPLACEMENT_NONE"));
        }

        [Fact]
        public void WithoutAFileNothingIsSent()
        {
            // The scene is built by hand with no settings file, so Reset and EchoLog are set here
            // as Demo.Start would set them.
            Engine.Reset();
            Engine.EchoLog = false;
            Engine.Build(() =>
            {
                GameObject terrain = new GameObject("Terrain");
                terrain.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Terrain"));
                terrain.AddComponent<TextureBlending>();
                new GameObject("Quality").AddComponent<QualityManager>();
            });
            Engine.Step(0.02f);

            Assert.Contains("No quality settings file exists, quality cannot be changed.", Engine.Log);
            // No keyword at all on the material means the manager sent nothing, not even defaults.
            Assert.Empty(TerrainMaterial().shaderKeywords);
        }

        [Fact]
        public void AManagerThatStartsBeforeItsTerrainSendsNothingAndThenTheChanges()
        {
            Engine.Reset();
            Engine.EchoLog = false;
            QualityManager manager = null;
            Engine.Build(() =>
            {
                // The manager is added before the terrain. The test checks that its start logs no
                // exception and that a later change still reaches the terrain.
                manager = new GameObject("Quality").AddComponent<QualityManager>();
                manager.m_qualitySettingsXML = Resources.Load<TextAsset>("QualitySettings");
                GameObject terrain = new GameObject("Terrain");
                terrain.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Terrain"));
                terrain.AddComponent<TextureBlending>();
            });
            Engine.Step(0.02f);

            Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
            manager.qualityLevel = QualityTypes.Quality._High;
            Assert.True(TerrainMaterial().IsKeywordEnabled("SELF_SHADOWING"));
        }

        [Fact]
        public void PanelDrawsTheLevelsInOneRowTheToggleAndTheFps()
        {
            Demo.Start("ExternallyGeneratedTerrain");
            // 0.6 s of 0.02 s frames is 30 frames, and at 1 / 0.02 the FPS label reads 50.00.
            Engine.Run(0.6f, 0.02f);

            var levels = GUI.Controls.Where(c => c.Kind == "SelectionGrid").ToList();
            Assert.Equal(5, levels.Count);
            // A single distinct y among the five level buttons means they are drawn in one row.
            Assert.Single(levels.Select(c => c.Rect.y).Distinct());
            Assert.True(Demo.Drawn("Toggle", "Use Fallback Shader"));
            Assert.True(Demo.Drawn("Label", "50.00 FPS"));

            GUI.Click("High");
            Engine.Step(0.02f);
            Assert.Equal(QualityTypes.Quality._High, Demo.Find<QualityManager>().qualityLevel);
            GUI.Click("Use Fallback Shader");
            Engine.Step(0.02f);
            Assert.True(Demo.Find<QualityManager>().useFallbackShader);
            Assert.Equal(TextureBlending.Displacement.Parallax, Demo.Find<TextureBlending>().m_displacement);
        }

        [Fact]
        public void PopupOpensWithQFreezesMouseLookAndAppliesTheChosenLevel()
        {
            Demo.Start("SimpleTerrain");
            Engine.Step(0.02f);
            Assert.Equal(QualityTypes.Quality._Medium, Demo.Find<QualityManager>().qualityLevel);
            Assert.False(Demo.Drawn("Window", "Quality Settings"));

            // Q opens the popup and disables every MouseLook; a second Q closes it and enables
            // them again.
            Input.PressKey(KeyCode.Q);
            Engine.Step(0.02f);
            Assert.True(Demo.Drawn("Window", "Quality Settings"));
            Assert.All(Object.FindObjectsOfType<MouseLook>(), look => Assert.False(look.enabled));

            GUI.Click("Very High");
            Engine.Step(0.02f);
            Assert.Equal(QualityTypes.Quality._VeryHigh, Demo.Find<QualityManager>().qualityLevel);
            Assert.Equal(TextureBlending.Displacement.Tessellation, Demo.Find<TextureBlending>().m_displacement);

            Input.PressKey(KeyCode.Q);
            Engine.Step(0.02f);
            Engine.Step(0.02f);
            Assert.False(Demo.Drawn("Window", "Quality Settings"));
            Assert.All(Object.FindObjectsOfType<MouseLook>(), look => Assert.True(look.enabled));
        }
    }
}
